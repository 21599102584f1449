// Stand-in for Xamarin.Android's Android.Widget.Toast and ToastLength (Mono.Android): Show hands the text to the host (DeviceScreen).
namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Android.App.DeviceScreen.ShowToast(text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
