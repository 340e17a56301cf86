/*
 * Keeps the cell's binding context as a SoapNoteControlsViewModel and writes every slider move
 * into its SliderValue. OnAppearing applies the model's range and value and subscribes to
 * ValueChanged. OnDisappearing or CleanUp removes that handler, so each appearance should be
 * paired with one of them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using QuadeVio.Catalyst.CustomControls;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderInputTemplate : NoHighlightCell
    {
        private SoapNoteControlsViewModel controlModel;

        public SliderInputTemplate()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context type yields null here, and the next line then clears the binding
            // context.
            controlModel = BindingContext as SoapNoteControlsViewModel;
            this.BindingContext = controlModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (controlModel != null)
            {
                // When Max is not above Min (for example both 3), the XAML range of 0 to 5 and the
                // bound value stay in place.
                if (controlModel.Max > controlModel.Min)
                {
                    NoteSlider.Maximum = controlModel.Max;
                    NoteSlider.Minimum = controlModel.Min;
                    NoteSlider.Value = controlModel.SliderValue;
                }

                NoteSlider.ValueChanged += NoteSlider_ValueChanged;
            }

        }

        protected override void OnDisappearing()
        {
            if (controlModel != null)
            {
                NoteSlider.ValueChanged -= NoteSlider_ValueChanged;
            }

            base.OnDisappearing();
        }

        private void NoteSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The handler is attached only when controlModel is non-null.
            controlModel.SliderValue = e.NewValue;
        }

        public void CleanUp()
        {
            if (NoteSlider != null)
            {
                NoteSlider.ValueChanged -= NoteSlider_ValueChanged;
            }
        }
    }
}
