/*
 * Shows the notice that this app is being decommissioned and points the user to a separate link
 * app. The notice text, screenshot names and store targets are picked by comparing the saved
 * BrandName against the brand definitions. Each time the view appears, OnAppearing refreshes the
 * notice text, the open/install button label and the screenshot names from the current settings.
 * The package name from getLinkAppPackageName feeds the install check as well as the open and
 * store actions. Those actions go through IDecommissionService, which is resolved from
 * DependencyService on each call.
 */
using System.Windows.Input;
using IPress.BaseFunction;
using IPress.Helpers;
using IPress.Services;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public class AppDecommisionViewModel : ViewModelBase
    {
        /// <summary>
        /// Read on every brand comparison, so a brand change saved elsewhere is picked up the next
        /// time the view appears.
        /// </summary>
        SettingsService settings;
        readonly ICommand openInstallLinkCommand;
        readonly ICommand openInstallLinkNotNowCommand;
        readonly ICommand openPlayStoreCommand;
        bool isNotNowButtonAvailable;
        string openInstallLinkButtonText;
        string decommisionViewText;
        string decommissionViewTextImportantNotice;
        string screenshot1;
        string screenshot2;
        string screenshot3;
        string screenshot4;
        string screenshot5;

        public AppDecommisionViewModel(SettingsService settingsService)
        {
            settings = settingsService;

            // Set only here in this class, so the not-now option is always offered.
            IsNotNowButtonAvailable = true;
            openInstallLinkCommand = new Command(OpenInstallLinkApp);
            openInstallLinkNotNowCommand = new Command(openInstallLinkAppNotNow);
            openPlayStoreCommand = new Command(OpenPlayStore);
        }

        public ICommand InstallLinkCommand { get => openInstallLinkCommand;  }
        public ICommand InstallLinkNotNowCommand { get => openInstallLinkNotNowCommand; }
        public ICommand OpenPlayStoreCommand { get => openPlayStoreCommand; }
        public bool IsNotNowButtonAvailable
        {
            get => isNotNowButtonAvailable;
            private set => Set(ref isNotNowButtonAvailable, value);
        }
        public string OpenInstallLinkButtonText
        {
            get => openInstallLinkButtonText;
            private set => Set(ref openInstallLinkButtonText, value);
        }
        public string DecommissionViewText
        {
            get => decommisionViewText;
            private set => Set(ref decommisionViewText, value);
        }
        public string DecommissionViewTextImportantNotice
        {
            get => decommissionViewTextImportantNotice;
            private set => Set(ref decommissionViewTextImportantNotice, value);
        }

        public string Screenshot1
        {
            get => screenshot1;
            private set => Set(ref screenshot1, value);
        }

        public string Screenshot2
        {
            get => screenshot2;
            private set => Set(ref screenshot2, value);
        }

        public string Screenshot3
        {
            get => screenshot3;
            private set => Set(ref screenshot3, value);
        }

        public string Screenshot4
        {
            get => screenshot4;
            private set => Set(ref screenshot4, value);
        }

        public string Screenshot5
        {
            get => screenshot5;
            private set => Set(ref screenshot5, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance rather than once in the constructor, so after the user
            // installs the link app and returns, the button label switches from install to open.
            setDecommisionViewText();
            updateOpenLinkButtonText();
            setScreenShotPaths();
        }

        private void setDecommisionViewText()
        {
            // Any brand name other than the one compared first falls to the else branch, so an
            // unknown brand gets the second brand's text.
            if (settings.GetSettings().BrandName == Models.BrandDefinition.Zenmebex.BrandName)
            {
                DecommissionViewText = Resources.Resources.DecommissionNoticeTextZenmebex;
                DecommissionViewTextImportantNotice = Resources.Resources.DecommissionNoticeImportantNoteZenmebex;
            }
            else
            {
                DecommissionViewText = Resources.Resources.DecommissionNoticeTextMilalio;
                DecommissionViewTextImportantNotice = Resources.Resources.DecommissionNoticeImportantNoteMilalio;
            }
        }

        private void setScreenShotPaths()
        {
            // The first brand has four image names and leaves Screenshot5 empty, while every other
            // brand name gets five.
            if (settings.GetSettings().BrandName == Models.BrandDefinition.Zenmebex.BrandName)
            {
                Screenshot1 = "Zenmebex_Link_3_App_permission_1";
                Screenshot2 = "Zenmebex_Link_3_App_permission_2";
                Screenshot3 = "IPress_Link_3_App_permission_1";
                Screenshot4 = "IPress_Link_3_App_permission_2";
                Screenshot5 = string.Empty;
            } 
            else
            {
                Screenshot1 = "Milalio_Link_3_App_permission_1";
                Screenshot2 = "Milalio_Link_3_App_permission_2";
                Screenshot3 = "Milalio_Link_3_App_permission_3";
                Screenshot4 = "Milalio_Link_3_App_permission_4";
                Screenshot5 = "Milalio_Link_3_App_permission_5";
            }
        }

        /// <summary>
        /// Unlike the text and screenshots, each case uses an else-if for the second brand. A brand
        /// name matching neither definition leaves the previous label in place, which is null on
        /// the first appearance.
        /// </summary>
        private void updateOpenLinkButtonText()
        {
            if (isLinkAppInstalled())
            {
                if (settings.GetSettings().BrandName == Models.BrandDefinition.Zenmebex.BrandName)
                    OpenInstallLinkButtonText = Resources.Resources.ButtonOpenZenmebexLink;
                else if(settings.GetSettings().BrandName == Models.BrandDefinition.Milalio.BrandName)
                    OpenInstallLinkButtonText = Resources.Resources.ButtonOpenMilalioLink;
            }
            else
            {
                if(settings.GetSettings().BrandName == Models.BrandDefinition.Zenmebex.BrandName)
                    OpenInstallLinkButtonText = Resources.Resources.ButtonInstallZenmebexLink;
                else if(settings.GetSettings().BrandName == Models.BrandDefinition.Milalio.BrandName)
                    OpenInstallLinkButtonText = Resources.Resources.ButtonInstallMilalioLink;
            }
        }

        /// <summary>
        /// Returns the link app's package constant for the saved brand, or an empty string when the
        /// name matches neither definition; callers pass it straight to IDecommissionService.
        /// </summary>
        private string getLinkAppPackageName()
        {
            string linkAppPackageName = string.Empty;
            if (settings.GetSettings().BrandName == Models.BrandDefinition.Zenmebex.BrandName)
                linkAppPackageName = AppDecommissionUtils.ZENMEBEX_LINK_PACKAGE_NAME;
            else if (settings.GetSettings().BrandName == Models.BrandDefinition.Milalio.BrandName)
                linkAppPackageName = AppDecommissionUtils.MILALIO_LINK_PACKAGE_NAME;

            return linkAppPackageName;
        }

        public bool isLinkAppInstalled()
        {
            string linkAppPackageName = getLinkAppPackageName();

            // iOS and Android both delegate to the platform IDecommissionService; any other
            // runtime platform reports the app as not installed, which sends OpenInstallLinkApp to
            // the store.
            if (Device.RuntimePlatform == Device.iOS)
                return DependencyService.Get<IDecommissionService>().IsAppInstalled(linkAppPackageName);
            else if (Device.RuntimePlatform == Device.Android)
                return DependencyService.Get<IDecommissionService>().IsAppInstalled(linkAppPackageName);

            return false;
        }

        /// <summary>
        /// Checks installation again at click time instead of relying on the label, then opens
        /// either the installed app or its store page, both by package name.
        /// </summary>
        private void OpenInstallLinkApp()
        {
            if (isLinkAppInstalled())
                DependencyService.Get<IDecommissionService>().OpenLinkApp(getLinkAppPackageName());
            else
                DependencyService.Get<IDecommissionService>().OpenPublicStore(getLinkAppPackageName());
        }

        private void openInstallLinkAppNotNow()
        {
            // Dismisses the notice without opening anything.
            GoBack();
        }

        private void OpenPlayStore()
        {
            // Always goes to the store page, even when the link app is already installed.
            DependencyService.Get<IDecommissionService>().OpenPublicStore(getLinkAppPackageName());
        }
    }
}
