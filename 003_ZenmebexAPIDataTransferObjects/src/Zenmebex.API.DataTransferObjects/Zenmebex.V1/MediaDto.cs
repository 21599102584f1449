/*
 * Describes a media item: file name, title, description, date added, thumbnail bytes and an API
 * URI string.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class MediaDto
    {
        public string FileName { get; set; }
        public string MediaTitle { get; set; }
        public string MediaDescription { get; set; }
        public DateTime DateAdded { get; set; }
        public byte[] Base64Thumbnail { get; set; }
        public string ApiUri { get; set; }
    }
}
