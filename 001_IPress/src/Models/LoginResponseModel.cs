/*
 * Holds the token returned by a login together with its expiry time.
 */
using System;

namespace IPress.Models
{
	public class LoginResponseModel
	{
		public LoginResponseModel()
		{
		}

		public string Token { get; set; }

		public DateTime Expires { get; set; }
	}
}
