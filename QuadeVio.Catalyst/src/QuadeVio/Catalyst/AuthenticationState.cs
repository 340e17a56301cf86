using Xamarin.Auth;

namespace QuadeVio.Catalyst
{
    //Helper class to store the Authenticator object.
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
