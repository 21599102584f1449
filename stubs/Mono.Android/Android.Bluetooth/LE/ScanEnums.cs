// Stand-in for Xamarin.Android's Android.Bluetooth.LE enums (Mono.Android): scan mode, scan failure, callback type.
namespace Android.Bluetooth.LE
{
    public enum ScanMode
    {
        LowLatency = 2
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1,
        ApplicationRegistrationFailed = 2,
        InternalError = 3,
        FeatureUnsupported = 4
    }

    public enum ScanCallbackType
    {
        AllMatches = 1
    }
}
