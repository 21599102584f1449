using Xamarin.Forms;

namespace IPress
{
	/// <summary>
	/// Shows a transient message through the <see cref="IDialogService"/> of the platform head.
	/// </summary>
	public static class Toast
	{
		/// <summary>
		/// Passed unchanged to ShowToast. The platform head interprets the value.
		/// </summary>
		public const int ToastLongDuration = 1;

		public static void SendToast(string message, int duration)
		{
			DependencyService.Get<IDialogService>().ShowToast(message, duration);
		}
	}
}
