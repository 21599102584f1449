/*
 * Request body for a service check-in: required check-in and last-connected dates and snapshot,
 * plus an optional message text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateServiceActivityDto
    {
        [Required]
        public DateTime CheckInDate { get; set; }
        [Required]
        public DateTime LastConnectedDate { get; set; }
        public string DisplayedServiceMessage { get; set; }
        [Required]
        public SnapshotDto CheckInSnapshot { get; set; }
    }
}
