/*
 * Holds the new token returned by a refresh and the time it expires.
 */
using System;

namespace IPress.Models
{
	public class RefreshTokenResponseModel
	{
		public RefreshTokenResponseModel()
		{
		}

		public string Token { get; set; }

		public DateTime Expires { get; set; }
	}
}
