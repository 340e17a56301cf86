/*
 * Popup page whose constructor loads its compiled XAML layout through InitializeComponent call.
 */
using QuadeVio.Catalyst;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VideoTrialModelingPopupPhone : PopupPage {
	public VideoTrialModelingPopupPhone () {
		InitializeComponent ();
	}
}
