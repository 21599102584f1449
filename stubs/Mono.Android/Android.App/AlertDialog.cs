// Stand-in for Xamarin.Android's Android.App.AlertDialog and its Builder (Mono.Android): Show hands the dialog to the host
// (DeviceScreen), which shows title, message and buttons and, on the user's answer, calls Press (a button) or Cancel (back).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        private readonly Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>>();
        private IDialogInterfaceOnDismissListener dismissListener;

        private AlertDialog()
        {
        }

        public event EventHandler DismissEvent;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool IsShowing { get; private set; }

        /// <summary>Stand-in only: the text of the button (null when the dialog has none).</summary>
        public string GetButtonText(DialogButtonType which)
        {
            return buttons.TryGetValue(which, out var button) ? button.Item1 : null;
        }

        public void Show()
        {
            IsShowing = true;
            DeviceScreen.ShowDialog(this);
        }

        /// <summary>Stand-in only: the user presses the button; its listener runs, then the dialog is dismissed.</summary>
        public void Press(DialogButtonType which)
        {
            buttons[which].Item2?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
        }

        public void Cancel()
        {
            Dismiss();
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }

            IsShowing = false;
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener)
            {
                return SetButton(DialogButtonType.Positive, text, listener == null ? null : new EventHandler<DialogClickEventArgs>((s, e) => listener.OnClick((IDialogInterface)s, e.Which)));
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(DialogButtonType.Positive, text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(DialogButtonType.Negative, text, handler);
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                dialog.dismissListener = listener;
                return this;
            }

            /// <summary>
            /// Every call returns the one dialog this builder fills in, so later setter calls
            /// change a dialog already created; Android's Create makes a new dialog each time.
            /// </summary>
            public AlertDialog Create()
            {
                return dialog;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons[which] = Tuple.Create(text, handler);
                return this;
            }
        }
    }
}
