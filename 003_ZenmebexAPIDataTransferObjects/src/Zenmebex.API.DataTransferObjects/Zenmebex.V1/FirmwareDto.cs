/*
 * Firmware metadata without the binary: name, note, three-part revision, optional hardware and
 * data structure versions, and release date.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FirmwareDto
    {
        public string Name { get; set; }

        public string Note { get; set; }

        public byte RevisionMajor { get; set; }

        public byte RevisionMinor { get; set; }

        public byte RevisionBuild { get; set; }

        public byte? HardwareRevision { get; set; }

        public byte? DataStructureVersionMajor { get; set; }

        public byte? DataStructureVersionMinor { get; set; }

        public DateTime ReleaseDate { get; set; }
    }
}
