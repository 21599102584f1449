// Stand-in for Xamarin.Android's Android.Bluetooth enums (Mono.Android): GATT status, profile state, write type, characteristic properties.
namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0,
        Failure = 257
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2
    }

    [System.Flags]
    public enum GattProperty
    {
        Read = 2,
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32
    }
}
