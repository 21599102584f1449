using IPress.ViewModels;
using Zenmebex.Communication.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscoverToolsView : ContentView
    {
        private readonly DiscoverToolsViewModel viewModel = null;
        /// <summary>
        /// Maps each shown device to the Id of its button, so a later remove can find that button
        /// among the children.
        /// </summary>
        private readonly Dictionary<DiscoveredBluetoothLEDevice, Guid> buttonIds = null;

        public DiscoverToolsView()
        {
            InitializeComponent();

            buttonIds = new Dictionary<DiscoveredBluetoothLEDevice, Guid>();

            // The BindingContext set up by InitializeComponent must already be a
            // DiscoverToolsViewModel; if it is null, subscribing below throws.
            viewModel = (DiscoverToolsViewModel)BindingContext;

            viewModel.DiscoveredTools.CollectionChanged += DiscoveredTools_CollectionChanged;
        }

        private void DiscoveredTools_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DiscoveredBluetoothLEDevice newTool in e.NewItems)
                    {
                        AddButton(newTool);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (DiscoveredBluetoothLEDevice oldTool in e.OldItems)
                    {
                        RemoveButton(oldTool);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // The keys are copied with ToList because RemoveButton deletes from the map
                    // while the loop runs. A reset carries no old items, so the map is the record
                    // of which buttons exist.
                    foreach (DiscoveredBluetoothLEDevice itemToRemove in buttonIds.Keys.ToList())
                    {
                        RemoveButton(itemToRemove);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Replace and Move leave the buttons as they are.
                    return;
            }
        }

        private void AddButton(DiscoveredBluetoothLEDevice tool)
        {
            // Each button passes its own device to the shared connect command.
            Button button = new Button
            {
                Text = tool.Device.Name.ToUpper(),
                Command = viewModel.ConnectToolCommand,
                CommandParameter = tool
            };
            button.Style = (Style)Application.Current.Resources["DiscoveredToolButtonStyle"];

            // The child is added on the main thread, but the map is updated at once, before the
            // button may be on screen.
            Device.BeginInvokeOnMainThread(() => DiscoveredToolsContent.Children.Add(button));

            // Adding the same device twice throws here.
            buttonIds.Add(tool, button.Id);
        }

        private void RemoveButton(DiscoveredBluetoothLEDevice tool)
        {
            // Throws KeyNotFoundException if the device has no button.
            Guid buttonId = buttonIds[tool];

            // The Id is captured before the entry is removed, so the queued lambda can still find
            // the button.
            Device.BeginInvokeOnMainThread(() => DiscoveredToolsContent.Children.Remove(DiscoveredToolsContent.Children.Single(x => x.Id == buttonId)));

            buttonIds.Remove(tool);
        }
    }
}
