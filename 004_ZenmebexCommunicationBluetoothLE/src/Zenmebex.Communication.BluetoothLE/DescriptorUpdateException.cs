using System;

namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// Was unable to point to a (or even perserve the) characteristic
    /// </summary>
    public class DescriptorUpdateException : Exception
    {
        public DescriptorUpdateException()
        {
        }
    }
}
