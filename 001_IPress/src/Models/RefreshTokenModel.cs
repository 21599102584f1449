/*
 * Pairs a token with a client id to request a token refresh.
 */
namespace IPress.Models
{
	public class RefreshTokenModel
	{
		public RefreshTokenModel()
		{
		}

		public string Token { get; set; }

		public string ClientId { get; set; }
	}
}
