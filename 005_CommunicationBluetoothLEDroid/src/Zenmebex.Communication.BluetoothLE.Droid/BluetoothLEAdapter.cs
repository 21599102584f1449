/*
 * Adapts Android's Bluetooth stack to the shared BluetoothLEAdapterBase: the static Init builds
 * one instance and registers it with BluetoothLEManager, and the base class then drives the
 * Internal overrides. Scanning uses either the BluetoothLeScanner API or the older StartLeScan,
 * chosen once in the constructor by API level along with the matching forwarder that receives this
 * adapter. Connecting and enabling Bluetooth turn Android callbacks into tasks through
 * TaskCompletionSource, with handlers removed in finally blocks. Starting or stopping a scan first
 * passes CheckReadyForUsage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    /// <summary>
    /// Android implementation for <see cref="BluetoothLEAdapterBase"/>.
    /// </summary>
    public class BluetoothLEAdapter : BluetoothLEAdapterBase
    {
        private readonly Android.Content.Context context;
        private readonly BluetoothAdapter adapter;
        private readonly IActivityListener activityListener;
        private readonly IPermissionManager permissionManager;
        /// <summary>
        /// Only one of these two forwarders is created, depending on API level. Start and stop must
        /// pass the same instance so Android can match the scan being stopped.
        /// </summary>
        private readonly LegacyScanForwarder scanCallbackLegacy;
        private readonly ScanResultForwarder scanCallbackNewApi;

        /// <summary>
        /// Request code for the enable-Bluetooth activity; RequestEnableBluetoothInternal ignores
        /// activity results carrying any other code.
        /// </summary>
        private readonly short REQUESTENABLE = 6585;

        /// <summary>
        /// Initializes a new instance of the <see cref="BluetoothLEAdapter"/> class.
        /// </summary>
        private BluetoothLEAdapter(Android.Content.Context context, IActivityListener activityListener, IPermissionManager permissionsManager)
        {
            // Throws before any field is set, so no instance exists below API 19.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Kitkat)
                throw new PlatformNotSupportedException("You need at least API 19 (Android Kitkat 4.4) to use BluetoothLE!");

            this.context = context;
            this.activityListener = activityListener;
            this.permissionManager = permissionsManager;

            var manager = this.context.GetSystemService(Android.Content.Context.BluetoothService) as BluetoothManager;
            adapter = manager.Adapter;
            // A null adapter means the device has no Bluetooth; CheckReadyForUsage then throws on
            // every scan call.
            IsBluetoothAvailable = adapter != null;

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                scanCallbackNewApi = new ScanResultForwarder(this);
            else
                scanCallbackLegacy = new LegacyScanForwarder(this);

            var packageManager = context.PackageManager;
            // A missing BLE or GPS feature only skips the last step; the instance is still built
            // and can be registered by Init.
            if (!IsBluetoothAvailable ||
                !packageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureBluetoothLe) ||
                !packageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureLocationGps))
                return;

            IsBluetoothEnabled = adapter.IsEnabled;
        }

        /// <summary>
        /// Gets whether Bluetooth is switched on now (the user may switch it off while the app runs).
        /// </summary>
        public override bool IsBluetoothEnabled { get => adapter != null && adapter.IsEnabled; protected set { } }

        /// <summary>
        /// Must be called to initialize the <see cref="BluetoothLEAdapter"/> instance before it can be used.
        /// </summary>
        /// <param name="context">The <see cref="Android.Content.Context"/> of the application.</param>
        /// <param name="activityListener">The <see cref="IActivityListener"/> of the current <see cref="Android.App.Activity"/>.</param>
        /// <param name="permissionsManager">The <see cref="IPermissionManager"/> for the current application.</param>
        public static void Init(Android.Content.Context context, IActivityListener activityListener, IPermissionManager permissionsManager)
        {
            // Init may run only once per process; a second call throws instead of replacing the
            // registered adapter.
            if (BluetoothLEManager.Instance != null)
                throw new InvalidOperationException("The BluetoothLEAdapter is already initialized!");

            BluetoothLEManager.Init(new BluetoothLEAdapter(context, activityListener, permissionsManager));
        }

        protected override async Task<GattConnectionResult> ConnectInternalAsync(IBluetoothLEDevice device)
        {
            // Each connect attempt gets a fresh Gatt; on success that Gatt is handed to the caller
            // inside the GattConnectionResult.
            var gatt = new Gatt();
            var tcs = new TaskCompletionSource<GattConnectionResult>();

            tcs.AddTimeout(Constants.DefaultBluetoothConnectionTimeout);
            // Handlers are attached before Connect so an event raised during Connect is not lost.
            // TrySetResult lets the first event win and ignores later ones.
            EventHandler connected = (s, e) => tcs.TrySetResult(new GattConnectionResult(gatt));
            EventHandler disconnected = (s, e) => tcs.TrySetResult(new GattConnectionResult(new[] { "Disconnected" }));

            gatt.OnConnected += connected;
            gatt.OnDisconnected += disconnected;

            try
            {
                // Throws InvalidCastException if NativeDevice is not an Android BluetoothDevice;
                // being inside the try, the handlers are still removed.
                var nativeDevice = (BluetoothDevice)device.NativeDevice;

                gatt.Connect(context, nativeDevice);
                return await tcs.Task;
            }
            finally
            {
                // Unsubscribing stops later connect or disconnect events from this Gatt reaching
                // the already completed task source.
                gatt.OnConnected -= connected;
                gatt.OnDisconnected -= disconnected;
            }
        }

        protected override void DisconnectInternal(IBluetoothLEDevice device)
        {
            // Blocks the calling thread until the asynchronous disconnect finishes.
            device.Connection.DisconnectAsync().GetAwaiter().GetResult();
        }

        protected override async Task DisconnectInternalAsync(IBluetoothLEDevice device)
        {
            await device.Connection.DisconnectAsync();
        }

        protected override void StartDiscoveringInternal(IEnumerable<string> services)
        {
            CheckReadyForUsage();

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                // A null filter list makes the scanner report every advertising device.
                IList<ScanFilter> filters = null;

                // Filters are built only when the controller supports offloaded filtering and at
                // least one service is given; otherwise the scan is unfiltered.
                if (adapter.IsOffloadedFilteringSupported && services != null && services.Any())
                {
                    filters = new List<ScanFilter>();
                    foreach (var service in services)
                    {
                        var builder = new ScanFilter.Builder();
                        // FromString throws for any entry that is not a valid UUID string,
                        // aborting the scan start.
                        builder.SetServiceUuid(new Android.OS.ParcelUuid(Java.Util.UUID.FromString(service)));

                        var scanFilter = builder.Build();
                        filters.Add(scanFilter);
                    }
                }

                var settingsBuilder = new ScanSettings.Builder();
                settingsBuilder.SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency);

                // A report delay of zero delivers each result immediately instead of batching.
                if (adapter.IsOffloadedScanBatchingSupported)
                    settingsBuilder.SetReportDelay(0);
                var settings = settingsBuilder.Build();

                adapter.BluetoothLeScanner.StartScan(filters, settings, scanCallbackNewApi);
            }
            else
            {
                adapter.StartLeScan(this.scanCallbackLegacy);
            }
        }

        protected override void StopDiscoveringInternal()
        {
            CheckReadyForUsage();

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                adapter.BluetoothLeScanner.StopScan(this.scanCallbackNewApi);
            }
            else
            {
                adapter.StopLeScan(this.scanCallbackLegacy);
            }
        }

        protected override async Task<bool> RequestEnableBluetoothInternal()
        {
            var tcs = new TaskCompletionSource<bool>();
            // The handler is registered before the activity starts so its result cannot arrive
            // unobserved; it completes with true only for Result.Ok.
            EventHandler<ActivityResult> resultHandler = (s, e) =>
            {
                if (e.RequestCode == REQUESTENABLE)
                    tcs.TrySetResult(e.Result == Android.App.Result.Ok);
            };
            this.activityListener.OnActivityResultReceived += resultHandler;

            try
            {
                // The context must be an Activity here, otherwise the cast throws.
                Android.Content.Intent intent = new Android.Content.Intent(BluetoothAdapter.ActionRequestEnable);
                ((Android.App.Activity)this.context).StartActivityForResult(intent, REQUESTENABLE);

                return await tcs.Task;
            }
            finally
            {
                // Removes the handler even when the activity start throws, so the listener holds
                // no stale handler.
                this.activityListener.OnActivityResultReceived -= resultHandler;
            }
        }

        public void RestartBluetooth()
        {
            // Disable is followed by Enable straight away, without waiting for the adapter to
            // finish switching off.
            this.adapter.Disable();
            this.adapter.Enable();
        }

        /// <summary>
        /// Lets the forwarders raise the protected base event from outside the class hierarchy.
        /// </summary>
        internal void HandleDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            base.RaiseOnDeviceDiscovered(sender, e);
        }

        internal void HandleScanFailure(Android.Bluetooth.LE.ScanFailure errorCode)
        {
            switch (errorCode)
            {
                // Only these three failure codes raise the discovering error; any other code is
                // ignored.
                case Android.Bluetooth.LE.ScanFailure.ApplicationRegistrationFailed:
                case Android.Bluetooth.LE.ScanFailure.FeatureUnsupported:
                case Android.Bluetooth.LE.ScanFailure.InternalError:
                    base.RaiseOnDiscoveringError(this, new EventArgs());
                    break;
            }
        }

        private void CheckReadyForUsage()
        {
            // Checks run in order: hardware present, Bluetooth switched on, then, from API 23 (M),
            // coarse location permission.
            if (!IsBluetoothAvailable || adapter == null)
                throw new InvalidOperationException("Bluetooth is not supported by the device!");

            if (!adapter.IsEnabled)
                throw new InvalidOperationException("Bluetooth is not enabled. Use RequestEnableBluetooth()!");

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M &&
                !permissionManager.HasPermission(Android.Manifest.Permission.AccessCoarseLocation))
            {
                throw new InvalidOperationException("Application missing coarse location access permission ACCESS_COARSE_LOCATION!");
            }
        }
    }
}
