/*
 * Fields for changing a media item. The thumbnail is a byte array, which JSON serializers commonly
 * write as a Base64 string.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateMediaDto
    {
        public string MediaTitle { get; set; }
        public string MediaDescription { get; set; }
        public byte[] Base64Thumbnail { get; set; }
    }
}
