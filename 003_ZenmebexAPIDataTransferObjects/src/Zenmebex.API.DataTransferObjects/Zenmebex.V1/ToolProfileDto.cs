/*
 * One named tool profile with its ordering byte, limited to 0 through 255, a default flag, a note,
 * parameterization values and a state table.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolProfileDto
    {
        public string ToolProfileName { get; set; }
        public byte ProfileOrder { get; set; }
        public bool IsDefaultProfile { get; set; }
        public string Note { get; set; }
        public ProfileParameterizationDto ProfileParameterization { get; set; }
        public StateTableDto StateTable { get; set; }
    }
}
