using System.Net.Http;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Utilities
{
    public class InternetConnectivity : IInternetConnectivity
    {
        public bool CanConnect()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        //https://stackoverflow.com/questions/117210/detect-if-the-device-is-online
        public bool CanConnectToGoogle()
        {
            try
            {
                //ATTN: The ServerAddress setting, else hard-coded (rather than Const in Catalyst Shared) because Catalyst Shared has Database connection; when we have a pinging service with out another, we can use a constant value
                string url = SecureStorage.GetAsync(Shared.ApiKeys.ServerAddress).Result ?? "https://www.google.com";
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = new System.TimeSpan(0, 0, 0, 15);
                    var response = client.GetStringAsync(url).Result;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }
    }
}
