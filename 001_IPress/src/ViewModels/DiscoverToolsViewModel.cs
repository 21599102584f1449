/*
 * Drives the Bluetooth LE scan for tools. A help panel is shown first, and hiding it starts
 * discovery filtered to the TerminalIO GATT service UUID, with results collected in the manager's
 * DiscoveredDevices collection. Picking a device stores it in ToolToConnect and navigates to
 * ConnectToolView. Leaving the page unsubscribes, clears the list and stops the scan, and any
 * discovery failure navigates back and shows an error dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using IPress.Services;
using IPress.Views;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Logging;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public class DiscoverToolsViewModel : ViewModelBase
    {
        /// <summary>
        /// Set while OnAppearing is starting discovery, so a second call during the awaits does not
        /// start another scan.
        /// </summary>
        bool isDiscoverByUserStart = false;
        bool isDiscovering = false;
        bool isHelpVisible = false;
        readonly ObservableCollection<DiscoveredBluetoothLEDevice> discoveredTools;
        readonly ICommand connectToolCommand;
        readonly ICommand hideHelpCommand;

        public DiscoverToolsViewModel()
        {
            // Holds the manager's own collection rather than a copy, so Clear here also empties
            // DiscoveredDevices.
            discoveredTools = BluetoothLEManager.Instance.DiscoveredDevices;
            IsHelpVisible = true;
            connectToolCommand = new Command(connectToolClicked);
            hideHelpCommand = new Command(hideHelp);
        }

        public bool IsDiscovering
        {
            get => isDiscovering;
            set
            {
                isDiscovering = value;
                IsLoadingInBackground = value;
            }
        }

        public bool IsHelpVisible {
            get => isHelpVisible;
            private set => Set(ref isHelpVisible, value);
        }

        public ObservableCollection<DiscoveredBluetoothLEDevice> DiscoveredTools => discoveredTools;

        public ICommand ConnectToolCommand => connectToolCommand;

        public ICommand HideHelpCommand => hideHelpCommand;

        public override async void OnAppearing()
        {
            // Discovery starts only once the help panel is hidden; while the panel is visible,
            // appearing does nothing.
            if (IsHelpVisible == false && !isDiscoverByUserStart)
            {
                isDiscoverByUserStart = true;
                if(!BluetoothLEManager.Instance.Adapter.IsBluetoothAvailable)
                {
                    handleDiscoveringError(Resources.Resources.BluetoothUnavailable);
                    return;
                }

                if (!BluetoothLEManager.Instance.Adapter.IsBluetoothEnabled)
                {
                    // If Bluetooth is off, the user is asked to enable it, and the state is
                    // checked again afterwards because the request may be declined.
                    await BluetoothLEManager.Instance.Adapter.RequestEnableBluetoothAsync();
                    if (!BluetoothLEManager.Instance.Adapter.IsBluetoothEnabled)
                    {
                        handleDiscoveringError(Resources.Resources.BluetoothDisabled);
                        return;
                    }
                }
                discoveredTools.Clear();
                // Subscribed before the scan starts so that errors raised during startup reach the
                // handler; OnDisapppearing removes it.
                BluetoothLEManager.Instance.Adapter.OnDiscoveringError += handleDiscoveringError;
                IsDiscovering = true;
                try
                {
                    await BluetoothLEManager.Instance.StartDiscoveringAsync(new string[] { Zenmebex.Communication.BluetoothLE.TerminalIO.Constants.TerminalIOGattServiceUuid });
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex, LogLevel.Error, nameof(DiscoverToolsViewModel), nameof(OnAppearing));
                    handleDiscoveringError(Resources.Resources.BluetoothFailurePlatform);
                }
                isDiscoverByUserStart = false;
            }
        }

        public override async void OnDisapppearing()
        {
            BluetoothLEManager.Instance.Adapter.OnDiscoveringError -= handleDiscoveringError;
            discoveredTools.Clear();
            await stopDiscoveringAsync();
        }

        void handleDiscoveringError(object sender, EventArgs e)
        {
            handleDiscoveringError(Resources.Resources.BluetoothFailurePlatform);
        }

        void handleDiscoveringError(string message)
        {
            // Navigates back first and then shows the dialog, for unavailable, disabled and
            // platform failures alike.
            GoBack();
            App.ShowDialog(DialogType.Error, message);
        }

        async Task stopDiscoveringAsync()
        {
            // Only stops a scan this page started; an exception from stopping is ignored, and the
            // flag is reset either way.
            if (isDiscovering)
            {
                try
                {
                    await BluetoothLEManager.Instance.StopDiscoveringAsync();
                }
                catch(Exception)
                {
                }

                IsDiscovering = false;
            }
        }

        void connectToolClicked(object device)
        {
            // The command parameter must be a DiscoveredBluetoothLEDevice; the cast throws for any
            // other type.
            DiscoveredBluetoothLEDevice tool = (DiscoveredBluetoothLEDevice)device;
            ToolToConnect = tool.Device;
            ConnectToolView connectView = new ConnectToolView();
            Navigate(connectView, false);
        }

        void hideHelp()
        {
            IsHelpVisible = false;
            // Calling OnAppearing after hiding the help panel is what starts the first scan.
            OnAppearing();
        }
    }
}
