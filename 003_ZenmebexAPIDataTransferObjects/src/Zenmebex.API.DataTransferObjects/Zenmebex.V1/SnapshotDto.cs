using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class SnapshotDto
    {
        /// <summary>
        ///     The timestamp where the processing of the Tool took place
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        ///     How many operations (Cycles) was this tool used
        /// </summary>
        public int? OperationCount { get; set; }

        /// <summary>
        ///     How many errors like E18 are in this timerange happened
        /// </summary>
        public int? ErrorsMotorRunningCount { get; set; }

        /// <summary>
        ///     How many errors like E1 in this timerange happened
        /// </summary>
        public int? ErrorsMotorNotRunningCount { get; set; }
    }
}
