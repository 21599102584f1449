/*
 * Combines a 2-byte Ident with a 120-byte parameter block and a 192-byte information block, 314
 * bytes in total.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct UserProfile
    {
        [FieldSize(2)]
        public byte[] Ident;

        [Structure]
        public UserProfileParameter Parameter;

        [Structure]
        public UserProfileInformation Information;
    }
}
