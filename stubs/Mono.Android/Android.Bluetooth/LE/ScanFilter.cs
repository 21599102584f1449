// Stand-in for Xamarin.Android's Android.Bluetooth.LE.ScanFilter and ScanSettings (Mono.Android) with their builders.
namespace Android.Bluetooth.LE
{
    public sealed class ScanFilter : Java.Lang.Object
    {
        private ScanFilter(Android.OS.ParcelUuid serviceUuid)
        {
            ServiceUuid = serviceUuid;
        }

        public Android.OS.ParcelUuid ServiceUuid { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private Android.OS.ParcelUuid _serviceUuid;

            public Builder SetServiceUuid(Android.OS.ParcelUuid serviceUuid)
            {
                _serviceUuid = serviceUuid;
                return this;
            }

            public ScanFilter Build()
            {
                return new ScanFilter(_serviceUuid);
            }
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        private ScanSettings()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder SetScanMode(ScanMode scanMode)
            {
                return this;
            }

            /// <summary>
            /// The delay is dropped, so results never arrive batched through OnBatchScanResults as
            /// they do on Android.
            /// </summary>
            public Builder SetReportDelay(long reportDelayMillis)
            {
                return this;
            }

            public ScanSettings Build()
            {
                return new ScanSettings();
            }
        }
    }
}
