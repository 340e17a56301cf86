/*
 * Content view whose constructor builds its compiled XAML layout through InitializeComponent.
 */
using QuadeVio.Catalyst;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimerTemplateTablet : ContentView {
	public TimerTemplateTablet () {
		InitializeComponent ();
	}
}
