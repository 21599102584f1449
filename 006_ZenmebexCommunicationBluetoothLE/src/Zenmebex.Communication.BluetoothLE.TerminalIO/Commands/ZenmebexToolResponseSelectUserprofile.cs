/*
 * Parses the reply to the "@R_SELE" command. GetReportedDataLength decides from the frame length
 * how many data bytes follow. DeserializeResponse then reads the user profile index from the first
 * data byte and sets Success when the text after it is "OK".
 */
using System;
using System.Linq;

using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    public class ZenmebexToolResponseSelectUserprofile : ZenmebexToolResponseBaseSimple
    {
        public ZenmebexToolResponseSelectUserprofile()
        {
        }

        public override string Command
        {
            get
            {
                return "@R_SELE";
            }
        }

        public byte UserProfileIndex { get; private set; }

        public bool Success { get; private set; }

        /// <summary>
        /// Only two frame lengths are accepted, each being the length minus the 7-character
        /// command: 11 gives 4 data bytes and 14 gives 7. A frame holding only the command throws
        /// InvalidOperationException, and any other length throws ArgumentException.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            if (data.Length == this.Command.Length)
            {
                throw new InvalidOperationException();
            }

            if (data.Length == 11)
            {
                return 4;
            }

            if (data.Length == 14)
            {
                return 7;
            }

            throw new ArgumentException();
        }

        protected override void DeserializeResponse()
        {
            var data = this.GetDataBytes();

            this.UserProfileIndex = data[0];

            // Skips the index byte and drops the last byte. With 4 data bytes, only bytes 1 and 2
            // are decoded and compared with "OK".
            var str = EncodingHelper.GetString(data.Skip(1).Take(data.Length - 2).ToArray(), EncodingType.ASCII);

            this.Success = str.Equals("OK", StringComparison.OrdinalIgnoreCase);
        }
    }
}
