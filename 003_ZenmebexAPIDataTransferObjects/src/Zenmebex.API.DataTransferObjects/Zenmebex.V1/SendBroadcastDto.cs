/*
 * Carries a message with its timestamp and an exception reference that may be null.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class SendBroadcastDto
    {
        public Exception Exception { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
