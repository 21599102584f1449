/*
 * Status of a chunked media upload: file name, ETag, hash, size, the numbers of unfinished chunks,
 * and counts of unfinished, finished and total chunks.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class MediaStatusDto
    {
        public string FileName { get; set; }
        public string Etag { get; set; }
        public string FileHash { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// The counts below are separate fields; nothing here derives them from this array.
        /// </summary>
        public int[] UnfinishedChunks { get; set; }
        public int UnfinishedChunksCount { get; set; }
        public int FinishedChunksCount { get; set; }
        public int ChunksCount { get; set; }
    }
}
