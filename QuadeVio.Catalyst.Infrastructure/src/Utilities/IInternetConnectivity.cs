/*
 * Contract for checking whether a connection is available, with a separate check against Google,
 * and for connecting or disconnecting.
 */
using System.Net.NetworkInformation;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Utilities
{
    public interface IInternetConnectivity
    {
        bool CanConnect();
        bool CanConnectToGoogle();
        void Connect();
        void Disconnect();
    }
}
