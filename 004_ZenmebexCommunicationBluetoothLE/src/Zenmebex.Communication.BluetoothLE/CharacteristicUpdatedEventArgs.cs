/*
 * Reports a characteristic update as a success flag plus the characteristic concerned; the
 * constructor sets both, and the setters allow later changes.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public class CharacteristicUpdatedEventArgs
    {
        public CharacteristicUpdatedEventArgs(bool success, IBluetoothLECharacteristic characteristic)
        {
            Success = success;
            Characteristic = characteristic;
        }

        private bool _Success;
        public bool Success { get { return _Success; } set { _Success = value; } }

        private IBluetoothLECharacteristic _Characteristic;
        public IBluetoothLECharacteristic Characteristic { get { return _Characteristic; } set { _Characteristic = value; } }
    }
}
