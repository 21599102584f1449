/*
 * Connects to the device chosen on the discovery page as soon as this page appears, then navigates
 * back, showing an error dialog if the connection fails.
 */
using System.Threading.Tasks;
using IPress.Services;
using Zenmebex.Communication.BluetoothLE;

namespace IPress.ViewModels
{
    public class ConnectToolViewModel : ViewModelBase
    {
        ToolCommunicationService toolService;

        public ConnectToolViewModel(ToolCommunicationService toolService)
        {
            this.toolService = toolService;
        }

        public override void OnAppearing()
        {
            if (toolService.IsConnected)
                GoBack();
            else if (ToolToConnect != null)
                Task.Run(() => connectToolAsync()).LogException();
        }

        public override void OnDisapppearing()
        {
        }

        async Task connectToolAsync()
        {
            var device = ToolToConnect;
            // Cleared before connecting, so appearing again during or after the attempt does not
            // start a second connection.
            ToolToConnect = null;
            if (!await toolService.TryConnectToolAsync(device))
                App.ShowDialog(DialogType.Error, string.Format(Resources.Resources.FailedToConnect, device.Name));
            GoBack();
        }
    }
}
