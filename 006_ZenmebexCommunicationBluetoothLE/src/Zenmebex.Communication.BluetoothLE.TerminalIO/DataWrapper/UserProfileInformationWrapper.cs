/*
 * Exposes the Name and Description text fields of UserProfileInformation as strings, converting
 * through the ASCII helpers of StructWrapper.
 */
using System;
using System.Text;
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataWrapper
{
    public class UserProfileInformationWrapper : StructWrapper<Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure.UserProfileInformation>
    {
        public UserProfileInformationWrapper() : base()
        {

        }

        #region Properties

        public string Name
        {
            get
            {
                // Padding at both ends, NUL or the replacement character decoded from 0xFF, is
                // stripped; characters in the middle are kept.
                var unicode = this.GetString();
                return unicode.Trim(Encoding.UTF8.GetChars(new byte[] {0x00, 0xff}));
            }

            set
            {
                // Throws ArgumentException unless the converted bytes match the field's fixed
                // length exactly.
                this.SetString(value);
            }
        }

        public string Description
        {
            get
            {
                var unicode = this.GetString();

                return unicode.Trim(Encoding.UTF8.GetChars(new byte[] { 0x00, 0xff }));
            }

            set
            {
                this.SetString(value);
            }
        }

        #endregion // Properties
    }
}
