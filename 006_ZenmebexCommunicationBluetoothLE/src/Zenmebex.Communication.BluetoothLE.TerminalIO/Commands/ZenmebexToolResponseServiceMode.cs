/*
 * Parses the "@R_CSLO" reply. DeserializeResponse converts the data bytes with
 * EncodingHelper.AsciiToUnicode, decodes the result as UTF-16 and sets Success from the text.
 */
using System;
using System.Text;

using Zenmebex.Communication.BluetoothLE.TerminalIO.Extension;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Commands
{
    public class ZenmebexToolResponseServiceMode : ZenmebexToolResponseBase
    {
        public ZenmebexToolResponseServiceMode()
        {
        }

        public override string Command
        {
            get
            {
                return "@R_CSLO";
            }
        }

        public bool Success { get; private set; }

        protected override void DeserializeResponse()
        {
            var ascii = EncodingHelper.AsciiToUnicode(this.GetDataBytes());
            var str = Encoding.Unicode.GetString(ascii, 0, ascii.Length);

            // The comparison is ordinal and ignores case, so "ok" passes, while an empty payload
            // or extra characters leave Success false.
            this.Success = str.Equals("OK", StringComparison.OrdinalIgnoreCase);
        }
    }
}
