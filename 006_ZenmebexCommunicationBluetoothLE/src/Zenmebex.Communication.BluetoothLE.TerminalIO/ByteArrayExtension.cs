using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public static class ByteArrayExtension
    {
        /// <summary>
        /// Returns the array without the element at the given index.
        /// </summary>
        public static byte[] TakeAt(this byte[] data, int index)
        {
            return data.Take(index).Concat(data.Skip(index + 1)).ToArray();
        }
    }
}
