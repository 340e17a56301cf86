/*
 * Builds one SoapNoteControlsViewModel for the form entry given to the constructor. It loads that
 * entry's parameters through the unit of work and takes the matching answer from the SOAP note. It
 * may replace the requested control type with Provider or Supervisor. After the view model is
 * constructed, it fills in properties that only signature, slider, date or time controls use. All
 * three constructor arguments are used on each call to GetSoapNoteControlsViewModel.
 */
using System.IO;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ExtensionMethods;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.ValueObjects;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class ViewModelConsolidator
    {
        private SoapNoteListViewModel SoapNote { get; set; }
        private FormEntries FormEntry { get; set; }
        private IUnitOfWork UnitOfWork { get; set; }
        public string SignatureAnswerText { get; internal set; }

        public ViewModelConsolidator(FormEntries formEntry, IUnitOfWork unitOfWork, SoapNoteListViewModel soapNote)
        {
            FormEntry = formEntry;
            UnitOfWork = unitOfWork;
            SoapNote = soapNote;
        }

        /// <summary>
        /// The controlType argument is only a default, because the entry's Type can override it.
        /// isKindle and mode are passed straight to the new view model.
        /// </summary>
        public SoapNoteControlsViewModel GetSoapNoteControlsViewModel(bool isKindle, CustomControl controlType, FormMode mode)
        {
            //Get the FormEntryParameters for this control to get Max, Min, SliderValue
            var parameters = UnitOfWork.FormEntryParameterRepository.GetFormEntryParameters(FormEntry.FormEntryId,
                                                                                          FormEntry.FormId,
                                                                                          FormEntry.FormAnswerTypeId);

            // Uses the first answer whose FormEntryId matches. When none matches, the answer
            // becomes an empty string rather than null.
            var soapNoteAnswerVM = SoapNote.Answers.FirstOrDefault(x => x.FormEntryId == FormEntry.FormEntryId);
            var answer = soapNoteAnswerVM != null ? soapNoteAnswerVM.Answer : "";
	        // Only entries that are not deleted are remapped: Type 1 becomes Provider and Type 2
	        // becomes Supervisor. Any other entry keeps the passed controlType. This happens
	        // before construction, so the view model's ControlType already reflects it.
	        if (FormEntry.Type == 1 && !FormEntry.IsDeleted)
	        {
		        controlType = CustomControl.Provider;
	        }

	        if (FormEntry.Type == 2 && !FormEntry.IsDeleted)
	        {
		        controlType = CustomControl.Supervisor;
	        }

            var soapNoteControlsVM = new SoapNoteControlsViewModel(FormEntry.FormEntryId, FormEntry.FormAnswerName,
                                             FormEntry.Text, answer, controlType, FormEntry.IsRequired, FormEntry.CustomEntryIdentifier,
                                             parameters, isKindle, mode, false);
			//=================================================================================================//
			//Binding properties that are specific to a control type
			//=================================================================================================//
			if (soapNoteControlsVM.ControlType == CustomControl.Signature)
            {
                // The disclaimer is set before decoding, so it is kept even if decoding fails. A
                // malformed base64 answer makes FromBase64String throw FormatException. That
                // exception is logged here, and the view model is still returned without a
                // SignatureSource.
                try
                {
	                if (SoapNote.WasEnteredOnPortal)
	                {
		                soapNoteControlsVM.Disclaimer = "*signed via electronic signature";
	                }
                    //Convert the string from the sn.answer to a bytes array
                    if (!string.IsNullOrEmpty(soapNoteControlsVM.Answer))
                    {
                        //The answer to an electronic signature is a base64 encoded string
                        //Convert it to a byte[]
                        var imageBytes = System.Convert.FromBase64String(soapNoteControlsVM.Answer);
                         
                        //Bind to signature source property
                        soapNoteControlsVM.SignatureSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex, "Error binding signature image");
                }
            }
            else if (soapNoteControlsVM.ControlType == CustomControl.Slider)
            {
                // Min, Max and SliderValue are cast to int before the range check. An invalid
                // range is only logged, and the labels and the control are still returned.
                var minMaxRange = new MinMaxRange((int)soapNoteControlsVM.Min, (int)soapNoteControlsVM.Max,
                                                  (int)soapNoteControlsVM.SliderValue);

                soapNoteControlsVM.MaxLabel = soapNoteControlsVM.Max.ToString();
                soapNoteControlsVM.MinLabel = soapNoteControlsVM.Min.ToString();

                if (!minMaxRange.IsValid)
                {
                    // A new, never-thrown exception is created just to give the log entry an
                    // exception argument. Nothing is thrown to the caller.
                    Log.Error(new System.Exception(), "Slider has invalid numeric range, " + $"Min: {soapNoteControlsVM.Min} and Max: {soapNoteControlsVM.Max}");
                }
            }
            else if (controlType == CustomControl.Date)
            {
                try
                {   
                    System.DateTime date;
                    // If the answer cannot be parsed, SnDate is set to DateTime.MinValue instead
                    // of being left as it was. For example, an empty answer gives MinValue.
                    if (System.DateTime.TryParse(soapNoteControlsVM.Answer, out date))
                    {
                        soapNoteControlsVM.SnDate = date;
                    }   
                    else
                    {
                        soapNoteControlsVM.SnDate = System.DateTime.MinValue;
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex, "Error binding date to Xamarin Date Control");
                }
            }
            else if (controlType == CustomControl.Time)
            {
                // The conversion comes from an extension method. SnTime is assigned only when it
                // returns a value, so otherwise it keeps whatever the constructor set.
                var time = soapNoteControlsVM.Answer.ToTimePickerTime();
                if (time.HasValue)
                {
                    soapNoteControlsVM.SnTime = time.Value;
                }
            }
            // The view model is returned whichever branch ran, including after a logged error.
            return soapNoteControlsVM;
        }

    }
}
