// Stand-in for Xamarin.Android's Android.Content.Intent, ActivityFlags and ActivityNotFoundException (Mono.Android): an activity to start (the host shows it).
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private readonly Dictionary<string, Android.OS.IParcelable> extras = new Dictionary<string, Android.OS.IParcelable>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        /// <summary>
        /// Data is kept here, whereas Android's SetType clears any data set before it, and setting
        /// data there clears the type.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public Android.OS.IParcelable GetParcelableExtra(string name)
        {
            extras.TryGetValue(name, out Android.OS.IParcelable value);
            return value;
        }
    }

    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1
    }

    public class ActivityNotFoundException : System.Exception
    {
    }
}
