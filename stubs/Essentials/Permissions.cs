// Stand-in for Xamarin.Essentials' Permissions (and Platform's hand-off of permission results): a request is granted, as a user tapping "Allow", and remembered.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> Statuses = new Dictionary<Type, PermissionStatus>();

        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (Statuses) return Task.FromResult(Statuses.TryGetValue(typeof(TPermission), out var s) ? s : PermissionStatus.Unknown);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (Statuses) Statuses[typeof(TPermission)] = PermissionStatus.Granted;
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    public static class Platform
    {
        /// <summary>The activity hands the system's answer on; here requests are answered at once, so nothing waits for it.</summary>
        public static void OnRequestPermissionsResult<TResult>(int requestCode, string[] permissions, TResult[] grantResults) { }
    }
}
