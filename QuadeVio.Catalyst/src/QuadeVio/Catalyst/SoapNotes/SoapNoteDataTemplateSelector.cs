/*
 * Chooses the item template for each SOAP note form control. Templates are created once in the
 * constructor, so every call returns one of a fixed set of instances. OnSelectTemplate sends
 * controls in Create or Edit mode to SaveEditDataTemplate, which picks an input template by
 * ControlType. Every other mode goes to DetailDataTemplate, which shows most inputs through
 * SoapNoteLabelViewTemplate. Signature, location map, label and header controls have their own
 * templates in both modes, and any unmatched type gets the spacer template.
 */
using QuadeVio.Catalyst.DataTemplates.SharedTemplates;
using QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates;
using QuadeVio.Catalyst.DataTemplates.SoapNoteDetailTemplates;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.SoapNotes
{
    public class SoapNoteDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template property gets a default in the constructor; the setters let a different
        /// template be assigned afterwards.
        /// </summary>
        public DataTemplate TextFieldTemplate { get; set; }
        
        public DataTemplate InputFieldSoapNoteTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate RadioButtonTemplate { get; set; }
        public DataTemplate DurationSoapNoteTemplate { get; set; }
        
        public DataTemplate SignatureDetailSoapNoteTemplate { get; set; }
        
        public DataTemplate SignaturePhoneSoapNoteTemplate { get; set; }
        
        public DataTemplate SignatureTabletTemplate { get; set; }

        public DataTemplate DateSoapNoteTemplate { get; set; }

        public DataTemplate TimeSoapNoteTemplate { get; set; }

        public DataTemplate SelectListSoapNoteTemplate { get; set; }

        public DataTemplate SliderSoapNoteTemplate { get; set; }

        public DataTemplate NumericFieldSoapNoteTemplate { get; set; }

        public DataTemplate LocationMapSoapNoteTemplate { get; set; }

        public DataTemplate SoapNoteLabelViewTemplate { get; set; }
        //shared template
        public DataTemplate DefaultLabelViewTemplate { get; set; }
       
        public DataTemplate HeaderViewTemplate { get; set; }

        public SoapNoteDataTemplateSelector()
        {
            TextFieldTemplate = new DataTemplate(typeof(TextFieldTemplate));
            InputFieldSoapNoteTemplate = new DataTemplate(typeof(InputFieldTemplate));
            EmptyTemplate = new DataTemplate(typeof(SpacerViewTemplate));
            DurationSoapNoteTemplate = new DataTemplate(typeof(DurationInputFieldTemplate));
            // Used for signatures with a disclaimer while editing and for every signature in
            // detail mode.
            SignatureDetailSoapNoteTemplate = new DataTemplate(typeof(SignatureDetailTemplate));
            SignaturePhoneSoapNoteTemplate = new DataTemplate(typeof(SignaturePhoneTemplate));
            SignatureTabletTemplate = new DataTemplate(typeof(SignatureTabletTemplate));
            DateSoapNoteTemplate = new DataTemplate(typeof(DateInputFieldTemplate));
            TimeSoapNoteTemplate = new DataTemplate(typeof(TimeInputFieldTemplate));
            SelectListSoapNoteTemplate = new DataTemplate(typeof(SelectListTemplate));
            RadioButtonTemplate=new DataTemplate(typeof(RadioButtonTemplate));
            NumericFieldSoapNoteTemplate = new DataTemplate(typeof(NumericInputTemplate));
            LocationMapSoapNoteTemplate = new DataTemplate(typeof(LocationMapTemplate));
            SliderSoapNoteTemplate = new DataTemplate(typeof(SliderInputTemplate));
            SoapNoteLabelViewTemplate = new DataTemplate(typeof(SoapNoteLabelViewTemplate));
            //shared template
            DefaultLabelViewTemplate = new DataTemplate(typeof(DefaultLabelViewTemplate));
            HeaderViewTemplate = new DataTemplate(typeof(HeaderViewTemplate));
        }

        /// <summary>
        /// The item is cast with as, so an item that is not a SoapNoteControlsViewModel arrives as
        /// null and the FormMode read throws. That exception is written to the console and rethrown
        /// to the caller.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                SoapNoteControlsViewModel viewModel = item as SoapNoteControlsViewModel;
                // Only Create and Edit get the editable templates; any other FormMode value falls
                // to the detail templates.
                if (viewModel.FormMode == FormMode.Create 
                    || viewModel.FormMode == FormMode.Edit)
                {
                    return SaveEditDataTemplate(viewModel);
                }
                else
                {
                    return DetailDataTemplate(viewModel);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw;
            }
        }

        private DataTemplate SaveEditDataTemplate(SoapNoteControlsViewModel viewModel)
        {
            // Null yields the spacer template, so the switch below never reads a null control.
            if (viewModel == null)
            {
                return EmptyTemplate;
            }
            switch (viewModel.ControlType)
            {
                case CustomControl.InputField:
                    return InputFieldSoapNoteTemplate;

                case CustomControl.TextField:
                    return TextFieldTemplate;

                case CustomControl.Duration:
                    return DurationSoapNoteTemplate;

                // A non-empty Disclaimer selects the detail template even while editing. Otherwise
                // the device idiom decides: Phone gets the phone pad template and every other
                // idiom gets the tablet one.
                case CustomControl.Signature:
                    if (!string.IsNullOrEmpty(viewModel.Disclaimer))
                    {
                        return SignatureDetailSoapNoteTemplate;
                    }
                    else
                    {
                        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            return SignaturePhoneSoapNoteTemplate;
                        else
                            return SignatureTabletTemplate;
                    }

                case CustomControl.Time:
                    return TimeSoapNoteTemplate;
                    
                case CustomControl.Date:
                    return DateSoapNoteTemplate;
                case CustomControl.RadioButton:
                    return RadioButtonTemplate;

                // Select and Multiselect share one list template.
                case CustomControl.Select:
                case CustomControl.Multiselect:
                    return SelectListSoapNoteTemplate;
                case CustomControl.Slider:
                    return SliderSoapNoteTemplate;
                case CustomControl.Numeric:
                    return NumericFieldSoapNoteTemplate;
                case CustomControl.LocationMap:
                    return LocationMapSoapNoteTemplate;
                case CustomControl.Label:
                    // Label uses the shared DefaultLabelViewTemplate, not
                    // SoapNoteLabelViewTemplate.
                    return DefaultLabelViewTemplate;
                case CustomControl.Header:
                    return HeaderViewTemplate;
                default:
                    // Control types with no case here render as the empty spacer.
                    return EmptyTemplate;
            }
        }
        /// <summary>
        /// Mirrors SaveEditDataTemplate for the detail view. For example, a Slider control gets
        /// SliderSoapNoteTemplate when FormMode is Edit but SoapNoteLabelViewTemplate here.
        /// </summary>
        private DataTemplate DetailDataTemplate(SoapNoteControlsViewModel viewModel)
        {
            if (viewModel == null)
            {
                return EmptyTemplate;
            }
            switch (viewModel.ControlType)
            {
                case CustomControl.Select:
                case CustomControl.Multiselect:
                case CustomControl.InputField:
                case CustomControl.Duration:
                case CustomControl.Date:
                case CustomControl.Time:
                case CustomControl.RadioButton:
                case CustomControl.Slider:
                case CustomControl.Numeric:
                case CustomControl.TextField:
                    return SoapNoteLabelViewTemplate;
                // Here a signature always uses the detail template, with or without a disclaimer,
                // and LocationMap keeps its map template.
                case CustomControl.Signature:
                    return SignatureDetailSoapNoteTemplate;
                case CustomControl.LocationMap:
                    return LocationMapSoapNoteTemplate;
                case CustomControl.Label:
                    return DefaultLabelViewTemplate;
                case CustomControl.Header:
                    return HeaderViewTemplate;
                default: return EmptyTemplate;
            }
        }
    }
}
