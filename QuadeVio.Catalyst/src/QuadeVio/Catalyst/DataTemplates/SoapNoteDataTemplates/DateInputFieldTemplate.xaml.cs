/*
 * Binds a date picker to a SoapNoteControlsViewModel: each binding change loads the saved answer
 * string into the picker and attaches the date handler, and each chosen date returns to
 * DateSelectedCommand as a short date string.
 */
using System;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateInputFieldTemplate : NoHighlightCell
    {
        SoapNoteControlsViewModel controlViewModel;

        public DateInputFieldTemplate()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves this field null, so both handlers then do nothing.
            controlViewModel = BindingContext as SoapNoteControlsViewModel;
            if (controlViewModel != null)
            {
                if (!string.IsNullOrEmpty(controlViewModel.Answer))
                {
                    // Parse reads the current culture, the same culture ToShortDateString uses
                    // when sending dates back below; unparseable text leaves the picker's date.
                    if (DateTime.TryParse(controlViewModel.Answer, out DateTime selectedDate))
                        SNDate.Date = selectedDate;
                }
                // Removing first keeps a single subscription however often the binding context
                // changes.
                SNDate.DateSelected -= SNDate_DateSelected;
                SNDate.DateSelected += SNDate_DateSelected;
            }
        }

        void SNDate_Focused(object sender, FocusEventArgs e)
        {
            if( controlViewModel != null && controlViewModel.DateFocusedCommand.CanExecute(null))
            {
                controlViewModel.DateFocusedCommand.Execute(null);
            }
        }

        void SNDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if( controlViewModel != null && controlViewModel.DateSelectedCommand.CanExecute(null))
            {
                // The command receives the date as text, not as a DateTime.
                controlViewModel.DateSelectedCommand.Execute(e.NewDate.ToShortDateString());
            }
        }
    }
}
