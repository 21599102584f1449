/*
 * Forwards message and question dialogs, through one shared instance, to the IDialogService that
 * DependencyService resolves.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IPress
{
	/// <summary>
	/// Shows the platform dialogs through the <see cref="IDialogService"/> of the platform head.
	/// </summary>
	public class SysIPressMethods
	{
		public static SysIPressMethods Instance { get; } = new SysIPressMethods();

		public void ShowMessage(string message, string title)
		{
			// Returns at once and does not wait for the dialog to close or observe the returned
			// task.
			ShowMessageAsync(message, title);
		}

		public Task ShowMessageAsync(string message, string title)
		{
			// The single button is labelled with the localized OK resource.
			return DependencyService.Get<IDialogService>().ShowMessageAsync(message, title, IPress.Resources.Resources.OK);
		}

		public Task<bool> ShowYesNoMessageAsync(string message, string yes, string no)
		{
			return DependencyService.Get<IDialogService>().ShowQuestionAsync(message, yes, no);
		}

		/// <summary>
		/// This behaves exactly like the yes/no form, and only the button texts passed in differ.
		/// </summary>
		public Task<bool> ShowOkCancelMessageAsync(string message, string ok, string cancel)
		{
			return DependencyService.Get<IDialogService>().ShowQuestionAsync(message, ok, cancel);
		}
	}
}
