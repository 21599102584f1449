/*
 * Carries what is needed to register a new firmware image: version numbers, notes, release date
 * and the raw binary, checked through data annotation attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateFirmwareDto
    {
        [Required]
        public string Name { get; set; }

        [Required]
        public string Note { get; set; }

        [Required]
        public byte RevisionMajor { get; set; }

        [Required]
        public byte RevisionMinor { get; set; }

        [Required]
        public byte RevisionBuild { get; set; }

        /// <summary>
        /// Nullable so that [Required] can reject a payload that leaves it out.
        /// </summary>
        [Required]
        public byte? HardwareRevision { get; set; }

        public byte? DataStructureVersionMajor { get; set; }

        public byte? DataStructureVersionMinor { get; set; }

        /// <summary>
        /// Defaults to the UTC time at which the object is built, so a payload without a date gets
        /// the time of deserialization.
        /// </summary>
        public DateTime ReleaseDate { get; set; } = DateTime.UtcNow;

        [Required]
        public byte[] FirmwareBinary { get; set; }
    }
}
