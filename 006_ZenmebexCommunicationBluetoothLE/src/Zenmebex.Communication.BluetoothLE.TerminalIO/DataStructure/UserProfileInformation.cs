/*
 * Holds a 32-byte Name and a 160-byte Description, 192 bytes in all.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct UserProfileInformation
    {
        [FieldSize(32)]
        public byte[] Name;

        [FieldSize(160)]
        public byte[] Description;
    }
}
