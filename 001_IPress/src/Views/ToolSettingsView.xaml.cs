using Zenmebex.Communication.BluetoothLE.TerminalIO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPress.ViewModels;

namespace IPress.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToolSettingsView : ContentView
	{
		ToolSettingsViewModel viewModel;
		/// <summary>
		/// Maps each profile to the Id of the button built for it, so SetActiveProfile can find
		/// that button among ProfileLayout's children; it is cleared and refilled on every rebuild.
		/// </summary>
		private Dictionary<ZenmebexToolProfile, Guid> ProfileButtonId;
		/// <summary>
		/// Stays null until some profile with a button has been highlighted; a list rebuild uses
		/// that null to apply the view model's current profile.
		/// </summary>
		private ZenmebexToolProfile currentProfile;

		public ToolSettingsView ()
		{
			InitializeComponent ();

			ProfileButtonId = new Dictionary<ZenmebexToolProfile, Guid> ();

			viewModel = (ToolSettingsViewModel)BindingContext;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;

			// The list is built first because SetActiveProfile only highlights profiles that
			// already have a button.
			BuildProfileList (viewModel.UserProfiles);
			SetActiveProfile (viewModel.CurrentUserProfile);
		}

		private void ViewModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals (nameof (viewModel.UserProfiles))) {
				// UI children change here, so both branches run the work on the main thread.
				Device.BeginInvokeOnMainThread (() => {
					BuildProfileList(viewModel.UserProfiles);

					if (currentProfile == null) {
						SetActiveProfile(viewModel.CurrentUserProfile);
					}
				});
			} else if (e.PropertyName.Equals (nameof (viewModel.CurrentUserProfile))) {
				Device.BeginInvokeOnMainThread (() => {
					SetActiveProfile(viewModel.CurrentUserProfile);
				});
			}
		}

		private void BuildProfileList(IEnumerable<ZenmebexToolProfile> profiles) {
			ProfileLayout.Children.Clear ();
			ProfileButtonId.Clear ();

			if (profiles == null) {
				return;
			}

			foreach (ZenmebexToolProfile profile in profiles) {
				Button profileButton = new Button ();
				profileButton.Text = profile.Name.ToUpper ();
				profileButton.Style = (Style)Application.Current.Resources ["buttonStyleNavigation"];
				profileButton.Command = viewModel.SwitchProfileCommand;
				profileButton.CommandParameter = profile;
				ProfileLayout.Children.Add (profileButton);

				// Add throws if the sequence yields the same profile twice.
				ProfileButtonId.Add (profile, profileButton.Id);
			}
		}

		private void SetActiveProfile(ZenmebexToolProfile profile) {
			// Every button is reset to grey before one is highlighted; the cast holds because
			// BuildProfileList adds only Buttons.
			foreach (View button in ProfileLayout.Children) {
				((Button)button).BackgroundColor = Color.FromRgb (210, 210, 210);
			}

			if(profile == null || !ProfileButtonId.Any()) {
				return;
			}

			// A profile without a button leaves every button grey and currentProfile unchanged.
			if (ProfileButtonId.ContainsKey (profile)) {
				currentProfile = profile;
				Guid profileButtonId = ProfileButtonId [profile];
				View profileButton = ProfileLayout.Children.Single (x => x.Id == profileButtonId);
				profileButton.BackgroundColor = (Color)Application.Current.Resources ["profileActiveColor"];
			}
		}
	}
}
