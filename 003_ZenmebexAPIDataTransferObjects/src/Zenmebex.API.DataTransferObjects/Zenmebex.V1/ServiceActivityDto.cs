/*
 * Records one tool's service activity: a required check-in date and snapshot, plus nullable
 * check-out and last-connection dates alongside the user name.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ServiceActivityDto
    {
        public string ToolSerialNumber { get; set; }
        public DateTime CheckInDate { get; set; }
        public SnapshotDto CheckInSnapshot { get; set; }
        public DateTime? CheckOutDate { get; set; }
        public SnapshotDto CheckOutSnapshot { get; set; }
        public DateTime? LastConnectedDate { get; set; }
        public string LastConnectedUser { get; set; }
    }
}
