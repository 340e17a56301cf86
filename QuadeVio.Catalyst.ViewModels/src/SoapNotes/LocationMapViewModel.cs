/*
 * Decides whether a form's location map can be shown and, when a fresh capture is due, reads the
 * device position. LoadMap is the entry point. It either runs the permission check and position
 * read, pushing the coordinates into the shared SoapNoteControlsViewModel, or copies that model's
 * stored coordinates and only checks that geolocation is usable. The private locationCaptured flag
 * carries the capture outcome back to LoadMap. The latitude, longitude and map size properties are
 * there for the view to read.
 */
using System;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ExtensionMethods;
using QuadeVio.Catalyst.ValueObjects;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class LocationMapViewModel : BaseViewModel
    {
        private SoapNoteControlsViewModel soapControlsModel;
        private FormMode mode;
        private bool isDraft;
        private bool locationCaptured;

        public LocationMapViewModel(SoapNoteControlsViewModel soapControlsModel, FormMode mode, bool isDraft)
        {
            this.soapControlsModel = soapControlsModel;
            this.mode = mode;
            this.isDraft = isDraft;
            // Phones get a narrower map, 320 instead of the 400 default, while the height stays
            // 300 on every idiom.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                mapWidth = 320;
            }
        }

        /// <summary>
        /// True only when the geolocator plugin is supported on this platform and reports
        /// geolocation as available; whether it is enabled is checked separately in LoadMap.
        /// </summary>
        private bool IsLocationAvailable()
        {
            if (!Plugin.Geolocator.CrossGeolocator.IsSupported)
                return false;

            return Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable;
        }

        private async Task CaptureLocation()
        {
            try
            {
                Xamarin.Essentials.PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                if (status == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await GetLocationAsync();
                    return;
                }
                // On iOS a denied status ends here without a second request, so locationCaptured
                // stays false.
                if (status == Xamarin.Essentials.PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return;
                }
                // Other non-granted states trigger the runtime request, and the position is read
                // only if that returns granted.
                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                if (status == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await GetLocationAsync();
                    return;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error capturing location");
                Console.Write("Location exception: " + ex.Message);
                // Rethrown after logging; LoadMap catches it and returns false.
                throw;
            }
        }

        private async Task GetLocationAsync()
        {
            try
            {
                if (IsLocationAvailable())
                {
                    var locator = Plugin.Geolocator.CrossGeolocator.Current;
                    // Asks for about 50 metres accuracy and gives the fix at most 20 seconds.
                    locator.DesiredAccuracy = 50;
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20));
                    latitude = position.Latitude;
                    longitude = position.Longitude;
                    // The controls model is updated before the flag is set, so if that call
                    // throws, LoadMap reports failure.
                    soapControlsModel.UpdateLocation(latitude, longitude);
                    locationCaptured = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error capturing location");
                Console.Write("Location exception: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Uses the permissions plugin: when the status is not granted it asks for the rationale
        /// flag, discards it, and requests the permission. The returned value is the status checked
        /// before that request, and LoadMap ignores it.
        /// </summary>
        private async Task<Plugin.Permissions.Abstractions.PermissionStatus> GetPermissionStatus()
        {
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
            }
            return status;
        }

        public async Task<bool> LoadMap()
        {
            try
            {
                // The value object is given the draft state, whether the controls model already
                // holds nonzero coordinates, and whether this is a new longhand entry, and it
                // decides whether a fresh capture runs.
                SoapNoteLocation vo = new SoapNoteLocation(isDraft, soapControlsModel.CanShowMap(), mode == FormMode.AddLonghand);


                if (vo.CanCaptureLocation)
                {
                    // Reset before capturing so that a true left by an earlier call can't be
                    // returned.
                    locationCaptured = false;
                    await CaptureLocation();
                    return locationCaptured;
                }

                // Otherwise the map uses the coordinates already held by the controls model, and
                // the result only says whether geolocation is supported, available and enabled.
                latitude = soapControlsModel.Latitude;
                longitude = soapControlsModel.Longitude;
                await GetPermissionStatus();
                if (IsLocationAvailable() && Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading map");
                return false;
            }
        }

        public double latitude { get; private set; }
        public double longitude { get; private set; }
        public double mapWidth { get; private set; } = 400;
        public double mapHeight { get; private set; } = 300;
    }
}
