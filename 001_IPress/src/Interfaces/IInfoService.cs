namespace IPress
{
	/// <summary>
	/// Information about the installed app, implemented by the platform head.
	/// </summary>
	public interface IInfoService
	{
		string AppVersionName { get; }
	}
}
