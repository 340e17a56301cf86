/*
 * Popup page whose constructor loads its compiled XAML layout through InitializeComponent.
 */
using QuadeVio.Catalyst;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SurveyPopupPhone2 : PopupPage {
	public SurveyPopupPhone2 () {
		InitializeComponent ();
	}
}
