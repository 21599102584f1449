/*
 * Read model for one firmware release: its id and name, a major.minor.build revision, a hardware
 * revision range, availability, lock and dev flags, a data structure version and a download path.
 */
namespace Zenmebex.API.DataTransferObjects.Models.Get
{
    public class FirmwareDto
    {
        public int FirmwareId { get; set; }
        public string FirmwareName { get; set; }
        /// <summary>
        /// Typed as int, so it holds a number, not the binary content.
        /// </summary>
        public int FirmwareBinary { get; set; }
        /// <summary>
        /// Each revision part is a short, so it can be at most 32767.
        /// </summary>
        public short RevisionMajor { get; set; }
        public short RevisionMinor { get; set; }
        public short RevisionBuild { get; set; }
        public int HardwareRevisionMin { get; set; }
        public int HardwareRevisionMax { get; set; }
        public bool IsAvailableService { get; set; }
        public bool IsAvailableProduction { get; set; }
        public bool IsAvailableCustomer { get; set; }
        public bool IsLocked { get; set; }
        public bool IsDev { get; set; }
        public int DataStructureVersionMajor { get; set; }
        public int DataStructureVersionMinor { get; set; }
        public string DownloadPath { get; set; }
    }
}
