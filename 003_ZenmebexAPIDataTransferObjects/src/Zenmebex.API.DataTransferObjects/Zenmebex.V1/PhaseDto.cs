/*
 * Phase description made of type, name, definition text and note, all strings.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class PhaseDto
    {
        public string PhaseType { get; set; }
        public string PhaseName { get; set; }
        public string Definition { get; set; }
        public string Note { get; set; }
    }
}
