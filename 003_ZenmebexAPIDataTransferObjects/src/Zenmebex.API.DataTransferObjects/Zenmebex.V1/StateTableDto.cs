/*
 * A named state table with its full text, a note, and four PhaseDto references for the start,
 * error, open and close phases.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class StateTableDto
    {
        public string StateTableName { get; set; }
        public string FullStateTable { get; set; }
        public string Note { get; set; }
        public PhaseDto StartPhase { get; set; }
        public PhaseDto ErrorPhase { get; set; }
        public PhaseDto OpenPhase { get; set; }
        public PhaseDto ClosePhase { get; set; }
    }
}
