/*
 * Parses the "@R_UNLO" reply. It uses the same decoding as the service mode reply and checks the
 * text against "OK" ignoring case. GetReportedDataLength fixes the data length at two bytes.
 */
using System;
using System.Text;

using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    public class ZenmebexToolResponseUnlock : ZenmebexToolResponseBaseSimple
    {
        public ZenmebexToolResponseUnlock()
        {
        }

        public override string Command
        {
            get
            {
                return "@R_UNLO";
            }
        }

        public bool Success { get; private set; } 

        /// <summary>
        /// Every frame whose length differs from the 7-character command, longer or shorter,
        /// reports 2 data bytes. Only a frame exactly as long as the command throws
        /// InvalidOperationException.
        /// </summary>
        public override int GetReportedDataLength(byte[] data)
        {
            if (data.Length != this.Command.Length)
            {
                return 2;
            }

            throw new InvalidOperationException();
        }

        protected override void DeserializeResponse()
        {
            var ascii = EncodingHelper.AsciiToUnicode(this.GetDataBytes());
            var str = Encoding.Unicode.GetString(ascii, 0, ascii.Length);

            this.Success = str.Equals("OK", StringComparison.OrdinalIgnoreCase);
        }
    }
}
