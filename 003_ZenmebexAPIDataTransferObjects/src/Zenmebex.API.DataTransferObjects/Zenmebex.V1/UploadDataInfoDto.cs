/*
 * Upload status: an ETag, the unfinished chunks as an integer array, a new-upload flag and a
 * 64-bit chunk size.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UploadDataInfoDto
    {
        public string Etag { get; set; }

        public int[] UnfinishedChunks { get; set; }

        public bool IsNew { get; set; }

        public long ChunkSize { get; set; }
    }
}
