/*
 * Relays time edits from this cell's picker to the view model in its binding context. The picker's
 * handler is attached only while the cell is shown. When the picker's Time changes, the view
 * model's time command runs with SnTime as text.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using System.ComponentModel;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeInputFieldTemplate : NoHighlightCell
    {
        /// <summary>
        /// Reset on every binding-context change; null when the context is not a
        /// SoapNoteControlsViewModel.
        /// </summary>
        SoapNoteControlsViewModel viewModel;
        public TimeInputFieldTemplate ()
        {
            InitializeComponent ();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            viewModel = BindingContext as SoapNoteControlsViewModel;

            // Writing the cast result back replaces a context of any other type with null, so the
            // XAML bindings show nothing.
            BindingContext = viewModel;
        }

        /// <summary>
        /// Called when the cell is no longer shown.
        /// </summary>
        protected override void OnDisappearing()
        {
            // super
            base.OnDisappearing();

            // unattach event
            SNTime.PropertyChanged -= this.MyTimePicker_PropertyChanged;
        }

        /// <summary>
        /// Called when the control in ListView appears.
        /// </summary>
        protected override void OnAppearing()
        {
            // super
            base.OnAppearing();

            // subscribe to event for field changes on this SOAP note
            SNTime.PropertyChanged += this.MyTimePicker_PropertyChanged;
        }

        private void MyTimePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The picker raises PropertyChanged for all its properties; only Time changes reach
            // the command.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                if (viewModel != null && viewModel.TimePickerPropertyChangedCommand.CanExecute(null))
                {
                    // The command receives the view model's SnTime as a string, not the picker's
                    // own value.
                    viewModel.TimePickerPropertyChangedCommand.Execute(viewModel.SnTime.ToString());
                }
            }
        }
    }
}
