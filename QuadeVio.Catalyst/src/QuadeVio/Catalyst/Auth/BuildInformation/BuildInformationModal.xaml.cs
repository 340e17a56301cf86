/*
 * A modal page, opened by tapping the build number on the PIN screen, that shows the app's build
 * number (from IMainPage), the device it runs on and the server it talks to; Close pops it.
 */
using System;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.Auth.BuildInformation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildInformationModal : ContentPage
    {
        public BuildInformationModal()
        {
            InitializeComponent();
            var device = GlobalSetting.Instance.DeviceInfo;
            BuildNumberLabel.Text = "Build: " + (DependencyService.Get<IMainPage>()?.GetBuildNumber() ?? device?.CatalystVersion.ToString());
            DeviceLabel.Text = "Device: " + (device == null ? "unknown" : $"{device.Manufacturer} {device.Model} ({device.PlatformName} {device.OSVersion})");
            ServerLabel.Text = "Server: " + GlobalSetting.Instance.ApiEndPointUrl;
        }

        async void Close_Clicked(object sender, EventArgs e) => await Navigation.PopModalAsync();
    }
}
