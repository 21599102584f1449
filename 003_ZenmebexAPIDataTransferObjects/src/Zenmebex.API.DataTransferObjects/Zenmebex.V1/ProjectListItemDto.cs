/*
 * A list entry for a project, adding its open step and a last-project flag to BaseProjectDto.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ProjectListItemDto : BaseProjectDto
    {
        public ProjectStepDto OpenProjectStep { get; set; }

        public bool IsLastProject { get; set; }
    }
}
