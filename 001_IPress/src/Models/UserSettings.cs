/*
 * Holds a user name together with a company name.
 */
namespace IPress.Models
{
	public class UserSettings
	{
		public UserSettings()
		{
		}

		public string UserName { get; set; }

		public string CompanyName { get; set; }
	}
}
