/*
 * A start screen that offers a single default view and a Continue command leading to MainView. On
 * each appearance it may redirect to AppDecommissionView. That happens only when the decommission
 * deadline has passed and more than the display interval has elapsed since the stored display
 * time. In that case it first stores the current time, so the redirect stays off for another full
 * interval.
 */
using IPress.Helpers;
using IPress.Models;
using IPress.Services;
using IPress.Views;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public class StartViewModel : ViewModelBase
    {
        #region Private fields
        private IEnumerable<View> _views;
        private readonly ICommand _continueCommand;
        private SettingsService _settingsService;
        private Settings _settings;
        #endregion

        #region Constructor
        public StartViewModel(SettingsService settingsService)
        {
            Views = new View[]
            {
                new StartDefaultView(),
            };

            _continueCommand = new Command(() => OnContinueClicked());
            _settingsService = settingsService;
        }
        #endregion

        #region Public Proporties
        public IEnumerable<View> Views
        {
            get => _views;
            set => _views = value;
        }

        public ICommand ContinueCommand => _continueCommand;
        #endregion

        #region Public overridden methods

        public override void OnAppearing()
        {
            base.OnAppearing();
            Boolean test = CheckTimeToShowCelebrationIPress4Pro();
            // Both conditions must hold. Because the timestamp is saved before navigating,
            // returning to this page within the interval does not show the decommission page
            // again.
            if (test == true && AppDecommissionUtils.isDecommissionDeadlineReached()) { 
               NumberTillShowStartPage();
                Device.BeginInvokeOnMainThread(() => {
                Navigate(new AppDecommissionView());
                 });

        }
           
        }

        /// <summary>
        /// Reads the settings again, stores the current Unix time in milliseconds as the last
        /// display time, and saves the whole settings object back.
        /// </summary>
        private void NumberTillShowStartPage() {
            _settings = _settingsService.GetSettings();
            long nowTimeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            _settings.DecommissionPageDisplayTime = nowTimeStamp;
            _settingsService.SaveSettings(_settings);
        }

        private Boolean CheckTimeToShowCelebrationIPress4Pro() {
            _settings = _settingsService.GetSettings();
            // The comparison is strict, so an elapsed time exactly equal to the interval still
            // returns false.
            if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - _settings.DecommissionPageDisplayTime > AppDecommissionUtils.DECOMMISION_PAGE_DISPLAY_INTERVAL_MILLISECONDS)
            {
                return true;
            }
            return false;
        }

        public override void OnDisapppearing()
        {
            base.OnDisapppearing();
        }
        #endregion

        #region Private methods
        private void OnContinueClicked()
        {
            // A new MainView is created on each tap of Continue.
            var page = new MainView();
            Navigate(page);
        }
        #endregion
    }
}
