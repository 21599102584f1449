/*
 * Base class for view models. The loading flags, the device to connect and all navigation are
 * forwarded to the single LayoutPageViewModel instance, so every view model reads and writes the
 * same state. When built with a page, the page's Appearing and Disappearing events call the
 * virtual OnAppearing and OnDisapppearing hooks that subclasses override.
 */
using System;
using Xamarin.Forms;
using IPress.Resources;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;

namespace IPress.ViewModels
{
    public class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// Without a page, nothing calls the hooks automatically, so the owner must invoke them.
        /// </summary>
        public ViewModelBase()
        {
        }

        public ViewModelBase(Page page)
        {
            // These handlers are never removed, so the page keeps a reference to this view model
            // while the page lives.
            page.Appearing += (page_Appearing);
            page.Disappearing += (page_Disappearing);
        }

        public bool IsLoading
        {
            get => LayoutPageViewModel.Instance.IsLoading;
            set => LayoutPageViewModel.Instance.IsLoading = value;
        }

        public bool IsLoadingInBackground
        {
            get => LayoutPageViewModel.Instance.IsLoadingInBackground;
            set => LayoutPageViewModel.Instance.IsLoadingInBackground = value;
        }

        protected IBluetoothLEDevice ToolToConnect
        {
            get => LayoutPageViewModel.Instance.ToolToConnect;
            set => LayoutPageViewModel.Instance.ToolToConnect = value;
        }

        public void Navigate(View view, bool addPageToHistory = true)
        {
            LayoutPageViewModel.Instance.Navigate(view, addPageToHistory);
        }

        public void GoBack()
        {
            LayoutPageViewModel.Instance.GoBack();
        }

        public void GoBackToRoot()
        {
            LayoutPageViewModel.Instance.GoBackToRoot();
        }

        /// <summary>
        /// Returns whatever LayoutPageViewModel reports, unchanged.
        /// </summary>
        public bool SetHistorySavingStatus(ViewModelBase view, bool saveViewToHistory)
        {
            return LayoutPageViewModel.Instance.SetHistorySavingStatus(view, saveViewToHistory);
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisapppearing()
        {
        }

        #region Eventhandlers

        private void page_Appearing(object sender, EventArgs e)
        {
            OnAppearing();
        }

        private void page_Disappearing(object sender, EventArgs e)
        {
            OnDisapppearing();
        }

        #endregion Eventhandlers
    }
}
