using System;

namespace IPress
{
	/// <summary>
	/// ApiAddress reads the environment on every access and is null when unset.
	/// </summary>
	public static class IpConfig
	{
		/// <summary>
		/// The base address of the web API, from the environment variable IPRESS_API_ADDRESS.
		/// </summary>
		public static string ApiAddress => Environment.GetEnvironmentVariable("IPRESS_API_ADDRESS");

		/// <summary>
		/// The client id sent to the web API.
		/// </summary>
		public const string ApiKey = "IPress";
	}
}
