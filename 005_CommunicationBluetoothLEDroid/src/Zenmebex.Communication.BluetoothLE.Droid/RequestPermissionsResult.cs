/*
 * Holds the request code and granted flag from a permission request's outcome, both set by the
 * constructor and writable afterwards.
 */
namespace Zenmebex.Communication.BluetoothLE.Droid
{
    public class RequestPermissionsResult
    {
        public RequestPermissionsResult(int requestCode, bool granted)
        {
            RequestCode = requestCode;
            Granted = granted;
        }

        public int RequestCode { get; set; }
        public bool Granted { get; set; }
    }
}
