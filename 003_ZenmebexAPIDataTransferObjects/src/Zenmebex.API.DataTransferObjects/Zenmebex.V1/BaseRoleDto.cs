/*
 * A role name, plus a subclass that adds a role description.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseRoleDto
    {
        public string RoleName { get; set; }
    }

    public class RoleWithDescriptionDto : BaseRoleDto
    {
		public string RoleDescription { get; set; }
	}
}
