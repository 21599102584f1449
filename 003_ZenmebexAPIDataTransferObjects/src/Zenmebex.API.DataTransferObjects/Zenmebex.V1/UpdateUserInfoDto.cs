/*
 * Editable user profile fields. Unlike UserInfoDto, it has no email, registration date or roles.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateUserInfoDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
    }
}
