/*
 * Sizes the two body labels of this stack layout as a share of the main display height. The
 * constructor loads the XAML, then picks one of two setters by whether the manufacturer string
 * contains "Amazon"; each setter then branches on phone versus any other idiom.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailComponent : StackLayout {
        public DetailComponent ()
        {
            // Must run first, because it creates BodyLabel and BodyLabel2, which both setters use.
            InitializeComponent ();
            // Kindle devices report "Amazon" as the manufacturer.
            if (DeviceInfo.Manufacturer.Contains("Amazon"))
                SetKindleProportions();
            else
                SetNoneKindleProportions();
        }

        private void SetNoneKindleProportions()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Phones get a quarter of the display height, so a height of 2000 gives each label
                // 500.
                BodyLabel.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.25);
                BodyLabel2.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.25);
            }
            else
            {
                BodyLabel.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.33);
                BodyLabel2.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.33);
            }
        }

        private void SetKindleProportions()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                BodyLabel.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.25);
                BodyLabel2.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.25);
            }
            else
            {
                // Non-phone Amazon devices get 0.58 instead of 0.33, so a height of 1200 gives
                // each label 696 rather than 396.
                BodyLabel.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.58);
                BodyLabel2.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height * 0.58);
            }
        }
    }
}
