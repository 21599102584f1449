/*
 * The last-connection and check-out fields of ServiceActivityDto, each of which may be null.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateServiceActivityDto
    {
        public DateTime? LastConnectedDate { get; set; }
        public DateTime? CheckOutDate { get; set; }
        public SnapshotDto CheckOutSnapshot { get; set; }
    }
}
