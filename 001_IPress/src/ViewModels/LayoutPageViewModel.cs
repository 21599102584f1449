using IPress.Helpers;
using IPress.Resources;
using IPress.Services;
using IPress.Views;
using Zenmebex.Communication.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// Represents the ViewModel for the Layout-Page
    /// </summary>
    public class LayoutPageViewModel : ObservableObject
    {
        /// <summary>
        /// Only one instance may exist. The constructor throws on a second one, and nothing shown
        /// resets this field.
        /// </summary>
        private static LayoutPageViewModel _instance;
        private readonly ToolCommunicationService _toolCommunication;
        private readonly AuthenticationService _auth;
        private readonly Stack<View> _viewHistory;
        private readonly NavigationService _navigationService;
        /// <summary>
        /// Whether CurrentView is pushed onto the history when it is left. It takes the
        /// addViewToHistory value of the Navigate call that showed the view.
        /// </summary>
        private bool _saveNavigationHistory;
        private IBluetoothLEDevice _toolToConnect;
        private bool _isLoading;
        private bool _isLoadingInBackground;
        private bool _canGoBack;
        private View _currentView;
        private readonly IEnumerable<string> _menuItems;
        private bool _isMenuVisible;
        private readonly ICommand _goBackCommand;
        private readonly ICommand _showContextMenuCommand;
        private readonly ICommand _showAppSettingsCommand;
        private readonly ICommand _showDataPrivacyCommand;
        private readonly ICommand _showImpressCommand;
        private readonly ICommand _showMyAccountCommand;
        private bool _isInitialized;

        /// <summary>
        /// Gets the current instance of the <see cref="LayoutPageViewModel"/>
        /// </summary>
        public static LayoutPageViewModel Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        /// <summary>
        /// Gets or sets the BLE-device of the tool which should be connected
        /// </summary>
        public IBluetoothLEDevice ToolToConnect { get => _toolToConnect; set => _toolToConnect = value; }

        /// <summary>
        /// Gets or sets if the Page should show a progress-circle for loading
        /// </summary>
        public bool IsLoading { get => _isLoading; set => Set(ref _isLoading, value); }

        /// <summary>
        /// Gets or sets if the Page should show a progress-circle for loading without disabling the view
        /// </summary>
        public bool IsLoadingInBackground { get => _isLoadingInBackground; set => Set(ref _isLoadingInBackground, value); }

        /// <summary>
        /// Gets if the page can be navigated back
        /// </summary>
        public bool CanGoBack { get => _canGoBack; private set => Set(ref _canGoBack, value); }

        /// <summary>
        /// Gets the view which should be shown as child of the layout view
        /// </summary>
        public View CurrentView { get => _currentView; private set => Set(ref _currentView, value); }

        /// <summary>
        /// Gets the List of all items in the context menu
        /// </summary>
        public IEnumerable<string> MenuItems
        {
            get => _menuItems;
        }

        /// <summary>
        /// Gets or sets if the context menu is visible
        /// </summary>
        public bool IsMenuVisible { get => _isMenuVisible; set => Set(ref _isMenuVisible, value); }

        /// <summary>
        /// Gets the command for storing the actual view in the history and setting the 
        /// last view of the history to be the actual view again
        /// </summary>
        public ICommand GoBackCommand => _goBackCommand;

        /// <summary>
        /// Gets the command for toggling context menu visibility
        /// </summary>
        public ICommand ShowContextMenuCommand => _showContextMenuCommand;

        /// <summary>
        /// Gets the command for showing the app settings
        /// </summary>
        public ICommand ShowAppSettingsCommand => _showAppSettingsCommand;

        /// <summary>
        /// Gets the command for showing the data privacy policy
        /// </summary>
        public ICommand ShowDataPrivacyCommand => _showDataPrivacyCommand;

        /// <summary>
        /// Gets the command for showing the imprint
        /// </summary>
        public ICommand ShowImpressCommand => _showImpressCommand;

        /// <summary>
        /// Gets the command for showing the user account
        /// </summary>
        public ICommand ShowMyAccountCommand => _showMyAccountCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutPageViewModel"/> class
        /// </summary>
        public LayoutPageViewModel(View root, ToolCommunicationService toolCommunication, AuthenticationService auth)
        {
            if (Instance != null)
            {
                throw new Exception();
            }
            Instance = this;

            _toolCommunication = toolCommunication;
            _auth = auth;

            _viewHistory = new Stack<View>();

            _navigationService = new NavigationService(root);

            CanGoBack = false;

            _menuItems = new List<string>
            {
                Resources.Resources.AppConfiguration,
                Resources.Resources.Impressum
            };

            _goBackCommand = new Command(OnGoBack);
            _showContextMenuCommand = new Command(OnShowContextMenu);
            _showAppSettingsCommand = new Command(OnShowAppSettings);
            _showDataPrivacyCommand = new Command(OnShowDataPrivacy);
            _showImpressCommand = new Command(OnShowImpress);
            _showMyAccountCommand = new Command(OnShowMyAccount);
        }

        /// <summary>
        /// Initializes the view
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                throw new Exception();
            }

            App.OnSleepEvent += OnAppGoesToSleep;
            App.OnResumeEvent += OnAppComesFromSleep;

            // The root is shown with history saving on, so it is pushed when left and GoBack can
            // return to it.
            CurrentView = _navigationService.RootView;

            _saveNavigationHistory = true;
        }

        /// <summary>
        /// Sets the current view
        /// </summary>
        public void Navigate(View view, bool addViewToHistory = true)
        {
            // Initialize must run first: with CurrentView still null, OnViewDissappear throws. The
            // new view's OnAppearing runs only after CurrentView is set, so SetHistorySavingStatus
            // already matches it.
            IsMenuVisible = false;
            CanGoBack = true;
            OnViewDissappear(CurrentView);
            if (_saveNavigationHistory)
            {
                _viewHistory.Push(CurrentView);
            }

            // From here the flag describes the new view, not the one just left.
            _saveNavigationHistory = addViewToHistory;

            CurrentView = view;

            OnViewAppear(CurrentView);
        }

        /// <summary>
        /// Sets the last view in the viewhistory as current view again
        /// </summary>
        public void GoBack()
        {
            // With an empty history nothing happens, and no lifecycle calls are made.
            if (!_viewHistory.Any())
            {
                return;
            }

            // A view reached by going back is always saved again when left, whatever flag it was
            // first shown with.
            _saveNavigationHistory = true;
            IsMenuVisible = false;
            OnViewDissappear(CurrentView);
            var lastView = _viewHistory.Pop();
            CurrentView = lastView;
            CanGoBack = _viewHistory.Any();
            OnViewAppear(CurrentView);
        }

        /// <summary>
        /// Sets the "root" view in the viewhistory as current view again
        /// </summary>
        public void GoBackToRoot()
        {
            // Pops everything, so the view shown is the oldest entry, usually the root. With an
            // empty history the current view gets a disappear and an appear call and stays shown.
            _saveNavigationHistory = true;
            IsMenuVisible = false;
            OnViewDissappear(CurrentView);
            var lastView = CurrentView;
            while (_viewHistory.Any())
            {
                lastView = _viewHistory.Pop();
            }
            CurrentView = lastView;
            OnViewAppear(CurrentView);
            // Always false here because the loop empties the history.
            CanGoBack = _viewHistory.Any();
        }

        /// <summary>
        /// Hides the complete layout
        /// </summary>
        public void HideLayout()
        {
            // Only the menu and back button are affected. CurrentView and the history are
            // unchanged.
            IsMenuVisible = false;
            CanGoBack = false;
        }

        /// <summary>
        /// Saves a view in the viewhistory if <see cref="ViewModelBase.GoBack"/> is called
        /// </summary>
        public bool SetHistorySavingStatus(ViewModelBase viewModel, bool saveViewToHistory)
        {
            // Only the view model bound to the current view may change the flag. Others get false.
            // CurrentView must already be set.
            if (viewModel == CurrentView.BindingContext)
            {
                _saveNavigationHistory = saveViewToHistory;
                return true;
            }
            return false;
        }

        private void OnViewAppear(View view)
        {
            // Views whose BindingContext is not a ViewModelBase get no lifecycle calls.
            if (view.BindingContext is ViewModelBase vm)
            {
                vm?.OnAppearing();
            }
        }

        private void OnViewDissappear(View view)
        {
            if (view.BindingContext is ViewModelBase vm)
            {
                vm?.OnDisapppearing();
            }
        }

        private void OnGoBack()
        {
            GoBack();
        }

        private void OnShowContextMenu()
        {
            IsMenuVisible = !IsMenuVisible;
        }

        private void OnShowAppSettings()
        {
            var view = new AppSettingsView();
            Navigate(view, false);
        }

        /// <summary>
        /// Navigation is queued to the main thread, so the finally block runs before the view
        /// appears. Exceptions thrown inside the queued delegate are not caught here.
        /// </summary>
        private async void OnShowDataPrivacy()
        {
            try
            {
                IsLoading = true;
                var url = await _auth.GetPrivacyPolicyUrlAsync();
                Device.BeginInvokeOnMainThread(() =>
                {
                    var view = new DataPrivacyView(url);
                    Navigate(view, false);
                });
            }
            catch (Exception)
            {
                App.ShowDialog(DialogType.Information, Resources.Resources.ErrorContactingServer);
            }
            finally
            {
                IsMenuVisible = false;
                IsLoading = false;
            }
        }

        private void OnShowImpress()
        {
            var view = new AppImpressView();
            Navigate(view, false);
        }

        private void OnShowMyAccount()
        {
            var view = new MyAccountView();
            Navigate(view, false);
        }

        /// <summary>
        /// Backgrounding and resuming replay the disappear and appear calls on the current view.
        /// </summary>
        private void OnAppGoesToSleep(object sender, EventArgs e)
        {
            OnViewDissappear(CurrentView);
        }

        private void OnAppComesFromSleep(object sender, EventArgs e)
        {
            OnViewAppear(CurrentView);
        }
    }
}
