/*
 * A display logo as a name, raw image bytes and a note.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class DisplayLogoDto
    {
        public string DisplayLogoName { get; set; }
        public byte[] DisplayLogoBinary { get; set; }
        public string Note { get; set; } 
    }
}
