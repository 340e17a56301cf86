/*
 * Backs one control of a SOAP note form, whose behaviour is chosen by ControlType (numeric, time,
 * date, slider, single or multi select, location and others). Every kind keeps its value as the
 * string Answer. The Answer setter clears the error styling and re-validates numeric input, and
 * select toggles, slider moves and picker commands all write through it. The full constructor
 * normalizes the incoming answer for its kind, while UpdateSlider and BuildSelectList are public
 * steps the owner calls afterwards. Location and signature state is shared with
 * LocationMapViewModel and the parent CreateEditSoapNoteViewModel through UpdateLocation,
 * CanShowMap and ShowOverlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ExtensionMethods;
using QuadeVio.Catalyst.ValueObjects;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteControlsViewModel : BaseViewModel
    {
        public FormMode FormMode { get; set; }
        public bool IsDraft { get; set; }
        public bool ShowAsterisk { get; set; }
        /// <summary>
        /// Filled from Answer by SetDateTimes according to the template's default-time option; it
        /// stays DateTime.MinValue when nothing parsed, since a failed TryParse also writes
        /// MinValue.
        /// </summary>
        private DateTime startTime = DateTime.MinValue;
        public DateTime StartTime { get { return startTime; } }
        private DateTime endTime = DateTime.MinValue;
        public DateTime EndTime { get { return endTime; } }
        private DateTime date = DateTime.MinValue;
        public DateTime Date { get { return date; } }
        /// <summary>
        /// Names of the checked multiselect options in the order they were checked; Answer is
        /// rebuilt from this list on every toggle.
        /// </summary>
        private List<string> multiSelectList = new List<string>();
        public IEnumerable<IEnumerable<Point>> InternalStrokes { get; set; } = new List<List<Point>>();

        private DateTime snDate;
        public DateTime SnDate
        {
            get { return snDate; }
            set
            {
                if (snDate == value)
                    return;

                snDate = value;
                OnPropertyChanged("SnDate");
            }
        }

        private TimeSpan snTime;
        public TimeSpan SnTime
        {
            get { return snTime; }
            set
            {
                if (snTime == value)
                    return;

                snTime = value;
                OnPropertyChanged("SnTime");
            }
        }

        private Color signatureColor;
        public Color SignatureColor
        {
            get { return signatureColor; }
            set
            {
                if (signatureColor == value)
                    return;

                signatureColor = value;
                OnPropertyChanged("SignatureColor");
            }
        }

        private ICommand timePickerPropertyChangedCommand;
        public ICommand TimePickerPropertyChangedCommand
        {
            get { return timePickerPropertyChangedCommand; }
            set
            {
                if (timePickerPropertyChangedCommand == value)
                    return;

                timePickerPropertyChangedCommand = value;
                OnPropertyChanged("TimePickerPropertyChangedCommand");
            }
        }

        private ICommand dateFocusedCommand;
        public ICommand DateFocusedCommand
        {
            get { return dateFocusedCommand; }
            set
            {
                if (dateFocusedCommand == value)
                    return;

                dateFocusedCommand = value;
                OnPropertyChanged("DateFocusedCommand");
            }
        }

        private ICommand dateSelectedCommand;
        public ICommand DateSelectedCommand
        {
            get { return dateSelectedCommand; }
            set
            {
                if (dateSelectedCommand == value)
                    return;

                dateSelectedCommand = value;
                OnPropertyChanged("DateSelectedCommand");
            }
        }

        private ICommand captureCommand;
        public ICommand CaptureCommand
        {
            get { return captureCommand; }
            set
            {
                if (captureCommand == value)
                    return;

                captureCommand = value;
                OnPropertyChanged("CaptureCommand");
            }
        }

        private double sliderValue;
        public double SliderValue
        {
            get { return sliderValue; }
            set
            {
                if (sliderValue == value)
                    return;

                sliderValue = value;
                // Moving the slider also writes the answer as a whole number, and Convert.ToInt32
                // rounds halves to even, so 2.5 gives "2" and 3.5 gives "4".
                Answer = Convert.ToInt32(sliderValue).ToString();
                OnPropertyChanged("SliderValue");
            }
        }

        /// <summary>
        /// This constructor leaves CheckboxItems and every command null, so BuildSelectList would
        /// throw a NullReferenceException on an instance built this way.
        /// </summary>
        public SoapNoteControlsViewModel(Guid formEntryId, string label, 
            string customIdentifier)
        {
            FormEntryId = formEntryId;
            Label = label;
            CustomIdentifier = customIdentifier;
        }

        public SoapNoteControlsViewModel(Guid formEntryId, string formAnswerName, string label, string answer,
            CustomControl controlType, bool isRequired, string customIdentifier, 
            IList<FormEntryParameters> parameters, bool isKindle,
            FormMode mode = FormMode.AddLonghand, bool isDraft = false)
        {
            this.isKindle = isKindle;
            FormEntryId = formEntryId;
            Label = label;
            Answer = answer;
            FormAnswerName = formAnswerName;
            ControlType = controlType;
            Latitude = 0;
            Longitude = 0;
            CustomIdentifier = customIdentifier;
            IsRequired = isRequired;
            // The required-field asterisk shows only while adding a note, longhand or shorthand.
            ShowAsterisk = (isRequired && (mode == FormMode.AddLonghand 
                || mode == FormMode.AddShorthand));
            Parameters = parameters;
            FormMode = mode;
            IsDraft = isDraft;
            // These steps run after Answer, ControlType, Parameters and CustomIdentifier are set
            // because each of them reads those values, and each acts only for the controls it
            // matches.
            ResetValidation();
            UpdateLocationAnswer();
            SetDateTimes();
            UpdateNumericField();
            UpdateTimeFormat();

            checkboxItems = new ObservableCollection<ListItemViewModel>();

            captureCommand = new Command(ShowOverlay);

            dateFocusedCommand = new Command(DateFocused);

            // The date and time commands receive the picker's value as a string and route it into
            // Answer.
            dateSelectedCommand = new Command<string>(s =>
            {
                DateSelectedSetAnswer(s);
            });

            timePickerPropertyChangedCommand = new Command<string>(s =>
            {
                TimePickerSetAnswer(s);
            });
        }

        public LocationMapViewModel LocationMapViewModel { get; set; }
        public ImageSource SignatureSource { get; set; }
        public string CustomIdentifier { get; set; }
        public CreateEditSoapNoteViewModel SaveNoteViewModel { get; set; }
        public IList<FormEntryParameters> Parameters { get; set; }
        public Guid FormEntryId { get; set; }
        public string FormAnswerName { get; set; }
        public string MinLabel { get; set; }
        public string MaxLabel { get; set; }
        public CustomControl ControlType { get; set; }
        public double Longitude { get; private set; }
        public double Latitude { get; private set; }
        public bool IsRequired { get; set; }
        public double? MinNumber { get; set; }
        public double? MaxNumber { get; set; }
        public bool ValidDateTime { get; private set; }

        private double min;
        public double Min
        {
            get { return min; }
            set
            {
                if (min == value)
                    return;

                min = value;
                OnPropertyChanged("Min");
            }
        }


        private double max;
        public double Max
        {
            get { return max; }
            set
            {
                if (max == value)
                    return;

                max = value;
                OnPropertyChanged("Max");
            }
        }

        private Color fieldColor;
        public Color FieldColor
        {
            get { return fieldColor; }
            set
            {
                if (fieldColor == value)
                    return;

                fieldColor = value;
                OnPropertyChanged("FieldColor");
            }
        }

        private bool validationRequired;
        public bool ValidationRequired
        {
            get { return validationRequired; }
            set
            {
                if (validationRequired == value)
                    return;

                validationRequired = value;
                OnPropertyChanged("ValidationRequired");
            }
        }


        private string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                if (errorMessage == value)
                    return;

                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }


        private string label;
        public string Label
        {
            get { return label; }
            set
            {
                if (label == value)
                    return;

                label = value;
                OnPropertyChanged("Label");
            }
        }


        private string disclaimer;
        public string Disclaimer
        {
            get { return disclaimer; }
            set
            {
                if (disclaimer == value)
                    return;

                disclaimer = value;
                OnPropertyChanged("Disclaimer");
            }
        }

        private string locationStatus;
        public string LocationStatus
        {
            get { return locationStatus; }
            set
            {
                if (locationStatus == value)
                    return;

                locationStatus = value;
                // A new location status clears any error styling, as an answer change does.
                ResetValidation();
                OnPropertyChanged("LocationStatus");
            }
        }

        private string answer;
        private bool isKindle;

        public string Answer
        {
            get { return answer; }
            set
            {
                if (answer == value)
                    return;

                answer = value;
                // Styling is reset before ValidateNumericField runs, so an invalid number ends in
                // the red error state rather than the reset one.
                ResetValidation();
                ValidateNumericField();
                OnPropertyChanged("Answer");
            }
        }

        private ListItemViewModel selectedItem;

        public ListItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;

                if (ControlType == CustomControl.Multiselect)
                {
                    ImplementMultiselect(selectedItem);
                    // After toggling, the stored selection is cleared and the notification carries
                    // null, so tapping the same row again counts as a fresh change.
                    selectedItem = null;
                }
                else if (ControlType == CustomControl.SingleSelect)
                {
                    ImplementSingleselect(selectedItem);
                }
                OnPropertyChanged("SelectedItem");
            }
        }

        private ObservableCollection<ListItemViewModel> checkboxItems;

        public ObservableCollection<ListItemViewModel> CheckboxItems
        {
            get { return checkboxItems; }
            set
            {
                checkboxItems = value;

                OnPropertyChanged("CheckboxItems");
            }
        }

        public ICommand SelectedItemCommand
        {
            get
            {
                // A new Command is built on every read; it only routes the tapped row through the
                // SelectedItem setter.
                return new Command<ListItemViewModel>(x =>
                {
                    SelectedItem = x;
                });
            }
        }

        private void ImplementSingleselect(ListItemViewModel selectedItem)
        {
            if (selectedItem == null)
                return;

            // Answer becomes the option's name. Every row then gets the empty circle before the
            // chosen one is checked, so only one row shows as checked.
            Answer = selectedItem.Name;

            foreach (ListItemViewModel d in CheckboxItems)
            {
                d.ImageUrl = "circle.png";
            }

            selectedItem.ImageUrl = "circlechecked.png";
        }

        private void TimePickerSetAnswer(string timeString)
        {
            DateTime dt;
            // Unparseable input falls back to the current time. Either way Answer holds short time
            // text, and SnTime is derived from that text.
            if (DateTime.TryParse(timeString, out dt))
            {
                Answer = dt.ToShortTimeString();
            }
            else
            {
                Answer = DateTime.Now.ToShortTimeString();
            }

            SnTime = Answer.ToTimePickerTime().Value;

        }

        private void DateSelectedSetAnswer(string dateString)
        {
            DateTime dt;
            // Unlike the time picker, a parseable date is stored exactly as given, without
            // reformatting; only unparseable input is replaced by today's short date.
            if (DateTime.TryParse(dateString, out dt))
            {
                Answer = dateString;
            }
            else
            {
                Answer = DateTime.Now.ToShortDateString();
            }
        }

        private void DateFocused()
        {
            // Focusing the date field moves the picker's date to now.
            SnDate = DateTime.Now;
        }

        public void SetDateTimes()
        {
            // Which field is filled depends on the default-time option for this identifier.
            // ValidDateTime reflects the last parse that ran and is left unchanged when none runs.
            TemplateDateTime option = new SoapNoteFormatting().GetDefaultTime(CustomIdentifier);

            if ((option == TemplateDateTime.CurrentTime_StartTime || option == TemplateDateTime.StartTime) && !string.IsNullOrEmpty(Answer))
            {
                ValidDateTime = DateTime.TryParse(Answer, out startTime);
            }

            if ((option == TemplateDateTime.CurrentTime_EndTime || option == TemplateDateTime.EndTime) && !string.IsNullOrEmpty(Answer))
            {
                ValidDateTime = DateTime.TryParse(Answer, out endTime);
            }

            // Date-of-service controls fill date whatever the option is, so one control can fill
            // both a time field and date.
            if ((option == TemplateDateTime.CurrentTime_DateOnly || option == TemplateDateTime.Date) || (ControlType == CustomControl.DateOfService))
            {
                if (!string.IsNullOrEmpty(Answer))
                {
                    ValidDateTime = DateTime.TryParse(Answer, out date);
                }
            }
        }

        private void UpdateNumericField()
        {
            try
            {
                if (ControlType == CustomControl.Numeric)
                {
                    double value;

                    // A parseable answer is rewritten in the default number format, e.g. "007.50"
                    // becomes "7.5", and anything else becomes empty. Each assignment re-enters
                    // the Answer setter and its numeric validation.
                    if (double.TryParse(Answer, out value))
                    {
                        Answer = value.ToString();
                    }
                    else
                    {
                        Answer = "";
                    }


                    // Bounds are kept only when both the Min and Max parameters parse; otherwise
                    // MinNumber and MaxNumber stay null. A duplicate parameter name makes
                    // SingleOrDefault throw, and the catch below logs it.
                    bool isMinValid = double.TryParse(Parameters?.SingleOrDefault(x => x.Name == "Min")?.Value, out double min);

                    bool isMaxValid = double.TryParse(Parameters?.SingleOrDefault(x => x.Name == "Max")?.Value, out double max);

                    if (isMinValid && isMaxValid)
                    {
                        MinNumber = min;
                        MaxNumber = max;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating numeric field");
            }
        }

        private void UpdateTimeFormat()
        {
            try
            {
                if (ControlType == CustomControl.Time)
                {
                    DateTime dt;

                    // A parseable time is rewritten in short form, e.g. "14:05:00" becomes "2:05
                    // PM" under en-US; unparseable answers are left as they are.
                    if (DateTime.TryParse(Answer, out dt))
                    {
                        Answer = dt.ToShortTimeString();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating numeric field");
            }
        }

        /// <summary>
        /// Sets the slider range from the Min and Max parameters and places the thumb from Answer;
        /// a missing parameter counts as "0".
        /// </summary>
        public void UpdateSlider()
        {
            try
            {
                if (ControlType == CustomControl.Slider)
                {
                    string startValue = Parameters?.SingleOrDefault(x => x.Name == "Min")?.Value ?? "0";

                    string endValue = Parameters?.SingleOrDefault(x => x.Name == "Max")?.Value ?? "0";

                    double startDouble = 0;

                    double endDouble = 1;

                    double original;

                    // TryParse overwrites both initial values, so a bound that doesn't parse
                    // becomes 0, not 1.
                    bool isStartValid = double.TryParse(startValue, out startDouble);
                    bool isEndValid = double.TryParse(endValue, out endDouble);
                    bool valid = double.TryParse(Answer, out original);

                    if (isEndValid && isStartValid)
                    {
                        // Bounds given in reverse are swapped, e.g. Min 10 and Max 0 give a range
                        // of 0 to 10. If either fails to parse, Min and Max keep their earlier
                        // values.
                        if (startDouble > endDouble)
                        {
                            Min = endDouble;
                            Max = startDouble;
                        }
                        else
                        {
                            Min = startDouble;
                            Max = endDouble;
                        }

                    }

                    if (valid)
                    {
                        // An answer outside the range, or one that doesn't parse, moves the thumb
                        // to the Min parameter's value rather than the lower bound. With Min 10,
                        // Max 0 and answer 15, SliderValue becomes 10, while an answer of 4.6
                        // stays 4.6 and Answer becomes "5".
                        if (original > Math.Max(startDouble, endDouble) || original < Math.Min(startDouble, endDouble))
                        {
                            SliderValue = startDouble;
                        }
                        else
                        {
                            SliderValue = original;
                        }

                    }
                    else
                    {
                        SliderValue = startDouble;
                    }


                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Update slider control");
            }
        }

        private void ValidateNumericField()
        {
            if (ControlType == CustomControl.Numeric)
            {
                // Clearing Answer re-enters the setter, which resets the styling before control
                // returns here. The message, red border and flag are set after that, so they
                // remain.
                bool isValid = new NumberValidation(Answer).IsValid;
                if (!isValid)
                {
                    Answer = "";
                    ErrorMessage = "Must be a valid number";
                    FieldColor = Color.Red;
                    ValidationRequired = true;
                }
            }
        }

        private void ResetValidation()
        {
            // Restores the neutral grey border, clears the validation flag and sets the signature
            // colour back to white; ErrorMessage is left as it was.
            FieldColor = Color.FromHex("c1c1c5");
            ValidationRequired = false;
            SignatureColor = Color.White;
        }

        private void ImplementMultiselect(ListItemViewModel selectedItem)
        {
            if (selectedItem == null)
                return;

            // A tap toggles: a listed name is removed and its box unchecked, otherwise the name is
            // added and checked. Answer follows checking order, so tapping A, B, A, C yields "B,
            // C".
            if (multiSelectList.Contains(selectedItem.Name))
            {
                multiSelectList.Remove(selectedItem.Name);
                selectedItem.ImageUrl = "checkbox.png";
            }
            else
            {
                multiSelectList.Add(selectedItem.Name);
                selectedItem.ImageUrl = "checkboxchecked.png";
            }

            Answer = string.Join(", ", multiSelectList.Select(item => item));

        }

        public void BuildSelectList(IList<FormEntryParameters> parameters)
        {
            // The first parameter named Source or Choices supplies a comma list. Items are not
            // trimmed, so "a, b" gives "a" and " b", and only exact duplicates are dropped. With
            // no such parameter the list holds one empty item, and because items are appended, a
            // second call adds the options again.
            string options = parameters?.FirstOrDefault(x => x.Name == "Source" || x.Name == "Choices")?.Value;

            if (options == null)
            {
                options = string.Empty;
            }

            string[] optionsList = options.Split(',').Distinct().ToArray();

            foreach (string s in optionsList)
            {
                ListItemViewModel currentOption = new ListItemViewModel()
                {
                    ImageUrl = GetIcon(),
                    Name = s
                };

                CheckboxItems.Add(currentOption);

            }

        }

        private string GetIcon()
        {
            // Every control other than single select gets the checkbox icon.
            if (ControlType == CustomControl.SingleSelect)
            {
                return "circle.png";
            }
            else 
            {
                return "checkbox.png"; 
            }
        }

        public void UpdateLocation(double latitude, double longitude)
        {
            // Coordinates are stored only while the status is exactly "Not Captured". Once it is
            // "Captured", or if the status was never set, the new fix is ignored and only the
            // status check runs.
            if (LocationStatus == "Not Captured")
            {
                Longitude = longitude;
                Latitude = latitude;
            }

            if (CanShowMap())
            {
                LocationStatus = "Captured";
            }
        }

        /// <summary>
        /// True only when both coordinates are nonzero, so a point with latitude or longitude
        /// exactly 0 counts as no location.
        /// </summary>
        public bool CanShowMap()
        {
            return (Latitude != 0) && !(Longitude == 0);
        }

        private void UpdateLocationAnswer()
        {
            try
            {
                if (ControlType == CustomControl.Location)
                {
                    if (string.IsNullOrEmpty(Answer))
                    {
                        LocationStatus = "Not Captured";
                        return;
                    }

                    // An answer with fewer than two distinct comma parts means not captured; "5,5"
                    // collapses to one part after Distinct.
                    string[] options = Answer.Split(',').Distinct().ToArray();
                    if (!options.Any() || options.Count() < 2)
                    {
                        LocationStatus = "Not Captured";
                        return;
                    }

                    // Unparseable parts become 0, which makes CanShowMap false and leaves the
                    // status unchanged; any parts after the second are ignored.
                    double.TryParse(options[0], out double lat);
                    double.TryParse(options[1], out double lon);
                    Latitude = lat;
                    Longitude = lon;

                    if (CanShowMap())
                    {
                        LocationStatus = "Captured";
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Update location answer");
            }

        }

        public void ShowOverlay()
        {
            // Switches the parent view from the form to the signature overlay, records which
            // control is being signed and hands this model to the parent's stroke callback;
            // nothing happens without a parent.
            if (SaveNoteViewModel != null)
            {
                SaveNoteViewModel.ShowOverlay = true;
                SaveNoteViewModel.ShowForm = false;
                SaveNoteViewModel.SignatureControlId = FormEntryId;
                SaveNoteViewModel.setSignatureStroke?.Invoke(this);
            }
        }

    }
}
