/*
 * Numbers the login, logout and device registration events, with None as zero for an unset event.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum UserEventType
    {

        None = 0,

        UserLoginSuccess = 1,

        UserLoginFailed = 2,

        UserLogoutManual = 3,

        UserLogoutTimeout = 4,

        DeviceRegister = 5,

        DeviceUnregister = 6
    }
}
