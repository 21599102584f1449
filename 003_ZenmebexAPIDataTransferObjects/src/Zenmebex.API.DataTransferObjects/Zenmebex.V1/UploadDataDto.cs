/*
 * Describes a file to upload by its name, a hash string and a 64-bit size.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UploadDataDto
    {
        public string FileHash { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
    }
}
