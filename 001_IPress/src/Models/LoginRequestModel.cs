/*
 * Carries a user name, password and client id for a login request.
 */
namespace IPress.Models
{
	public class LoginRequestModel
	{
		public LoginRequestModel()
		{
		}

		public string Name { get; set; }

		public string Password { get; set; }

		public string ClientId { get; set; }
	}
}
