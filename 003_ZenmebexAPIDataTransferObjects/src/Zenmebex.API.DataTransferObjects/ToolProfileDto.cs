/*
 * One tool profile with its order and default flag.
 */
namespace Zenmebex.API.DataTransferObjects
{
    public class ToolProfileDto
    {
        public int ToolProfileId { get; set; }
        public string ToolProfileName { get; set; }
        public string Description { get; set; }
        public int StateTableId { get; set; }
        public int ProfileParameterizationId { get; set; }
        public int ProfileOrder { get; set; }
        public bool IsDefaultProfile { get; set; }
        /// <summary>
        /// Both the ids and the nested objects for the parameterization and the state table are
        /// carried; nothing here keeps them in step.
        /// </summary>
        public ProfileParameterizationDto ProfileParameterization { get; set; }
        public StateTableDto StateTable { get; set; }
    }
}
