/*
 * Abstract base for view models that exposes busy and connectivity flags with change
 * notifications, and checks whether a remote device service answers its health endpoint. The check
 * picks a base address from a stored environment setting, lets a stored server address override
 * it, then asks the request provider about the composed path.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels
{
    public abstract class ViewBaseModel : ExtendableBindableObject
    {
        private bool isBusy;

        private bool isConnected;
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                // Notifying after the assignment means bound views read the new value.
                RaisePropertyChanged(() => IsConnected);
            }
        }

        public float CornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                    return 20;
                else
                    return 20;
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public async Task<bool> IsDeviceHealthConnected(IRequestProvider requestProvider)
        {
            var apiAddress = "https://api.service.example";
            // An unset key yields null, which matches neither environment, so the default address
            // stays.
            var environment = await Xamarin.Essentials.SecureStorage.GetAsync("Environment");
            if (environment == "Environment-QA")
            {
                apiAddress = "https://api-qa.service.example";
            }
            else if (environment == "Environment-Staging")
            {
                apiAddress = "https://api-staging.service.example";
            }
            // A stored server address wins over any environment choice; only a null result keeps
            // the environment-based address.
            apiAddress = await Xamarin.Essentials.SecureStorage.GetAsync(QuadeVio.Catalyst.Shared.ApiKeys.ServerAddress) ?? apiAddress;

            // The health path is appended to whichever base address survived the steps above.
            return requestProvider.IsSuccessful(apiAddress + "/deviceservice/healthcheck", "");
        }
    }
}
