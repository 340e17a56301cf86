/*
 * Builds a scrollable questionnaire inside formsContent from the repository's form entries. Later
 * calls fill the same views with a past response or a draft, or clear them, and Validate checks
 * the required answers. LoadFormEntries walks the entries in order, numbers each question, adds
 * its label and hands off to one Create...Question method per answer type. Each of those methods
 * creates its control, or, if a view already carries that field number as its tag, sets or clears
 * that view's value. Subclasses supply saving, date and time defaults and selection handling,
 * select dialogs and the map frame. OnCreateView must have found the layout views before
 * LoadFormEntries runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Core.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using Android.Runtime;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.OS;
using Android.App;
using QuadeVio.Catalyst.Mobile.Droid.Views.Utilities;
using QuadeVio.Catalyst.ViewModels;
using Xamarin.Essentials;
using Xamarin.Controls;
using Android.Text;
using Serilog;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Views;
using QuadeVio.Catalyst.Mobile.Droid.Utilities;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Form
{
    /// <summary>
    /// Questions are found again by view tag. A question's label is tagged with the negative field
    /// number and its control with the positive one. A signature also has an image tagged
    /// "signature{n}" and a note tagged "isFromPortal{n}", so a second load can locate each piece
    /// without rebuilding it.
    /// </summary>
    public abstract class BaseFormFragment : ChildComposedFragment
    {
        /// <summary>
        /// Used only to size free-text boxes: a box shows one row for every 70 characters of its
        /// allowed length, rounded up.
        /// </summary>
        private const int CHARACTERS_PER_ROW = 70;
        /// <summary>
        /// Used as density-independent units when sizing text rows, but passed unscaled as raw
        /// pixel margins around signature views.
        /// </summary>
        private const int ROW_HEIGHT = 20;
        private const int FIELD_HEIGHT = 40;

        /// <summary>
        /// When true, loaded answers stay editable, signature answers are remembered in
        /// draftSignatures, and the save button stays visible. When false, a loaded response is
        /// shown read-only.
        /// </summary>
        protected bool isDraft;
        /// <summary>
        /// Together with a non-empty signature answer, decides whether the "*signed via electronic
        /// signature" note is shown under a signature image.
        /// </summary>
        protected bool wasAnswerEnteredOnPortal;
        protected double longitude;
        protected double latitude;
        public List<ServiceSelection> SelectedServiceLocations { get; set; } = new List<ServiceSelection>();
        protected User user;
        protected Guid organizationId;
        protected Domain.Student student;
        protected Button pastDataButton;
        private Button saveButton;
        protected Button saveDraftButton;
        protected Button clearButton;
        protected Button cancelButton;
        protected LinearLayout formsContent;
        private FormsScrollView scrollView;
        /// <summary>
        /// Holds every label, header, disclaimer and answer control in creation order.
        /// ResetValidation and Validate scan it, and OnDestroy disposes each entry.
        /// </summary>
        protected readonly IList<View> formEntriesViews = new List<View>();
        /// <summary>
        /// Receives one id per newly created question label, so its order follows the field
        /// numbering of the first build.
        /// </summary>
        protected readonly IList<Guid> formEntryGuids = new List<Guid>();
        /// <summary>
        /// Holds 1-based field numbers of required questions, filled only while labels are first
        /// created. A rebuild therefore does not add them twice.
        /// </summary>
        protected readonly IList<int> requiredFields = new List<int>();
        /// <summary>
        /// When non-null, LoadFormEntries looks up the answer for each question by FormEntryId on a
        /// rebuild. A non-draft set also hides the save button.
        /// </summary>
        protected IList<FormResponseAnswers> selectedResponseAnswers;
        /// <summary>
        /// Keyed by a signature pad's integer tag. Holds the encoded signature loaded for a draft,
        /// and is passed to GetValue during validation.
        /// </summary>
        protected Dictionary<int, string> draftSignatures = new Dictionary<int, string>();
        protected SoapNoteTemplates soapNoteTemplate;

        /// <summary>
        /// Field numbers of the Likert spinners that have been created, in creation order.
        /// </summary>
        protected List<int> _likert = new List<int>();

        /// <summary>
        /// Upper bound on a free-text answer's length, applied both when MaxLength is absent and
        /// when it is larger.
        /// </summary>
        protected const int NOTE_TEXT_DEFAULT_MAX_LENGTH = 5000;

        public BaseFormFragment() { }

        public BaseFormFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Guid FormId { get; set; }

        /// <summary>
        /// Called from SubmitClick, which OnResume attaches to the save button.
        /// </summary>
        protected abstract void Save();

        protected abstract void TimeSelection(Button button, Domain.FormEntries entry, TimeSelectedArgs args, Dialogs.TimePickerDialog timeDialog);

        protected abstract void DateSelection(Button button, Domain.FormEntries entry, DateSelectedArgs args, Dialogs.DatePickerDialog datePickerDialog);

        protected abstract DateTime LoadTimeDefaults(Domain.FormEntries entry);

        protected abstract DateTime LoadDateDefaults(Domain.FormEntries entry);

        protected abstract void CreateMapFrame(int currentTag);

        /// <summary>
        /// Called when a list button is clicked. isMultiSelect is true only for "MultiSelect"
        /// entries, and sources holds the comma-split, de-duplicated choices.
        /// </summary>
        protected abstract void CreateSelectDialog(Button selectButton, Domain.FormEntries entry, int tag, string defaultText, string[] sources, bool isMultiSelect);

        /// <summary>
        /// Handles Text, Email and Numeric questions. If the control already exists, it is refilled
        /// from a loaded answer and locked unless this is a draft, or emptied and enabled when
        /// there is no answer. Otherwise it inflates a new EditText, sizes it and appends it to the
        /// form.
        /// </summary>
        private void CreateTextEmailNumericQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var questionTextView = formsContent.FindViewWithTag(currentTag);
            if (questionTextView != null && selectedAnswer != null)
            {
                (questionTextView as EditText).Text = selectedAnswer.Answer;
                questionTextView.Enabled = isDraft;
                return;
            }
            else if (questionTextView != null)
            {
                (questionTextView as EditText).Text = string.Empty;
                questionTextView.Enabled = true;
                return;
            }

            // Inflated with no parent. The LayoutParams built below decide its size when it is
            // added to formsContent.
            var answerEditText = (EditText)Activity.LayoutInflater.Inflate(Resource.Layout.view_edittext, null);
            answerEditText.Tag = currentTag;
            var maxLength = 0;
            switch (entry.FormAnswerName)
            {
                case "Numeric":
                    answerEditText.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
                    break;
                default:
                    // A missing parameter list, a missing MaxLength entry or an unparsable value
                    // all leave lengthParsed false.
                    bool lengthParsed = int.TryParse(parameters?.SingleOrDefault(x => x.Name == "MaxLength")?.Value, out maxLength);
                    // For example, MaxLength "140" stays 140, "9000" becomes 5000, and a missing
                    // or non-numeric value becomes 5000. "0" and negative values pass through
                    // unchanged.
                    maxLength = lengthParsed && maxLength < NOTE_TEXT_DEFAULT_MAX_LENGTH ? maxLength : NOTE_TEXT_DEFAULT_MAX_LENGTH;
                    // A zero or negative length adds no length filter.
                    if (maxLength > 0)
                        answerEditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
                    break;
            }

            // Typing turns scrolling back on in case a signature pad had turned it off.
            answerEditText.TextChanged += (s, e) => ResetScroll();

            // Rounds the row count up. With 5000 characters, 5000/70 = 71 rows with 30 left over,
            // so 72 rows. With 140 characters, exactly 2 rows.
            var rows = (maxLength / CHARACTERS_PER_ROW);
            rows += (maxLength % CHARACTERS_PER_ROW) > 0 ? 1 : 0;
            int margins = (int)(10 * DeviceSingleton.Instance.DeviceInfo.Density);
            // At least one row is used, so Numeric fields (maxLength stays 0) and zero or negative
            // lengths get 20 dp. With 140 characters at density 2, the height is 2 × 20 × 2 = 80
            // px.
            int height = (int)(Math.Max(rows, 1) * ROW_HEIGHT * DeviceSingleton.Instance.DeviceInfo.Density);
            var textViewLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);
            textViewLayoutParams.SetMargins(0, margins, 0, 0);
            formsContent.AddView(answerEditText, textViewLayoutParams);
            formEntriesViews.Add(answerEditText);
        }

        /// <summary>
        /// Handles StaticList, DynamicList and MultiSelect questions as a button that opens the
        /// subclass's select dialog. Choices come from the comma-separated "Source" parameter, with
        /// duplicates removed. A missing Source gives one empty choice.
        /// </summary>
        private void CreateListQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var listDropDown = formsContent.FindViewWithTag(currentTag);
            var source = parameters?.FirstOrDefault(x => x.Name == "Source")?.Value ?? string.Empty;
            var sources = source.Split(',').Distinct().ToArray();
            // An existing button gets the loaded answer text as is, so for a multi-select the text
            // holds whatever the stored answer string contains.
            if (listDropDown != null && selectedAnswer != null)
            {
                (listDropDown as Button).Text = selectedAnswer.Answer;
                listDropDown.Enabled = isDraft;
                listDropDown.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }
            else if (listDropDown != null)
            {
                // Cleared: the list's button again, not a second one with its tag.
                (listDropDown as Button).Text = "-- Choose Options --";
                listDropDown.Enabled = true;
                return;
            }
            else if (entry.FormAnswerName == "MultiSelect")
            {
                // The placeholder text is also what Validate treats as "no answer", so the two
                // strings must stay identical.
                var defaultText = "-- Choose Options --";
                var selectButton = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
                selectButton.Text = defaultText;
                selectButton.Tag = currentTag;
                // A null transformation method keeps the button text as written instead of letting
                // the theme change its case.
                selectButton.TransformationMethod = null;
                selectButton.Click += (s, e) =>
                {
                    ResetScroll();
                    CreateSelectDialog(selectButton, entry, currentTag, defaultText, sources, true);
                };
                formsContent.AddView(selectButton, ButtonParams);
                formEntriesViews.Add(selectButton);
                return;
            }
            else
            {
                var defaultText = "-- Choose Options --";
                var selectButton = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
                selectButton.Text = defaultText;
                selectButton.Tag = currentTag;
                selectButton.TransformationMethod = null;
                selectButton.Click += (s, e) =>
                {
                    ResetScroll();
                    CreateSelectDialog(selectButton, entry, currentTag, defaultText, sources, false);
                };
                formsContent.AddView(selectButton, ButtonParams);
                formEntriesViews.Add(selectButton);
            }
        }

        /// <summary>
        /// Handles Date and DateTime questions. An existing button shows the loaded answer, or the
        /// "-- Choose Date --" placeholder when the answer is empty. New buttons start from the
        /// subclass default date.
        /// </summary>
        private void CreateDateQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var dateButton = formsContent.FindViewWithTag(currentTag);
            if (dateButton != null && selectedAnswer != null)
            {
                (dateButton as Button).Text = string.IsNullOrEmpty(selectedAnswer.Answer) ? "-- Choose Date --" : selectedAnswer.Answer;
                dateButton.Enabled = isDraft;
                dateButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }
            else if (dateButton != null)
            {
                (dateButton as Button).Text = "-- Choose Date --";
                dateButton.Enabled = true;
                dateButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }

            var selectDateButton = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
            // If LoadDateDefaults returns DateTime.MinValue, the button shows the placeholder
            // instead of a date.
            selectDateButton.Text = LoadDateDefaultsString(entry);
            selectDateButton.TransformationMethod = null;
            selectDateButton.Tag = currentTag;
            selectDateButton.TransformationMethod = null;
            // Each click builds a fresh picker seeded with the current default. The chosen value
            // reaches the button only through the subclass's DateSelection.
            selectDateButton.Click += (sender, e) =>
            {
                ResetScroll();
                var defaultValue = LoadDateDefaults(entry);
                // The cast below requires the hosting activity to be a TeachingActivity. Any other
                // host throws InvalidCastException when the button is clicked.
                var dateDialog = Dialogs.DatePickerDialog.NewInstance(defaultValue);
                dateDialog.DateSelected += (s, args) => DateSelection(selectDateButton, entry, args, dateDialog);
                ((TeachingActivity)Activity).LoadFragment(dateDialog, false, 0, true, "date");
            };

            formsContent.AddView(selectDateButton, SmallButtonParams);
            formEntriesViews.Add(selectDateButton);
            return;
        }

        /// <summary>
        /// Handles Time questions like dates, through LoadTimeDefaults and TimeSelection. One
        /// difference: clearing an existing button restores the subclass default time rather than
        /// always showing the placeholder.
        /// </summary>
        private void CreateTimeQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var timeButton = formsContent.FindViewWithTag(currentTag);
            if (timeButton != null && selectedAnswer != null)
            {
                (timeButton as Button).Text = string.IsNullOrEmpty(selectedAnswer.Answer) ? "-- Choose Time --" : selectedAnswer.Answer;
                timeButton.Enabled = isDraft;
                timeButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }
            else if (timeButton != null)
            {
                (timeButton as Button).Text = LoadTimeDefaultsString(entry);
                timeButton.Enabled = true;
                timeButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }

            var selectTimeButton = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
            selectTimeButton.Text = LoadTimeDefaultsString(entry);
            selectTimeButton.Tag = currentTag;
            selectTimeButton.TransformationMethod = null;

            selectTimeButton.Click += (sender, e) =>
            {
                ResetScroll();
                var defaultValue = LoadTimeDefaults(entry);
                var timeDialog = Dialogs.TimePickerDialog.NewInstance(defaultValue);
                timeDialog.TimeSelected += (s, args) => TimeSelection(selectTimeButton, entry, args, timeDialog);
                ((TeachingActivity)Activity).LoadFragment(timeDialog, false, 0, true, "time");
            };

            formsContent.AddView(selectTimeButton, SmallButtonParams);
            formEntriesViews.Add(selectTimeButton);
        }

        /// <summary>
        /// Handles Duration questions with an interval picker. The button text is the only place
        /// the chosen interval is kept, and cancelling puts the placeholder back, which Validate
        /// counts as unanswered.
        /// </summary>
        private void CreateDurationQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var durationButton = formsContent.FindViewWithTag(currentTag);

            if (durationButton != null && selectedAnswer != null)
            {
                (durationButton as Button).Text = string.IsNullOrEmpty(selectedAnswer.Answer) ? "-- Choose Duration --" : selectedAnswer.Answer;
                durationButton.Enabled = isDraft;
                durationButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }
            else if (durationButton != null)
            {
                (durationButton as Button).Text = "-- Choose Duration --";
                durationButton.Enabled = true;
                durationButton.SetBackgroundResource(Resource.Drawable.baseline_button);
                return;
            }


            var selectDurationButton = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
            selectDurationButton.Text = "-- Choose Duration --";
            selectDurationButton.Tag = currentTag;
            selectDurationButton.TransformationMethod = null;

            selectDurationButton.Click += (sender, e) =>
            {
                // The picker is always opened at zero, whatever duration the button currently
                // shows.
                var intervalPicker = IntervalPickerDialog.NewInstance(0, 0);
                intervalPicker.IntervalSelected += (s, args) =>
                {
                    ResetScroll();
                    var selectedInterval = args.SelectedInterval;

                    if (args.CancelIntervalSelection)
                        selectDurationButton.Text = "-- Choose Duration --";
                    else
                        selectDurationButton.Text = selectedInterval;

                    if (intervalPicker != null)
                    {
                        intervalPicker.IntervalSelected -= (a, b) => { };
                    }
                };
                ((TeachingActivity)Activity).LoadFragment(intervalPicker, false, 0, true, "interval");
            };

            formsContent.AddView(selectDurationButton, ButtonParams);
            formEntriesViews.Add(selectDurationButton);
        }

        /// <summary>
        /// Shows a stored signature as an image. The signature pad is set to the given visibility,
        /// and the image view is always made visible. If the answer is not valid Base64, or is
        /// null, the exception is swallowed and a fixed built-in encoded image is decoded instead.
        /// </summary>
        private void CreateSignatureImage(View item, View signature, FormResponseAnswers selectedAnswer, ViewStates state)
        {
            (item as FormsSignaturePad).Visibility = state;
            var signatureImage = (signature as ImageView);
            byte[] stringNilBase64 = null;

            try { stringNilBase64 = System.Convert.FromBase64String(selectedAnswer.Answer); }
            catch
            {
                stringNilBase64 = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAA6gAAACnCAYAAAAc/3FgAAAgAElEQVR4nOzdd5hkV3ng/++5oXLqnCbn0YxGSAIsFEGWEEFgwAQDAgwmLcuPNfauvbv2st6HtXcf7PWaYBMtwEbGAoGwRBIgFFEcTU6anDtMx8pVN5zfH1XVVdVd1aNBgRnt+9GjCdW3bt1z+5zpeus95z1Ka60RQgghhBBCCCF+w4zf9AUIIYQQQgghhBAgAaoQQgghhBBCiPOEBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rwgAaoQQgghhBBCiPOCBKhCCCGEEEIIIc4LEqAKIYQQQgghhDgvSIAqhBBCCCGEEOK8IAGqEEIIIYQQQojzggSoQgghhBBCCCHOCxKgCiGEEEIIIYQ4L0iAKoQQQgghhBDivCABqhBCCCGEEEKI84IEqEIIIYQQQgghzgsSoAohhBBCCCGEOC9IgCqEEEIIIYQQ4rzwfwHVJSGh7h+fxAAAAABJRU5ErkJggg==");

            }

            signature.Visibility = ViewStates.Visible;
            var imageWidget = BitmapHelper.GetImageFromBytes(stringNilBase64);
            signatureImage.SetImageBitmap(imageWidget);

            // The ContainsKey check keeps repeated draft loads from throwing on a duplicate key.
            // The first answer recorded for a pad stays.
            if (isDraft && !draftSignatures.ContainsKey(((int)item.Tag)))
            {
                draftSignatures.Add(((int)item.Tag), selectedAnswer.Answer);
            }
        }

        /// <summary>
        /// Handles Signature questions in four cases: read-only answer, draft answer, existing
        /// controls with no answer, and first creation. The first three need both the pad (integer
        /// tag) and the image (string tag) to exist already.
        /// </summary>
        private void CreateSignatureQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var signatureControl = formsContent.FindViewWithTag(currentTag);
            var signatureLabel = formsContent.FindViewWithTag($"isFromPortal{currentTag}");
            var signature = formsContent.FindViewWithTag($"signature{currentTag}");
            //This is a signature that was draw from a signaturePad which doesn't allow us to add data, we have to show the signature image
            if (signatureControl != null && selectedAnswer != null && signature != null && !isDraft)
            {
                // A read-only response hides the pad and shows only the image.
                CreateSignatureImage(signatureControl, signature, selectedAnswer, ViewStates.Gone);

                if (signatureLabel != null)
                {
                    signatureLabel.Visibility = wasAnswerEnteredOnPortal && !string.IsNullOrEmpty(selectedAnswer.Answer) ?
                        ViewStates.Visible : ViewStates.Gone;
                    (signatureLabel as TextView).Text = "*signed via electronic signature";
                }
            }
            else if (signatureControl != null && selectedAnswer != null && signature != null && isDraft)
            {
                // A draft keeps the pad visible alongside the loaded image.
                CreateSignatureImage(signatureControl, signature, selectedAnswer, ViewStates.Visible);
            }
            //This is a signature that doesn't have any data which requires us to setup a signature pad for the users to sign
            else if (signatureControl != null && signature != null)
            {
                // No answer to show: hide the image and the note, and bring the pad back so the
                // user can sign again.
                var signatureImage = (signature as ImageView);
                signatureImage.Visibility = ViewStates.Gone;
                if (signatureLabel != null)
                    signatureLabel.Visibility = ViewStates.Gone;
                (signatureControl as FormsSignaturePad).Visibility = ViewStates.Visible;
                // Recycling frees the previous signature bitmap's memory. The image view must not
                // draw it afterwards.
                if (signatureImage.Drawable != null)
                    (signatureImage.Drawable as BitmapDrawable).Bitmap.Recycle();
            }
            //This is a signature control that doesn't exist we need to create an actual signature control for the user to sign
            else
            {

                //Setup the image view and add it to our form content
                var signatureImage = (ImageView)Activity.LayoutInflater.Inflate(Resource.Layout.view_image, null);
                // The string tag keeps the image apart from the pad, which carries the integer
                // field number that Validate and the rebuild look up.
                signatureImage.Tag = $"signature{currentTag}";
                signatureImage.Visibility = ViewStates.Gone;
                signatureImage.SetBackgroundColor(Color.White);
                var signatureImageParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                signatureImageParams.SetMargins(0, 0, 0, ROW_HEIGHT);
                formsContent.AddView(signatureImage, signatureImageParams);

                //Setup the label which indicates that signature is from the portal
                signatureLabel = (TextView)Activity.LayoutInflater.Inflate(Resource.Layout.view_textview, null);
                signatureLabel.Tag = $"isFromPortal{currentTag}";

                // selectedAnswer is read only when wasAnswerEnteredOnPortal is true, because &&
                // stops evaluation early.
                if (wasAnswerEnteredOnPortal && !string.IsNullOrEmpty(selectedAnswer.Answer))
                {
                    (signatureLabel as TextView).Text = "*signed via electronic signature";
                }

                // The note is shown only for required entries answered on the portal outside draft
                // mode, even though its text may have been set above.
                signatureLabel.Visibility = entry.IsRequired && wasAnswerEnteredOnPortal && !isDraft ? ViewStates.Visible : ViewStates.Gone;
                var signatureTextParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                // The negative top margin pulls the note up toward the image above it.
                signatureTextParams.SetMargins(0, -10, 0, ROW_HEIGHT);
                formsContent.AddView(signatureLabel, signatureTextParams);

                //Set up our forms signature pad with a currentTag (so we can search for it later)
                var signaturePad = (FormsSignaturePad)Activity.LayoutInflater.Inflate(Resource.Layout.view_signature, null);
                signaturePad.SetBackgroundColor(Color.White);
                signaturePad.StrokeColor = Color.Black;
                signaturePad.StrokeWidth = 3f;
                signaturePad.Tag = currentTag;
                // Signing turns off form scrolling so finger strokes draw instead of scrolling.
                // ResetScroll turns it back on after other touches, edits or clicks. The handle
                // check skips a scroll view whose native peer is already gone.
                signaturePad.SetCallBack(() =>
                {
                    if (scrollView != null && scrollView.Handle != IntPtr.Zero)
                    {
                        scrollView.SetScrollingEnabled(false, true);
                    }
                });

                // The pad is 170 dp tall, for example 340 px at density 2.
                int height = (int)(170 * DeviceSingleton.Instance.DeviceInfo.Density);
                var signaturePadLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);
                signaturePadLayoutParams.SetMargins(0, ROW_HEIGHT, 0, 0);
                formsContent.AddView(signaturePad, signaturePadLayoutParams);
                formEntriesViews.Add(signaturePad);
            }
        }

        /// <summary>
        /// Handles Slider questions as a SeekBar with a "Value:" label above it. Min and Max come
        /// from parameters, and a missing or empty value counts as "0".
        /// </summary>
        private void CreateSliderQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var slider = formsContent.FindViewWithTag(currentTag);
            var minString = parameters?.SingleOrDefault(x => x.Name == "Min")?.Value ?? "0";
            var maxString = parameters?.SingleOrDefault(x => x.Name == "Max")?.Value ?? "0";
            if (minString == string.Empty)
                minString = "0";
            if (maxString == string.Empty)
                maxString = "0";

            // Convert.ToInt32 throws FormatException when a stored answer or a Min/Max value is
            // not numeric, and a null answer becomes 0.
            if (slider != null && selectedAnswer != null)
            {
                (slider as SeekBar).Progress = Convert.ToInt32(selectedAnswer.Answer);
                slider.Enabled = isDraft;
                return;
            }
            else if (slider != null)
            {
                (slider as SeekBar).Progress = Convert.ToInt32(minString);
                slider.Enabled = true;
                return;
            }

            // With Max also defaulting to 0, a slider without parameters has a range of zero.
            var min = Convert.ToInt32(minString);
            var max = Convert.ToInt32(maxString);
            var sliderLabel = (TextView)Activity.LayoutInflater.Inflate(Resource.Layout.view_textview, null);
            formsContent.AddView(sliderLabel, Params);
            var sliderView = (SeekBar)Activity.LayoutInflater.Inflate(Resource.Layout.view_slider, null);
            sliderView.Max = max;
            // SeekBar.Min exists only from API 26 (Android O). On older devices the bar starts at
            // 0 whatever Min says.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                sliderView.Min = min;
            sliderView.Tag = currentTag;
            // The label updates only on user drags, so values set in code, such as a loaded
            // answer, leave the label unchanged.
            sliderView.ProgressChanged += (sender, e) =>
            {
                if (e.FromUser)
                    sliderLabel.Text = "Value: " + e.Progress;
            };
            formsContent.AddView(sliderView, Params);
            formEntriesViews.Add(sliderView);
        }

        /// <summary>
        /// Builds the dialog on the calling thread and shows it on the UI thread. The optional
        /// action runs only when "Ok" is pressed.
        /// </summary>
        protected void AlertDialog(string title, string message, Action action = null)
        {
            //Display the user a warning
            var validDialog = new Android.App.AlertDialog.Builder(Activity);
            validDialog.SetTitle(title);
            validDialog.SetMessage(message);
            validDialog.SetPositiveButton("Ok", (senderAlert, oargs) =>
            {
                if (action != null)
                    action();

            });

            Activity.RunOnUiThread(() =>
            {
                validDialog.Show();
            });
        }

        /// <summary>
        /// Handles Likert questions as a spinner over the comma-separated "Choices" parameter, with
        /// duplicates removed. A stored answer can be either the choice text or its zero-based
        /// index.
        /// </summary>
        private void CreateLikertQuestion(int currentTag, Domain.FormEntries entry, IList<FormEntryParameters> parameters, FormResponseAnswers selectedAnswer)
        {
            var choices = parameters?.SingleOrDefault(x => x.Name == "Choices")?.Value ?? string.Empty;
            var choicesList = choices.Split(',').Distinct().ToList();
            var spinner = formsContent.FindViewWithTag(currentTag);
            if (spinner != null && selectedAnswer != null)
            {
                spinner.Enabled = isDraft;
                // For choices "Low,Mid,High", the answer "Mid" selects index 1. "2" is not a
                // choice text, so it is parsed and selects index 2, while "5" parses but is out of
                // range and changes nothing.
                if (choicesList.Contains(selectedAnswer.Answer))
                {
                    (spinner as Spinner).SetSelection(choicesList.ToList().IndexOf(selectedAnswer.Answer));
                    return;
                }

                var answerAsInt = 0;
                if (Int32.TryParse(selectedAnswer.Answer, out answerAsInt) && answerAsInt < choicesList.Count)
                    (spinner as Spinner).SetSelection(answerAsInt);
                return;
            }
            else if (spinner != null)
            {
                (spinner as Spinner).SetSelection(0);
                spinner.Enabled = true;
                return;
            }

            // The spinner lives inside an inflated wrapper layout. The wrapper is what gets added
            // to the form, but the spinner itself is what gets tracked and tagged.
            var selectLayout = Activity.LayoutInflater.Inflate(Resource.Layout.view_spinner, null);
            var sp_likertQuestion = (Spinner)selectLayout.FindViewById(Resource.Id.sp_likertQuestion);
            sp_likertQuestion.Tag = currentTag;
            sp_likertQuestion.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.simple_spinner_item, choicesList);

            (sp_likertQuestion.Adapter as ArrayAdapter).SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            formsContent.AddView(selectLayout, Params);
            formEntriesViews.Add(sp_likertQuestion);
            // Recorded only when the spinner is created, so each Likert question appears once.
            _likert.Add(currentTag);
        }

        /// <summary>
        /// Builds the form on the first call and refills it on later calls, numbering questions 1,
        /// 2, 3... in entry order. Headers (Type 1) and disclaimers (Type 2) are added only on the
        /// first build and take no number. The answer-type name picks the Create method, and
        /// unknown names get only a label.
        /// </summary>
        protected void LoadFormEntries()
        {
            var form = AppSingleton.Repository.Get<QuadeVio.Catalyst.Domain.FormBuilder.Forms>(FormId);
            var entries = AppSingleton.Repository.GetFormEntries(FormId);
            // fieldId counts only Type 0 entries. It is both the number shown in a label and the
            // tag that ties the label (negated) and the control together.
            int fieldId = 0;
            FormResponseAnswers selectedAnswer = null;
            // Loaded again (a past response, a draft): headers and disclaimers stand already.
            var formBuilt = formEntriesViews.Count > 0;

            // Clears the red highlighting from a previous Validate before the controls are
            // refilled.
            ResetValidation();
            foreach (var entry in entries)
            {
                if (entry.Type == 0)
                {
                    fieldId++;
                    var parameters = AppSingleton.Repository.GetFormEntryParameters(entry.FormEntryId, FormId, entry.FormAnswerTypeId);
                    // An existing label means this question was built before, so only its control
                    // needs refilling.
                    var label = formsContent.FindViewWithTag(-fieldId);
                    if (label != null && selectedResponseAnswers != null)
                    {
                        // The answer is looked up only in this branch. When answers are present,
                        // the match is the first one whose FormEntryId equals the entry's.
                        selectedAnswer = (from x in selectedResponseAnswers where x.FormEntryId == entry.FormEntryId select x).FirstOrDefault();
                    }
                    else if (label == null)
                    {
                        // Required numbers are recorded only while the label is first created,
                        // which keeps requiredFields free of duplicates on later loads.
                        if (entry.IsRequired)
                            requiredFields.Add(fieldId);
                        var labelText = (TextView)Activity.LayoutInflater.Inflate(Resource.Layout.view_textview, null);
                        labelText.Tag = -fieldId;
                        labelText.Text = $"{fieldId}. {entry.Text}";
                        formsContent.AddView(labelText, Params);
                        formEntriesViews.Add(labelText);
                        formEntryGuids.Add(entry.FormEntryId);
                    }

                    if (entry.FormAnswerName == "Text" || entry.FormAnswerName == "Email" || entry.FormAnswerName == "Numeric")
                        CreateTextEmailNumericQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "StaticList" || entry.FormAnswerName == "DynamicList" || entry.FormAnswerName == "MultiSelect")
                        CreateListQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "DateTime" || entry.FormAnswerName == "Date")
                        CreateDateQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Time")
                        CreateTimeQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Duration")
                        CreateDurationQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Signature")
                        CreateSignatureQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Slider")
                        CreateSliderQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Likert")
                        CreateLikertQuestion(fieldId, entry, parameters, selectedAnswer);
                    else if (entry.FormAnswerName == "Location")
                        CreateMapFrame(fieldId);
                }
                else if (entry.Type == 1 && !formBuilt)
                {
                    var header = (TextView)Activity.LayoutInflater.Inflate(Resource.Layout.view_textview, null);
                    header.Text = entry.Text;
                    formsContent.AddView(header, Params);
                    formEntriesViews.Add(header);
                }
                else if (entry.Type == 2 && !formBuilt)
                {
                    // Params returns a new object on each read, so setting the gravity here
                    // affects only this disclaimer.
                    var disclaimerParams = Params;
                    disclaimerParams.Gravity = GravityFlags.Center;
                    var disclaimer = (TextView)Activity.LayoutInflater.Inflate(Resource.Layout.view_disclaimer, null);
                    disclaimer.Text = entry.Text;
                    formsContent.AddView(disclaimer, disclaimerParams);
                    formEntriesViews.Add(disclaimer);
                }
            }

            // A past, non-draft response is read-only, so the save button is hidden. A new form or
            // a draft keeps it visible.
            if (selectedResponseAnswers != null && !isDraft)
                saveButton.Visibility = ViewStates.Gone;
            else
                saveButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Each read builds new full-width, wrap-content params with a 20 dp top margin, for
        /// example 40 px at density 2.
        /// </summary>
        public Android.Widget.LinearLayout.LayoutParams Params
        {
            get
            {
                int margins = (int)(20 * DeviceSingleton.Instance.DeviceInfo.Density);
                var layoutparams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                layoutparams.SetMargins(0, margins, 0, 0);
                return layoutparams;
            }
        }

        /// <summary>
        /// Full-width, 50 dp tall buttons with a 20 dp top margin. Each read builds a new object.
        /// </summary>
        public Android.Widget.LinearLayout.LayoutParams ButtonParams
        {
            get
            {
                int margins = (int)(20 * DeviceSingleton.Instance.DeviceInfo.Density);
                int height = (int)(50 * DeviceSingleton.Instance.DeviceInfo.Density);
                var layoutparams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);
                layoutparams.SetMargins(0, margins, 0, 0);
                return layoutparams;
            }
        }

        /// <summary>
        /// Fixed-size 200 × 50 dp buttons with a 20 dp top margin, used for date and time pickers.
        /// </summary>
        public Android.Widget.LinearLayout.LayoutParams SmallButtonParams
        {
            get
            {
                int margins = (int)(20 * DeviceSingleton.Instance.DeviceInfo.Density);
                int width = (int)(200 * DeviceSingleton.Instance.DeviceInfo.Density);
                int height = (int)(50 * DeviceSingleton.Instance.DeviceInfo.Density);
                var layoutparams = new LinearLayout.LayoutParams(width, height);
                layoutparams.SetMargins(0, margins, 0, 0);
                return layoutparams;
            }
        }

        /// <summary>
        /// DateTime.MinValue from the subclass means "no default", which shows the placeholder
        /// instead of a time.
        /// </summary>
        protected string LoadTimeDefaultsString(Domain.FormEntries entry)
        {
            var dateTime = LoadTimeDefaults(entry);
            return dateTime == DateTime.MinValue ? "-- Choose Time --" : dateTime.ToShortTimeString();
        }

        protected string LoadDateDefaultsString(Domain.FormEntries entry)
        {
            var dateTime = LoadDateDefaults(entry);
            return dateTime == DateTime.MinValue ? "-- Choose Date --" : dateTime.ToShortDateString();
        }

        /// <summary>
        /// Posts one UI-thread action per tracked view to restore a white background. Text fields
        /// also get black text and signature pads black strokes. Labels and headers are TextViews
        /// but not EditTexts, so no branch matches them.
        /// </summary>
        public void ResetValidation()
        {
            foreach (var control in formEntriesViews)
            {
                Activity.RunOnUiThread(() =>
                {
                    if (control is EditText)
                    {
                        (control as EditText).SetBackgroundColor(Color.White);
                        (control as EditText).SetTextColor(Color.Black);
                        return;
                    }
                    else if (control is Button)
                    {
                        (control as Button).SetBackgroundColor(Color.White);
                        return;
                    }
                    else if (control is SignaturePadView)
                    {
                        (control as SignaturePadView).SetBackgroundColor(Color.White);
                        (control as SignaturePadView).StrokeColor = Color.Black;
                        return;
                    }
                    else if (control is Spinner)
                    {
                        (control as Spinner).SetBackgroundColor(Color.White);
                        return;
                    }
                });

            }
        }

        /// <summary>
        /// Returns false if any required question is unanswered, and marks each such control red on
        /// the UI thread. A value counts as unanswered when it is empty or equals one of the picker
        /// placeholders. FrameLayout controls always pass.
        /// </summary>
        public bool Validate()
        {
            bool isValid = true;
            foreach (var required in requiredFields)
            {
                // Finds the control whose tag equals the required field number. SingleOrDefault
                // throws if more than one tracked view carries that tag.
                var control = formEntriesViews.SingleOrDefault(x => ((int)x.Tag) == required);
                var value = control?.GetValue(requiredFields, draftSignatures) ?? string.Empty;
                if (!(control is FrameLayout) &&
                        (value == string.Empty
                            || value == "-- Choose Options --"
                            || value == "-- Choose Date --"
                            || value == "-- Choose Duration --"
                            || value == "-- Choose Time --"))
                {
                    isValid = false;
                    Activity.RunOnUiThread(() =>
                    {
                        if (control is EditText)
                        {
                            (control as EditText).SetBackgroundColor(Color.Red);
                            (control as EditText).SetTextColor(Color.Black);
                            return;
                        }
                        else if (control is Button)
                        {
                            (control as Button).SetBackgroundColor(Color.Red);
                            return;
                        }
                        else if (control is SignaturePadView)
                        {
                            (control as SignaturePadView).SetBackgroundColor(Color.Red);
                            (control as SignaturePadView).StrokeColor = Color.Black;
                            return;
                        }
                        else if (control is Spinner)
                        {
                            (control as Spinner).SetBackgroundColor(Color.Red);
                            return;
                        }
                    });
                }
            }
            return isValid;
        }

        /// <summary>
        /// Loads the signed-in user, their organization's template and the current student once the
        /// view exists. A null user would throw when reading OrganizationId.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            user = TeachingService.Instance.User;
            organizationId = user.OrganizationId;
            student = TeachingService.Instance.Student;
            soapNoteTemplate = AppSingleton.Repository.GetSoapNoteTemplate(organizationId);
        }

        /// <summary>
        /// Matches the Click event signature so it can be attached to and detached from the save
        /// button.
        /// </summary>
        public void SubmitClick(object sender, EventArgs args)
        {
            Save();
        }

        /// <summary>
        /// Turns scrolling back on after a signature pad turned it off. The handle check skips a
        /// disposed native view.
        /// </summary>
        private void ResetScroll()
        {
            if (scrollView != null && scrollView.Handle != IntPtr.Zero)
            {
                scrollView.SetScrollingEnabled(true, false);
            }
        }

        /// <summary>
        /// Finds the layout's buttons and containers. The Create methods and lifecycle handlers
        /// assume all of these were found.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_form, container, false);
            pastDataButton = view.FindViewById<Button>(Resource.Id.btn_past_data);
            formsContent = view.FindViewById<LinearLayout>(Resource.Id.ll_forms_content);
            scrollView = view.FindViewById<FormsScrollView>(Resource.Id.sv_form_scroll_view);
            saveButton = view.FindViewById<Button>(Resource.Id.btn_save);
            saveDraftButton = view.FindViewById<Button>(Resource.Id.btn_save_draft);
            clearButton = view.FindViewById<Button>(Resource.Id.btn_clear);
            cancelButton = view.FindViewById<Button>(Resource.Id.btn_cancel);

            saveButton.TransformationMethod = null;
            pastDataButton.TransformationMethod = null;
            saveDraftButton.TransformationMethod = null;
            clearButton.TransformationMethod = null;
            cancelButton.TransformationMethod = null;

            // The fragment itself must implement View.IOnTouchListener for this registration.
            view.SetOnTouchListener(this);
            return view;
        }

        /// <summary>
        /// Detaches the handlers added in OnResume, so each resume adds exactly one of each and
        /// clicks do not fire Save twice.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (saveButton != null)
                saveButton.Click -= SubmitClick;

            if (formsContent != null)
                formsContent.Touch -= ScrollTouchReset;
        }

        /// <summary>
        /// Attaches the save and touch handlers on every resume. OnCreateView must have set
        /// saveButton and formsContent before this runs.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            saveButton.Click += SubmitClick;
            formsContent.Touch += ScrollTouchReset;
        }

        public void ScrollTouchReset(object s, View.TouchEventArgs e)
        {
            ResetScroll();
        }

        /// <summary>
        /// Disposes each tracked view, then the container, scroll view and buttons, and clears
        /// those fields before the base fragment is destroyed and disposed.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (var view in formEntriesViews)
            {
                var seekbar = view as SeekBar;
                if (seekbar != null)
                    seekbar.ProgressChanged -= (a, b) => { };

                var button = view as Button;
                if (button != null)
                    button.Click -= (a, b) => { };

                // Disposing releases each view's managed peer. The views must not be touched after
                // destruction.
                view.Dispose();
            }

            formsContent.NullSafeDispose();
            saveButton.NullSafeDispose();
            scrollView.NullSafeDispose();
            saveButton.NullSafeDispose();
            cancelButton.NullSafeDispose();

            formsContent = null;
            cancelButton = null;
            saveButton = null;
            scrollView = null;

            // The base teardown runs only after the views have been released.
            base.OnDestroy();
            base.Dispose();
        }
    }
}
