/*
 * Firmware info plus its binary and a count of tools.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullFirmwareInfoDto : FirmwareInfoDto
    {
        public byte[] FirmwareBinary { get; set; }

        public int ToolCount { get; set; }
    }
}
