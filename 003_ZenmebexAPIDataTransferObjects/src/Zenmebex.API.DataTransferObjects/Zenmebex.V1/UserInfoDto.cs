/*
 * A user's account details, including email, registration date and an array of role names. Roles
 * reads null when never assigned.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UserInfoDto
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string[] Roles { get; set; }
    }
}
