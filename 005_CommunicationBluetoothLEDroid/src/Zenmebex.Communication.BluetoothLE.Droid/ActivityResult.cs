using Android.Content;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    /// <summary>
    /// A <see cref="Result"/> of an <see cref="Activity"/> including the <see cref="Intent"/> <see cref="Data"/>.
    /// </summary>
    /// <seealso cref="IActivityListener"/>
    /// <seealso cref="Intent"/>
    /// <seealso cref="Result"/>
    public class ActivityResult
    {
        /// <summary>
        /// All three fields are set once in the constructor and never change, so an instance can be
        /// passed between listeners without being altered.
        /// </summary>
        private readonly int requestCode;
        private readonly Android.App.Result result;
        private readonly Intent data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityResult"/> class.
        /// </summary>
        /// <param name="requestCode">The request code.</param>
        /// <param name="result">The <see cref="Android.App.Result"/>.</param>
        /// <param name="data">The <see cref="Intent"/> data.</param>
        public ActivityResult(int requestCode, Android.App.Result result, Intent data)
        {
            this.requestCode = requestCode;
            this.result = result;
            // The Intent is stored as given, null included, so readers of Data must handle a
            // missing Intent.
            this.data = data;
        }

        /// <summary>
        /// Gets the request code used to initiate the activity.
        /// </summary>
        /// <value>The request code.</value>
        public int RequestCode
        {
            // Listeners compare this with the code they started the activity with, to tell their
            // own result apart from others.
            get
            {
                return this.requestCode;
            }
        }

        /// <summary>
        /// Gets the <see cref="Android.App.Result"/>.
        /// </summary>
        /// <value>Result.</value>
        public Android.App.Result Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// Gets the <see cref="Intent"/> data.
        /// </summary>
        /// <value>The data.</value>
        public Intent Data
        {
            get
            {
                return this.data;
            }
        }
    }
}
