/*
 * Tablet PIN page that uses the iOS safe area, prefills the PIN entry from App.Pin, and calls
 * App.LogOut on a hardware back press.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Auth.ViewModels.Tablet;
using QuadeVio.Catalyst.Core.Services.UserInterface;
using System;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuadeVio.Catalyst.Core.Constants;

namespace QuadeVio.Catalyst.Auth.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinTabletPage : ContentPage
    {
        public PinTabletPage()
        {
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            InitializeComponent();

            // When App.Pin is null or empty, the entry keeps whatever text the XAML gives it.
            if (!String.IsNullOrEmpty(App.Pin))
                PinTextEntry.Text = App.Pin;
        }

        protected override bool OnBackButtonPressed()
        {
            // Logout runs before the base handling, so it happens whatever the base call returns.
            App.LogOut();

            return base.OnBackButtonPressed();
        }
    }
}
