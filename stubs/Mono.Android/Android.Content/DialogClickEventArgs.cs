// Stand-in for Xamarin.Android's Android.Content.DialogClickEventArgs (Mono.Android): which dialog button was pressed.
namespace Android.Content
{
    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
