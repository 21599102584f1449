/*
 * A row for listing service activities. Unlike ServiceActivityDto, its last-connected date is
 * non-nullable, and it adds a material number, an operation count and a display message.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ServiceActivityListItemDto
    {
        public string LastConnectedUser { get; set; }
        public DateTime LastConnectedDate { get; set; }
        public DateTime CheckInDate { get; set; }
        public string MaterialNumber { get; set; }
        public string SerialNumber { get; set; }
        public int? Operations { get; set; }
        public string DisplayedServiceMessage { get; set; }
    }
}
