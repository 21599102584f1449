namespace IPress
{
	/// <summary>
	/// Opens the successor app or its store page, implemented by the platform head.
	/// </summary>
	public interface IDecommissionService
	{
		bool IsAppInstalled(string packageName);

		void OpenLinkApp(string packageName);

		void OpenPublicStore(string packageName);
	}
}
