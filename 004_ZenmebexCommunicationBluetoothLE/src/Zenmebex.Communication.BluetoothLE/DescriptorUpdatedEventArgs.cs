/*
 * Reports a descriptor update as a success flag plus the descriptor concerned; the constructor
 * sets both, and public setters let either be replaced later.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public class DescriptorUpdatedEventArgs
    {
        public DescriptorUpdatedEventArgs(bool success, IBluetoothLEDescriptor descriptor)
        {
            Success = success;
            Descriptor = descriptor;
        }

        private bool _Success;
        public bool Success { get { return _Success; } set { _Success = value; } }

        private IBluetoothLEDescriptor _Descriptor;
        public IBluetoothLEDescriptor Descriptor { get { return _Descriptor; } set { _Descriptor = value; } }
    }
}
