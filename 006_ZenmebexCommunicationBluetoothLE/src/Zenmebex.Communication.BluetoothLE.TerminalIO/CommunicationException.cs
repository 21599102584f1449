using System;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class CommunicationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationException"/> class.
        /// </summary>
        public CommunicationException()
            : base()
        {
        }

        public CommunicationException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
