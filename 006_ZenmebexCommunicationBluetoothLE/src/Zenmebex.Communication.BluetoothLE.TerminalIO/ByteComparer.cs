/*
 * Tells whether two byte arrays hold the same bytes in the same order.
 */
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public static class ByteComparer
    {
        public static bool Compare(byte[] first, byte[] second)
        {
            return first.SequenceEqual(second);
        }
    }
}
