using System.Threading.Tasks;

namespace IPress
{
	/// <summary>
	/// The platform's alert dialog and toast, implemented by the platform head.
	/// </summary>
	public interface IDialogService
	{
		/// <summary>
		/// Shows a message with one button; completes when the dialog is closed.
		/// </summary>
		Task ShowMessageAsync(string message, string title, string buttonText);

		/// <summary>
		/// Shows a question with two buttons; true when the accept button was chosen.
		/// </summary>
		Task<bool> ShowQuestionAsync(string message, string acceptText, string cancelText);

		/// <summary>
		/// Shows a transient message.
		/// </summary>
		void ShowToast(string message, int duration);
	}
}
