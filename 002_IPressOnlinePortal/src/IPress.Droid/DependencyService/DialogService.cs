/*
 * Registers the Android IDialogService, which builds alert dialogs on the UI thread and completes
 * the returned tasks from dialog callbacks; toasts are shown directly.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.DialogService))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// The platform's alert dialogs and toasts.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowMessageAsync(string message, string title, string buttonText)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            // The dialog is built and shown later, on the main thread, and the caller awaits the
            // task, which completes from the dialog's events.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                AlertDialog dialog = new AlertDialog.Builder(MainActivity.Instance)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetPositiveButton(buttonText, (IDialogInterfaceOnClickListener)null)
                    .Create();
                // Any dismissal completes the task, whether it comes from the button, back, or a
                // touch outside the dialog.
                dialog.DismissEvent += (s, e) => tcs.TrySetResult(null);
                dialog.Show();
            });
            return tcs.Task;
        }

        public Task<bool> ShowQuestionAsync(string message, string acceptText, string cancelText)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                AlertDialog dialog = new AlertDialog.Builder(MainActivity.Instance)
                    .SetMessage(message)
                    .SetPositiveButton(acceptText, (s, e) => tcs.TrySetResult(true))
                    .SetNegativeButton(cancelText, (s, e) => tcs.TrySetResult(false))
                    .Create();
                // After a button click the dismiss still fires, but TrySetResult keeps the first
                // result, so the button's answer wins; a dismissal without a button, such as back,
                // gives false.
                dialog.DismissEvent += (s, e) => tcs.TrySetResult(false);
                dialog.Show();
            });
            return tcs.Task;
        }

        public void ShowToast(string message, int duration)
        {
            // Only ToastLongDuration (1) gives a long toast, and every other duration gives a
            // short one.
            Android.Widget.Toast.MakeText(MainActivity.Instance, message, duration == Toast.ToastLongDuration ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short).Show();
        }
    }
}
