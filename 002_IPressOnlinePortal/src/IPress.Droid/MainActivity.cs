using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;
using Xamarin.Forms.Platform.Android;
using IPress.ViewModels;
using System.Threading.Tasks;
using Android.Content;
using AppResources = IPress.Resources.Resources;
using System;
using System.Diagnostics;
using PdfSharpCore.Fonts;

namespace IPress.Droid
{
    /// <summary>
    /// Listed configuration changes do not recreate the activity, so rotation or a theme switch
    /// keeps the running app.
    /// </summary>
    [Activity(MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize,
        Theme = "@style/MainTheme")]
    public class MainActivity : FormsAppCompatActivity, IDialogInterfaceOnDismissListener, IActivityListener, IPermissionManager
	{
		#region Events
		private event EventHandler<RequestPermissionsResult> m_requestPermissionsResult = null;
		private event EventHandler m_dismissDialog = null;

		public event EventHandler<ActivityResult> OnActivityResultReceived = null;
		#endregion

		#region Properties
		/// <summary>
		/// Set in OnCreate and used by the services as the context for dialogs and started
		/// activities. It is null before the first OnCreate.
		/// </summary>
		public static MainActivity Instance { get; private set; } = null;
		#endregion


		#region protected method overrides
		protected override void OnCreate(Bundle bundle)
        {
            // The logger starts first so that failures during startup can be written.
            Zenmebex.Logging.DebugLogger.Init(Zenmebex.Logging.LogLevel.Debug);
            // Both layouts must be set before base.OnCreate, which inflates them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Instance = this;

			Xamarin.Forms.Forms.Init(this, bundle);
			// DependencyService resolves only after Forms.Init, so exception handling is
			// registered after it.
			Xamarin.Forms.DependencyService.Get<IExceptionHandler>().Register(Xamarin.Forms.DependencyService.Get<IFileHandling>());

			// Bluetooth and its permissions are set up only while no manager instance exists.
			if(BluetoothLEManager.Instance == null)
			{
                BluetoothLEAdapter.Init(this, this, this);
                // Not awaited: the permission dialogs run while the app loads.
                Task.Run(InitializeBluetoothAccess);
			}

			// The resolver is global to PdfSharpCore and is set only when none is set.
			if(GlobalFontSettings.FontResolver == null)
			{
				GlobalFontSettings.FontResolver = new DependencyService.FontResolver(this);
			}

            LoadApplication(new App());
        }

        private async Task InitializeBluetoothAccess()
        {
            try
            {
                // Location is asked for before Bluetooth; each request is preceded by an
                // explanation.
                await EnsureLocationAccessGranted();
                await EnsureBluetoothAccessGranted();
            }
            catch (Exception e)
            {
                Zenmebex.Logging.Logger.WriteToLog(e, sourceFilePath: nameof(MainActivity), memberName: nameof(OnCreate), sourceLineNumber: 54);
                throw e;
            }
        }

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			// Only the first permission's result counts. An empty result, as when the request is
			// cancelled, counts as denied.
			bool isGranted = grantResults != null && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted;
			m_requestPermissionsResult?.Invoke(this, new RequestPermissionsResult(requestCode, isGranted));
		}

		public void OnDismiss(IDialogInterface dialog)
		{
			m_dismissDialog?.Invoke(this, new EventArgs());
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			OnActivityResultReceived?.Invoke(this, new ActivityResult(requestCode, resultCode, data));
		}
		#endregion


		#region IPermissionManager methods
		public bool HasPermission(string permission)
		{
			return CheckSelfPermission(permission) == Android.Content.PM.Permission.Granted;
		}

		/// <summary>
		/// Completes when OnRequestPermissionsResult reports the same request code.
		/// </summary>
		public async Task<bool> RequestPermissionAsync(string permission)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			// Define a random code for identifying our permission request
			int requestCode = new Random().Next(1, 255);

			// Set up a listener for receiving the result of the permission request
			m_requestPermissionsResult += OnrequestPermissionsResult;

			// Request the runtime permission from the OS
			AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new string[] { permission }, requestCode);

			// The finally removes the handler on every path. Removing an already removed handler
			// has no effect.
			try
			{
				return await tcs.Task;
			}
			finally
			{
				m_requestPermissionsResult -= OnrequestPermissionsResult;
			}

			void OnrequestPermissionsResult(object sender, RequestPermissionsResult eventArgs)
			{
				// Filter events for this specific permission request
				if (eventArgs.RequestCode == requestCode)
				{
					// Unhandle the event to stop receiving updates
					m_requestPermissionsResult -= OnrequestPermissionsResult;

					// Return the permission result
					tcs.TrySetResult(eventArgs.Granted);
				}
			}
		}

		/// <summary>
		/// The result reflects only permission1's grant.
		/// </summary>
		public async Task<bool> RequestPermissionAsync(string permission1, string permission2)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			// Define a random code for identifying our permission request
			int requestCode = new Random().Next(1, 255);

			// Set up a listener for receiving the result of the permission request
			m_requestPermissionsResult += OnrequestPermissionsResult;

			// Request the runtime permission from the OS
			AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new string[] { permission1, permission2 }, requestCode);

			try
			{
				return await tcs.Task;
			}
			finally
			{
				m_requestPermissionsResult -= OnrequestPermissionsResult;
			}

			void OnrequestPermissionsResult(object sender, RequestPermissionsResult eventArgs)
			{
				// Filter events for this specific permission request
				if (eventArgs.RequestCode == requestCode)
				{
					// Unhandle the event to stop receiving updates
					m_requestPermissionsResult -= OnrequestPermissionsResult;

					// Return the permission result
					tcs.TrySetResult(eventArgs.Granted);
				}
			}
		}
		#endregion


		#region private methods
		/// <summary>
		/// Show a dialog with an OK button.
		/// </summary>
		/// <param name="buttonText">The text of the confirmation button.</param>
		private async Task ShowOkAsync(string title, string message, string buttonText)
		{
			// Prepare the dialog
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetTitle(title);
			builder.SetMessage(message);
			builder.SetPositiveButton(buttonText, (IDialogInterfaceOnClickListener)null);
            // The activity is its own dismiss listener: OnDismiss raises m_dismissDialog, which
            // completes the wait.
            builder.SetOnDismissListener(this);

            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

			// Prepare the action to dismiss the dialog from the UI thread
			m_dismissDialog += OnDismissDialog;

			try
			{
				// Show the dialog on the main thread
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => builder.Show());

				// The handler is attached before the dialog is shown, so an early dismissal cannot
				// be missed.
				await tcs.Task;
			}
			finally
			{
				// Release the event handler
				m_dismissDialog -= OnDismissDialog;
			}

			void OnDismissDialog(object sender, EventArgs args)
			{
				tcs.TrySetResult(null);
			}
		}

		/// <summary>
		/// Nothing to do below API 31. On 31 and above, it asks only when scan or connect is
		/// missing. A denial shows a message and returns normally.
		/// </summary>
		private async Task EnsureBluetoothAccessGranted()
		{
			// Bluetooth access via location is required below Android 12 (API 31)
			if (Build.VERSION.SdkInt < BuildVersionCodes.S || HasPermission(Android.Manifest.Permission.BluetoothScan) && HasPermission(Android.Manifest.Permission.BluetoothConnect))
			{
				return;
			}

			// Inform the user that Bluetooth access is needed for this app to work 
			await ShowOkAsync(AppResources.Information, AppResources.BluetoothAccessNeeded, AppResources.OK);

			bool isGranted = await RequestPermissionAsync(Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect);
			if (isGranted == false)
			{
				// Bluetooth access was not granted
				await ShowOkAsync(AppResources.Error, AppResources.BluetoothAccessNotGranted, AppResources.OK);
			}
		}

		/// <summary>
		/// Check if all settings are correct to access the Bluetooth or BLE Hardware
		/// </summary>
		private async Task EnsureLocationAccessGranted()
		{
			static bool hasSdkVersion(BuildVersionCodes version)
			{
				return Build.VERSION.SdkInt >= version;
			}

			// The branches exclude each other. The Bluetooth branch is reached only on API 31 and
			// above once location is already granted; the coarse branch is reached on API 23 to
			// 28.
			if (hasSdkVersion(BuildVersionCodes.Q) && HasPermission(Android.Manifest.Permission.AccessFineLocation) == false)  // --> Android 10 (API 29) or higher
			{
				await ShowOkAsync(AppResources.Information, AppResources.LocationAccessNeeded, AppResources.OK);

				bool isGranted = await RequestPermissionAsync(Android.Manifest.Permission.AccessFineLocation);
				if (isGranted == false)
				{
					await ShowOkAsync(AppResources.Error, AppResources.LocationAccessNotGranted, AppResources.OK);
				}
			}
			else if (hasSdkVersion(BuildVersionCodes.M) && HasPermission(Android.Manifest.Permission.AccessCoarseLocation) == false) // --> Android 6.0 (API 23) or higher 
			{
				await ShowOkAsync(AppResources.Information, AppResources.LocationAccessNeeded, AppResources.OK);

				bool isGranted = await RequestPermissionAsync(Android.Manifest.Permission.AccessCoarseLocation);
				if (isGranted == false)
				{
					await ShowOkAsync(AppResources.Error, AppResources.LocationAccessNotGranted, AppResources.OK);
				}
			}
			else if (hasSdkVersion(BuildVersionCodes.S) && (HasPermission(Android.Manifest.Permission.BluetoothScan) == false || HasPermission(Android.Manifest.Permission.BluetoothConnect) == false)) // --> Android 12 (API 31) or higher 
			{
				await ShowOkAsync(AppResources.Information, AppResources.BluetoothAccessNeeded, AppResources.OK);

				bool isGranted = await RequestPermissionAsync(Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect);
				if (isGranted == false)
				{
					// Bluetooth access was not granted
					await ShowOkAsync(AppResources.Error, AppResources.BluetoothAccessNotGranted, AppResources.OK);
				}
			}
		}
		#endregion


		#region public overrides
		/// <summary>
		/// Override the backbutton and determine if the LayoutPageView can go back in navigation, or if the application should be exited
		/// </summary>
		public override void OnBackPressed()
        {
            // Back first goes through in-app navigation. Only when nothing is left to go back to
            // does Android handle it.
            LayoutPageViewModel instance = LayoutPageViewModel.Instance;
            // A null instance counts as unable to go back.
            if(instance?.CanGoBack == true)
            {
                instance.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }
        #endregion

        /// <summary>
        /// The status bar colour can be set from Lollipop on. Clearing TranslucentStatus and adding
        /// DrawsSystemBarBackgrounds are needed for SetStatusBarColor to show.
        /// </summary>
        public void UpdateStatusBarColor(byte alpha, byte red, byte blue, byte green)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Android.Views.Window window = MainActivity.Instance.Window;
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(new Android.Graphics.Color(red, green, blue, alpha));
            }
        }
    }
}
