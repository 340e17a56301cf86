/*
 * Builds a fixed list of three server environments and preselects the one whose key is in secure
 * storage. The storage read blocks the constructor until it finishes, and device details are read
 * once from GlobalSetting. Choosing an option only changes the selection; the update command then
 * stores its key and replaces the addresses in use.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// The developer page: the build and device details, the server environment the app works
    /// against (kept in secure storage, where the app reads it when it starts, and applied to the
    /// addresses in use at once), clearing the downloaded files, and the way back to the login page.
    /// </summary>
    public class BackdoorPageViewModel : ViewBaseModel
    {
        private readonly IMainPage mainPage;
        private EnvironmentOption selectedEnvironment;

        public BackdoorPageViewModel(IMainPage mainPage)
        {
            this.mainPage = mainPage;

            Environments = new ObservableCollection<EnvironmentOption>
            {
                new EnvironmentOption("Production", ApiKeys.EnvironmentProd, "https://api.vendor.example"),
                new EnvironmentOption("QA", ApiKeys.EnvironmentQA, "https://api-qa.vendor.example"),
                new EnvironmentOption("Staging", ApiKeys.EnvironmentStaging, "https://api-staging.vendor.example")
            };

            var stored = SecureStorage.GetAsync(ApiKeys.Environment).GetAwaiter().GetResult();
            // A missing or unknown stored key selects Production, the first entry.
            selectedEnvironment = Environments.FirstOrDefault(x => x.Key == stored) ?? Environments[0];

            var device = GlobalSetting.Instance.DeviceInfo;
            BuildNumber = mainPage?.GetBuildNumber();
            // Empty when no device info is set, otherwise width by height in pixels, for example
            // 1920x1200.
            ScreenSize = device == null ? string.Empty : $"{device.WidthPixels}x{device.HeightPixels}";
            SdkVersion = device?.SDKVersion?.ToString();
            UniqueId = device?.UniqueIdentifier;
        }

        public string BuildNumber { get; }

        public string ScreenSize { get; }

        public string SdkVersion { get; }

        public string UniqueId { get; }

        public ObservableCollection<EnvironmentOption> Environments { get; }

        public EnvironmentOption SelectedEnvironment
        {
            get => selectedEnvironment;
            set
            {
                // Null is refused, so the update command always has an environment; an unchanged
                // value raises no notification.
                if (value == null || selectedEnvironment == value)
                    return;

                selectedEnvironment = value;
                RaisePropertyChanged(() => SelectedEnvironment);
            }
        }

        public ICommand UpdateEnvironmentCommand => new Command(UpdateEnvironment);

        public ICommand ClearCacheCommand => new Command(ClearCache);

        public ICommand ReturnToLoginCommand => new Command(() => mainPage?.ReturnToLoginPage(false));

        /// <summary>
        /// Async void, so failures are only logged here; if one comes after the key is stored, the
        /// stored choice and the addresses in use differ until the next start.
        /// </summary>
        private async void UpdateEnvironment()
        {
            var environment = SelectedEnvironment;
            try
            {
                // The key is stored first, so a later start picks this environment even if
                // applying the addresses fails.
                await SecureStorage.SetAsync(ApiKeys.Environment, environment.Key);

                // A server address kept beside the environment stands for every server, whatever the environment.
                var api = await SecureStorage.GetAsync(ApiKeys.ServerAddress) ?? environment.ApiAddress;
                // Every address comes from one base; for example the token address is the base
                // followed by /connect/token, and the last argument is the base itself.
                GlobalSetting.Instance.UpdateBoostrapUrls(api + "/deviceservice", api + "/connect/userinfo", api + "/connect/authorize",
                    api + "/connect/token", api);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error changing the environment to {Environment}", environment.Name);
            }
        }

        private void ClearCache()
        {
            // The alert appears whether or not any files were there to remove.
            mainPage?.DeleteTempFiles();
            mainPage?.DisplayAlert("Clear Cache", "The downloaded files were removed from this device.");
        }
    }
}
