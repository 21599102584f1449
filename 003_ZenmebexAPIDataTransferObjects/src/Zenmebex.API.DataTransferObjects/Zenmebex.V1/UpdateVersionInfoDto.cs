/*
 * Describes an update: a version string, an API path, the file size as a long, and an MD5 hash
 * held as raw bytes.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateVersionInfoDto
    {
        public string Version { get; set; }
        public string ApiPath { get; set; }
        public long FileSize { get; set; }
        public byte[] MD5Hash { get; set; }
    }
}
