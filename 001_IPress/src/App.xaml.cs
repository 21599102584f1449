namespace IPress
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Threading.Tasks;
	using Autofac;
	using IPress.Models;
	using IPress.Pages;
	using IPress.Services;
	using IPress.ViewModels;
	using IPress.Views;
	using Zenmebex.Logging;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class App : Xamarin.Forms.Application
	{
		#region Events

		/// <summary>
		/// Occurs when the sleep event occurs.
		/// </summary>
		public static event EventHandler OnSleepEvent;

		/// <summary>
		/// Occurs when the resume event occurs.
		/// </summary>
		public static event EventHandler OnResumeEvent;

		#endregion

		#region Fields

		/// <summary>
		/// The name of the settings file in the app's private files.
		/// </summary>
		public const string SETTINGS_FILE_NAME = "settings.xml";

		/// <summary>
		/// The layout page hosting the application views.
		/// </summary>
		private static LayoutPage LayoutPage;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="App"/> class.
		/// </summary>
		public App()
		{
			// The container has to exist before the settings scope below resolves SettingsService
			// from it.
			this.InitializeComponent();
			// Container is static and is built only by the first App instance in the process, so
			// the service event handlers stay bound to that instance.
			this.InitializeContainer();

			// Get the settings
			using (var scope = Container.BeginLifetimeScope())
			{
				var settingsService = scope.Resolve<SettingsService>();
				// The culture is set before any page is created or shown again, so resource
				// lookups in those pages already use it.
				this.InitializeSettings(settingsService);
			}
			// If LayoutPage survives from an earlier App instance, this sets MainPage, and
			// InitializeApplication then returns at once, so branding defaults and the brand
			// selection page are skipped.
			this.DisplayMainPage();

			this.InitializeApplication();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the container.
		/// </summary>
		/// <value>The container.</value>
		public static IContainer Container { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Does internal bootstrapping.
		/// </summary>
		private void InitializeContainer()
		{
			if (Container != null)
			{
				return;
			}

			// Bootstrapping
			var settingsService = new SettingsService();
			// Init runs before AuthenticationService, which takes the settings service in its
			// constructor.
			settingsService.Init();

			//Services
			var authenticationService = new AuthenticationService(settingsService);
			authenticationService.LogInRequested += this.OnLogInRequested;
			authenticationService.LogOutRequested += this.OnLogOutRequested;

			// Construction order follows the dependencies: ApiCommunicationService needs the
			// authentication service.
			var apiService = new ApiCommunicationService(authenticationService);

			var toolService = new ToolCommunicationService();
			toolService.ConnectionRequested += this.OnConnectionRequested;

			// RegisterInstance makes every lifetime scope resolve these same objects, so the
			// short-lived scopes used elsewhere in this class never create new services.
			var builder = new ContainerBuilder();

			//Register services for DI
			builder.RegisterInstance( settingsService );
			builder.RegisterInstance( authenticationService );
			builder.RegisterInstance( apiService );
			builder.RegisterInstance( toolService );

			// Register viewmodels
			var assembly = Assembly.GetExecutingAssembly();
			// Every type in this assembly whose name ends in "ViewModel" is registered under
			// Autofac's default lifetime, which gives a new instance per resolve.
			builder.RegisterAssemblyTypes( assembly ).Where( t => t.Name.EndsWith( "ViewModel" ) );

			Container = builder.Build();
		}

		/// <summary>
		/// Called when the log in is requested on the AuthenticationService and therefore the authentication view should be displayed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnLogInRequested(object sender, EventArgs e)
		{
			var loginView = new LoginView();
			LayoutPageViewModel.Instance.Navigate( loginView, false );
		}

		/// <summary>
		/// Called when the log out is requested on the AuthenticationService -> return to the root view.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnLogOutRequested(object sender, EventArgs e)
		{
			LayoutPageViewModel.Instance.GoBackToRoot();
		}

		/// <summary>
		/// Called when [connection requested].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnConnectionRequested(object sender, EventArgs e)
		{
			// CONNECTION SCREEN
			var discoverToolsView = new DiscoverToolsView();
			LayoutPageViewModel.Instance.Navigate( discoverToolsView, false );
		}

		/// <summary>
		/// Initializes the application settings.
		/// </summary>
		/// <param name="settingsService"></param>
		private void InitializeSettings(SettingsService settingsService)
		{
			//Initialize localization
			var settings = settingsService.GetSettings();
			// An empty key means no language has been stored yet, so the device culture decides it
			// once and the result is saved.
			if (string.IsNullOrEmpty( settings.LanguageKey ))
            {
                CultureInfo culture = null;
                try
                {
                    // DependencyService.Get returns null when no platform implementation is
                    // registered; the resulting exception is caught as well, and culture stays
                    // null.
                    culture = DependencyService.Get<ILocalize>().GetDeviceCulture();
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog("An error occurred while getting the current device culture", LogLevel.Warning, nameof(InitializeSettings), nameof(App), 103);
                    Logger.WriteToLog(ex, LogLevel.Debug, nameof(InitializeSettings), nameof(App), 104);
                }

				// A null culture maps to the fallback. For example, device "de-AT" is stored as
				// "de" and "fr-FR" is stored as "en".
				settings.LanguageKey = this.GetSavedCulture( culture ).Name;
				settingsService.SaveSettings( settings );
			}
			// GetSavedCulture returns an instance taken from AvailableCultures, so the membership
			// check in SetCulture passes even if the stored key names another culture.
			SetCulture( this.GetSavedCulture( new CultureInfo( settings.LanguageKey ) ) );
		}

		/// <summary>
		/// Initializes main application stuff.
		/// </summary>
		private void InitializeApplication()
		{
			// MAIN PAGE
			if (this.MainPage != null)
			{
				return;
			}

			// LayoutPage is static, so it is built once and reused when the App is created again.
			if (LayoutPage == null)
			{
				var startView = new StartView();
				// The resolved services are registered instances, so they outlive this scope and
				// stay valid inside LayoutPage.
				using (var scope = Container.BeginLifetimeScope())
				{
					var toolService = scope.Resolve<ToolCommunicationService>();
					var authenticationService = scope.Resolve<AuthenticationService>();

					LayoutPage = new LayoutPage( startView, toolService, authenticationService );
				}
			}
			MainPage = LayoutPage;

			// SPLASH SCREEN BRANDING
			using (var scope = Container.BeginLifetimeScope())
			{
				var settingsService = scope.Resolve<SettingsService>();

				var settings = settingsService.GetSettings();
				// This reads the culture that InitializeSettings just applied through ILocalize.
				var culture = GetCurrentCulture();
				//For a German culture select the Zenmebex brand as default
				if (culture.TwoLetterISOLanguageName.Equals( "de" ))
				{
					// A German UI culture stores this brand as the default and applies its design
					// before the selection page opens. Other cultures open the page and leave the
					// stored brand unchanged.
					settings.BrandName = BrandDefinition.Zenmebex.BrandName;
					settingsService.SaveSettings( settings );

					// Apply the custom design
					ApplyBranding( BrandDefinition.Zenmebex );

					// Open brand selection page
					this.DisplayBrandSelectionPage();
					return;
				}

				// Open brand selection page
				this.DisplayBrandSelectionPage();
			}
		}

		/// <summary>
		/// Displays the layout page again when the application is created anew.
		/// </summary>
		private void DisplayMainPage()
		{
			// LayoutPage is non-null only when an earlier App instance in the same process built
			// it.
			if (LayoutPage != null)
			{
				MainPage = LayoutPage;

				// Apply the saved brand's design to the application created anew
				var brand = BrandDefinition.AvailableBrands.FirstOrDefault( b => b.BrandName == Container.Resolve<SettingsService>().GetSettings().BrandName );
				// A stored brand name that matches no available brand leaves the current resources
				// as they are.
				if (brand != null)
				{
					ApplyBranding( brand );
				}
			}
		}

		/// <summary>
		/// Displays the brand selection page.
		/// </summary>
		public void DisplayBrandSelectionPage()
		{
			// The push is queued to the main thread and not awaited, so this returns before the
			// page is shown. MainPage must be set by the time the queued action runs.
			Device.BeginInvokeOnMainThread( () => { MainPage.Navigation.PushModalAsync( new BrandSelectionPage() ); } );
		}

		/// <summary>
		/// Applies the given branding on the system.
		/// </summary>
		/// <param name="designDefinition">The design definition.</param>
		public static void ApplyBranding(BrandDefinition designDefinition)
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				// Example: CSSPath "X.xaml" gives the resource name "IPress.Designs.X.xaml". The
				// constructor loads the design even when it turns out to be applied already.
				var newCss = new CSSDesignDefinition { AssemblyResourcePath = $"IPress.Designs.{designDefinition.CSSPath}" };

				// Contains uses CSSDesignDefinition.Equals, which compares resource paths, so
				// applying the same brand again does nothing. A different brand replaces every
				// merged dictionary, not only earlier brand designs.
				if (!Application.Current.Resources.MergedDictionaries.Contains( newCss ))
				{
					Application.Current.Resources.MergedDictionaries.Clear();
					Application.Current.Resources.MergedDictionaries.Add( newCss );
				}
			} );
		}

		/// <summary>
		/// Gets the current culture.
		/// </summary>
		/// <returns></returns>
		public static CultureInfo GetCurrentCulture()
		{
			return DependencyService.Get<ILocalize>().GetCurrentCulture();
		}

		/// <summary>
		/// Sets the culture.
		/// </summary>
		/// <param name="culture"></param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// </exception>
		public static void SetCulture(CultureInfo culture)
		{
			// CultureInfo equality is used, so any culture outside AvailableCultures, such as
			// "fr", throws before anything is changed.
			if (!Constants.AvailableCultures.Contains( culture ))
			{
				throw new ArgumentOutOfRangeException( nameof( culture ) );
			}

			// Both the generated resource class and the platform culture are updated, so they stay
			// in step.
			IPress.Resources.Resources.Culture = culture;
			DependencyService.Get<ILocalize>().SetCulture( culture );

			// This needs Container to be built already. The settings are written only when the
			// stored key differs, so repeated calls with the same culture cost no save.
			using (var scope = App.Container.BeginLifetimeScope())
			{
				var settingsService = scope.Resolve<SettingsService>();
				var settings = settingsService.GetSettings();
				if (settings.LanguageKey != culture.Name)
				{
					settings.LanguageKey = culture.Name;
					settingsService.SaveSettings( settings );
				}
			}
		}

		#endregion

		#region System Events

		/// <summary>
		/// Handle when your app starts
		/// </summary>
		protected override void OnStart()
		{
		}

		/// <summary>
		/// Handle when your app sleeps
		/// </summary>
		protected override void OnSleep()
		{
			// Subscribers to this static event stay referenced until they unsubscribe.
			if (OnSleepEvent != null)
			{
				OnSleepEvent( this, EventArgs.Empty );
			}

			//On Android & iOS all bluetooth connections are lost after putting the device to sleep, so we disconnect
			if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
			{
				// The disconnect is started on the thread pool and not awaited, so OnSleep returns
				// before it finishes and any exception it throws is not observed here.
				using (var scope = Container.BeginLifetimeScope())
				{
					var toolService = scope.Resolve<ToolCommunicationService>();

					if (toolService.IsConnected)
					{
						Task.Run( async () => await toolService.DisconnectAsync() );
					}
				}
			}
		}

		/// <summary>
		/// Handles when your app resumes
		/// </summary>
		protected override void OnResume()
		{
			if (OnResumeEvent != null)
			{
				OnResumeEvent( this, EventArgs.Empty );
			}
		}

		#endregion

		/// <summary>
		/// Shows a platform dependent dialog box with the specified text.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="message">The message.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// </exception>
		public static void ShowDialog(DialogType type, string message)
		{
			// Set the dialog title message
			string dialogTitle;
			// Only Information and Error have a title. Any other value throws before anything is
			// queued.
			switch (type)
			{
				case DialogType.Information:
					dialogTitle = IPress.Resources.Resources.Information;
					break;
				case DialogType.Error:
					dialogTitle = IPress.Resources.Resources.Error;
					break;
				default:
					throw new ArgumentOutOfRangeException( nameof(type) );
			}

			// The dialog is queued to the main thread, so this returns before it is shown.
			Device.BeginInvokeOnMainThread( () => { SysIPressMethods.Instance.ShowMessage( message, dialogTitle ); } );
		}

		/// <summary>
		/// Shows a platform dependent dialog box with the specified text.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// </exception>
		public static async Task ShowDialogAsync(DialogType type, string message)
		{
			// Set the dialog title message
			string dialogTitle;
			switch (type)
			{
				case DialogType.Information:
					dialogTitle = IPress.Resources.Resources.Information;
					break;
				case DialogType.Error:
					dialogTitle = IPress.Resources.Resources.Error;
					break;
				default:
					throw new ArgumentOutOfRangeException( nameof(type) );
			}

			// Unlike ShowDialog, this is not marshalled to the main thread, so it runs on the
			// caller's thread.
			await SysIPressMethods.Instance.ShowMessageAsync( message, dialogTitle );
		}

		/// <summary>
		/// Shows a platform dependent YesNo box with the specified text.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public static async Task<bool> ShowYesNoDialogAsync(string message)
		{
			return await SysIPressMethods.Instance.ShowYesNoMessageAsync(
				message,
				IPress.Resources.Resources.Yes,
				IPress.Resources.Resources.No );
		}

		/// <summary>
		/// Shows the cancel confirmation messagebox with the specified text.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public static async Task<bool> ShowOkCancelDialogAsync(string message)
		{
			return await SysIPressMethods.Instance.ShowOkCancelMessageAsync(
				message,
				IPress.Resources.Resources.OK,
				IPress.Resources.Resources.Cancel );
		}

		/// <summary>
		/// Gets the saved culture.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		private CultureInfo GetSavedCulture(CultureInfo culture)
		{
			// Null arrives here when the device culture lookup failed.
			if (culture == null)
			{
				return Constants.FallbackCulture;
			}

			// An exact name match is tried first, for example "de" to "de".
			var savedCulture =
				Constants.AvailableCultures.FirstOrDefault( c => c.Name.Equals( culture.Name ) );
			if (savedCulture == null)
			{
                // Next the language alone is matched, for example "de-CH" to "de".
                savedCulture =
				Constants.AvailableCultures.FirstOrDefault( c => c.TwoLetterISOLanguageName.Equals( culture.TwoLetterISOLanguageName ) );
            }

            if (savedCulture == null)
            {
                // Anything still unmatched, for example "fr-FR", falls back to FallbackCulture.
                savedCulture = Constants.FallbackCulture;
            }

			return savedCulture;
		}
	}
}
