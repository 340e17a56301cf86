/*
 * Runs one form for the current student. It restores a saved draft when the view is created, and
 * lets the user save a draft, clear the page, submit, or load a past response from the server.
 * Entry views, their Guids, answers and signatures are shared state that every path reads, pairing
 * formEntryGuids[i] with the view tagged i + 1. Drafts, draft lookups and submissions are recorded
 * as commands through CommandLogService. Button handlers are attached in OnResume and detached in
 * OnPause, and NewInstance must supply the form id that OnViewCreated parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Models.Read;
using Newtonsoft.Json;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Form
{
    public class FormsFragment : BaseFormFragment
    {
        /// <summary>
        /// Kept so the dialog can be dismissed once a response is chosen and when the fragment is
        /// destroyed; it is null until Past Data is first loaded.
        /// </summary>
        private FormBuilderDataDialog pastDataDialog;

        /// <summary>
        /// Android recreates fragments through this public parameterless constructor, so the form
        /// id must travel in Arguments, not in a field.
        /// </summary>
        public FormsFragment()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java fragment instance.
        /// </summary>
        public FormsFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// The id is stored as a string in the Arguments bundle, which Android restores along with
        /// the fragment.
        /// </summary>
        public static FormsFragment NewInstance(string formId)
        {
            var myFragment = new FormsFragment { Arguments = new Bundle() };
            myFragment.Arguments.PutString("formId", formId);
            return myFragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Throws if the argument is missing or is not a Guid, so every instance should come
            // from NewInstance.
            FormId = Guid.Parse(Arguments.GetString("formId"));

            cancelButton.Visibility = ViewStates.Gone;
            // The entries are built blank first; if a draft is found below, SetResponse rebuilds
            // them from the draft.
            LoadFormEntries();

            var repository = AppSingleton.Repository;
            // Draft lookups are keyed by user, form and student case.
            var preDraftForm = repository.GetFormsDraftLookup(user.PortalUserId, FormId, student.StudentCaseId);

            // If a draft has been created, the selected response form changes and populates the view with said draft.
            if (preDraftForm != null)
            {
                var draft = repository.GetDraftForm(preDraftForm.DraftId);
                if (draft != null)
                {
                    // isDraft is true only while SetResponse rebuilds the entries from draft
                    // answers, and is false again afterwards.
                    isDraft = true;
                    var draftAnswers = draft.RetrieveData<List<ResponseAnswersDraft>>();
                    // Each draft answer is copied into a FormResponseAnswers with the same entry
                    // id, answer id and text, so the normal response loading path can show it.
                    selectedResponseAnswers =
                        draftAnswers.Select(x => new FormResponseAnswers
                        {
                            FormEntryId = x.FormEntryId,
                            FormResponseAnswerId = x.FormResponseAnswerId,
                            Answer = x.Answer
                        }).ToList();
                    SetResponse(selectedResponseAnswers);
                    isDraft = false;
                }
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Handlers are removed here and added again in OnResume, so each pause and resume
            // cycle leaves one subscription per button instead of stacking them.
            if (pastDataButton != null)
            {
                pastDataButton.Click -= PastDataButton_Click;
            }

            if (saveDraftButton != null)
            {
                saveDraftButton.Click -= SaveDraft_Click;
            }

            if (clearButton != null)
            {
                clearButton.Click -= Clear_Click;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // There are no null checks here, because the buttons are expected to exist once the
            // view has been created.
            pastDataButton.Click += PastDataButton_Click;
            saveDraftButton.Click += SaveDraft_Click;
            clearButton.Click += Clear_Click;
        }

        /// <summary>
        /// Passing null loads a blank form. The entries are rebuilt from the given answers. The
        /// past data dialog is dismissed only while its Java handle is still live, since Handle is
        /// IntPtr.Zero after disposal.
        /// </summary>
        private void SetResponse(IList<FormResponseAnswers> responseAnswers)
        {
            selectedResponseAnswers = responseAnswers;
            LoadFormEntries();
            if (pastDataDialog != null && pastDataDialog.Handle != IntPtr.Zero)
            {
                pastDataDialog.Dismiss();
            }
        }

        private void SaveDraft_Click(object sender, EventArgs e)
        {
            // A new id is used only when no lookup exists; otherwise the existing draft id is
            // reused, so the new answers go to the same draft.
            var draftId = Guid.NewGuid();

            // Add temporary lookup
            var preDraftForm = AppSingleton.Repository.GetFormsDraftLookup(user.PortalUserId, FormId, student.StudentCaseId);
            if (preDraftForm == null)
            {
                var lookupDraftCommand = new SaveFormDraftLookup(Guid.NewGuid(), user.PortalUserId, FormId, draftId, student.StudentCaseId);
                CommandLogService.Instance.AddToCommandLog(lookupDraftCommand, user.PortalUserId, user.OrganizationId);
            }
            else
            {
                draftId = preDraftForm.DraftId;
            }

            var responseAnswers = new List<ResponseAnswersDraft>();

            for (var i = 0; i < formEntryGuids.Count; i++)
            {
                var id = formEntryGuids[i];
                var responseAnswer = new ResponseAnswersDraft { FormEntryId = id };

                // View tags start at 1: formEntryGuids[0] pairs with the view tagged 1, and
                // formEntryGuids[1] with tag 2. A missing view or a null value gives an empty
                // answer.
                var answer = formEntriesViews.FirstOrDefault(viewItem => (int)viewItem.Tag == i + 1)?
                    .GetValue(requiredFields, draftSignatures);

                responseAnswer.Answer = answer ?? string.Empty;
                responseAnswers.Add(responseAnswer);
            }

            // Add the components for the draft
            var saveDraftCommand = new SaveResponseAnswersDraft(draftId, responseAnswers);
            // The draft command is logged after any lookup command, and then the activity moves
            // away from the form.
            CommandLogService.Instance.AddToCommandLog(saveDraftCommand, user.PortalUserId, user.OrganizationId);

            (Activity as AssessmentsActivity).ChangeFragment();

        }

        private void PastDataButton_Click(object sender, EventArgs e)
        {
            if (AppSingleton.Instance.HasInternetConnection)
            {
                var loading = new ActionLoading(Activity);
                // ActionLoading.Dismiss posts to the UI thread itself, so the worker and the
                // callbacks below can call it from any thread.
                loading.RunActionAndShow("Please wait...", "Form response is loading");

                // Activity is captured before the thread starts because the fragment's Activity
                // can become null once the fragment is detached.
                var activity = Activity;
                new Thread(() =>
                {
                    try
                    {
                        var student = TeachingService.Instance.Student;
                        var caseStudentId = student.StudentCaseId;

                        var container = DependencySingleton.Instance.Container;
                        var formResponseClient = container.Resolve<IFormResponseClient>();

                        // Result blocks this worker thread, not the UI thread, until the server
                        // call completes; a failure comes out as an exception that is caught
                        // below.
                        var responses = formResponseClient.GetFormResponses(FormId, caseStudentId).Result;

                        // The responses are passed to the dialog as a JSON string.
                        var responsesJson = JsonConvert.SerializeObject(responses);

                        activity.RunOnUiThread(() =>
                        {
                            // By the time this runs the fragment may have been detached; in that
                            // case only the loading dialog is closed.
                            if (!IsAdded || Activity == null)
                            {
                                loading.Dismiss();
                                return;
                            }

                            pastDataDialog =
                                FormBuilderDataDialog.NewInstance(responsesJson);
                        
                            // SelectResponse and ClearForm are the callbacks the dialog is given.
                            pastDataDialog.SetCallBack(SelectResponse, ClearForm);
                            ((TeachingActivity)Activity).LoadFragment(pastDataDialog, false, 0, true, "formBuilderData");
                            loading.Dismiss();
                        });
                    }
                    catch (Exception)
                    {
                        // Any failure, including a network error, only closes the loading dialog;
                        // nothing is shown to the user.
                        activity.RunOnUiThread(() => loading.Dismiss());
                    }

                }).Start();
            }
            else
            {
                // Without a connection no request is made, and a one-button alert shows the
                // internet-required label for Past Data.
                var alert = new AlertDialog.Builder(Activity);

                alert.SetMessage(Catalyst.Shared.Labels.INTERNET_CONNECTION_REQUIRED("Past Data"))
                    .SetTitle("No Internet Connection")
                    .SetPositiveButton("Ok", (send, args) => {});
                alert.Create();
                alert.Show();
            }
        }

        /// <summary>
        /// Replaces this fragment with a fresh instance for the same form, discarding every entered
        /// value.
        /// </summary>
        private void ClearForm()
        {
            var formFragment = NewInstance(FormId.ToString());
            ((AssessmentsActivity)Activity).SetVisibleFragment(formFragment);
        }

        /// <summary>
        /// Responses entered on the portal hide Clear and Save Draft; Invisible keeps their layout
        /// space, unlike Gone.
        /// </summary>
        private void AdjustUiToFormEntryLocale(bool wasEnteredOnPortal)
        {
            if (wasEnteredOnPortal)
            {
                clearButton.Visibility = ViewStates.Invisible;
                saveDraftButton.Visibility = ViewStates.Invisible;
            }
            else
            {
                clearButton.Visibility = ViewStates.Visible;
                saveDraftButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Called from the past data dialog. wasAnswerEnteredOnPortal is set before the
        /// confirmation is shown, so it keeps the new value even if the user taps No.
        /// </summary>
        public void SelectResponse(Tuple<IList<FormResponseAnswers>, string> responseAndTimeTuple, bool wasEnteredOnPortal)
        {
            var (responseAnswers, formTime) = responseAndTimeTuple;

            wasAnswerEnteredOnPortal = wasEnteredOnPortal;

            // A response with answers asks before replacing the page and shows its time in the
            // title; an empty one is treated as a request for a new, blank form.
            if (responseAnswers.Count > 0)
            {
                string message = "The Entry has not been saved, are you sure you want to leave this form?";
                string title = "Warning";

                ConfirmAction dialogResponse = () =>
                {
                    ((AssessmentsActivity) Activity).UpdateTitle("", false, formTime);
                    SetResponse(responseAnswers);
                    AdjustUiToFormEntryLocale(wasEnteredOnPortal);
                };
                
                var alert = new AlertDialog.Builder(Activity);

                alert.SetMessage(message)
                .SetTitle(title)
                .SetPositiveButton("Yes", (send, args) =>
                {
                    dialogResponse();
                })
                .SetNegativeButton("No", (send, args) => {});
                alert.Create();
                alert.Show();
                
            }
            else
            {
                string message = "Are you sure you want to create a new form?";
                string title = "New Form";

                ConfirmAction dialogResponse = () =>
                {
                    ((AssessmentsActivity) Activity).UpdateTitle("", true, string.Empty);
                    SetResponse(null);
                    AdjustUiToFormEntryLocale(wasEnteredOnPortal);
                };

                var alert = new AlertDialog.Builder(Activity);

                alert.SetMessage(message)
                .SetTitle(title)
                .SetPositiveButton("Yes", (send, args) =>
                {
                    dialogResponse();
                })
                .SetNegativeButton("No", (send, args) => {});
                alert.Create();
                alert.Show();
                
            }
        }

        /// <summary>
        /// Parameterless delegate for the work a confirmation dialog runs when the user taps Yes.
        /// </summary>
        private delegate void ConfirmAction();
        /// <summary>
        /// The lookup is read before it is deleted because its DraftId is needed for the clear
        /// command; the local lookup is deleted even when none was found.
        /// </summary>
        private void ClearPendingDrafts()
        {
            var draftLookupExists = AppSingleton.Repository.GetFormsDraftLookup(user.PortalUserId, FormId, student.StudentCaseId);
            if (draftLookupExists != null)
            {
                var command = new ClearFormDraft(draftLookupExists.DraftId);
                CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
            }
            AppSingleton.Repository.DeleteDraftLookup(user.PortalUserId, FormId, student.StudentCaseId);
        }

        /// <summary>
        /// On Yes the signatures are reset, the entries are rebuilt blank, and any saved draft for
        /// this form is cleared.
        /// </summary>
        private void Clear_Click(object sender, EventArgs e)
        {
            var alert = new AlertDialog.Builder(Activity);

            alert.SetMessage("Are you sure you want to clear this page?")
            .SetTitle("Clear Page")
            .SetPositiveButton("Yes", (send, args) =>
            {
                draftSignatures = new Dictionary<int, string>();
                SetResponse(null);
                ClearPendingDrafts();
            })
            .SetNegativeButton("No", (send, args) => {});
            alert.Create();
            alert.Show();
        }

        public override void OnDestroy()
        {
            // The dialog is dismissed only if its Java peer still exists, and the reference is
            // then dropped before the fragment disposes itself.
            if (pastDataDialog != null && pastDataDialog.Handle != IntPtr.Zero)
            {
                pastDataDialog.Dismiss();
            }

            pastDataDialog = null;

            base.OnDestroy();
            // Dispose comes after base.OnDestroy so that the base teardown still runs on a live
            // instance.
            Dispose();
        }

        protected override void Save()
        {
            // If validation fails, an alert is shown and the method returns before any token is
            // requested or command logged.
            if (!Validate())
            {
                var validDialog = new AlertDialog.Builder(Activity);
                validDialog.SetTitle("Validation Failed");
                validDialog.SetMessage(
                    "Oops! It looks like you missed a required field. Please see the field(s) highlighted in red.");
                validDialog.SetPositiveButton("Ok", (senderAlert, oargs) => { });
                Activity.RunOnUiThread(() => { validDialog.Show(); });
                return;
            }

            var container = DependencySingleton.Instance.Container;
            var tokenService = container.Resolve<IAuthTokenService>();

            // Both calls block the calling thread; Value throws if the token yields no
            // organization id.
            var result = tokenService.GetToken().Result;

            var organizationId = tokenService.GetOrganizationId(result).Value;


            // The response is stamped with the current UTC time and the student's time zone
            // offset.
            var command = new RecordFormResponse(FormId,
                organizationId,
                student.StudentCaseId,
                user.PortalUserId,
                DateTime.UtcNow,
                student.TimeZoneOffset);

            for (int i = 0; i < formEntryGuids.Count; i++)
            {

                var id = formEntryGuids[i];

                var answer = formEntriesViews.FirstOrDefault(viewItem => (int) viewItem.Tag == i + 1)?
                    .GetValue(requiredFields, draftSignatures);

                // Each answer gets its own new id and points to the command's FormResponseId,
                // using the same tag pairing as SaveDraft_Click.
                var responseAnswer = new AddFormResponseAnswer(Guid.NewGuid(), command.FormResponseId, id, answer ?? string.Empty);
                command.AddResponseAnswer(responseAnswer);
            }

            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);

            AlertDialog("Form Submitted", "Your data has been submitted.");

            // Drafts are cleared only after the response command is logged, so an exception
            // earlier in Save leaves the draft in place.
            ClearPendingDrafts();
            (Activity as AssessmentsActivity).ChangeFragment();
        }

        protected override DateTime LoadTimeDefaults(FormEntries entry)
        {
            // Every time entry gets DateTime.MinValue as its default; the entry is not read.
            return DateTime.MinValue;
        }

        protected override DateTime LoadDateDefaults(FormEntries entry)
        {
            // Likewise, every date entry gets DateTime.MinValue.
            return DateTime.MinValue;
        }

        protected override void CreateSelectDialog(Button selectButton,
            FormEntries entry,
            int tag,
            string defaultText,
            string[] sources,
            bool isMultiSelect)
        {
            // The button text is the only record of the selection. Empty or default text means
            // nothing is selected; otherwise the text is split on commas, so "Red,Blue" becomes
            // two selected values.
            var selectedValues = string.IsNullOrEmpty(selectButton.Text) || selectButton.Text == defaultText
                ? new List<string>()
                : selectButton.Text.Split(',').ToList();

            var singleSelectDialog = SelectListDialog.NewInstance(sources, selectedValues.ToArray(), isMultiSelect);

            singleSelectDialog.Selected += (ms, args) =>
            {
                var count = args.List.Count;
                // A non-empty selection is joined back with commas into the button text; an empty
                // one restores the default text.
                if (count > 0)
                {
                    selectedValues = args.List;
                    var text = String.Join(",", args.List);
                    selectButton.Text = text;
                }
                else
                {
                    selectButton.Text = defaultText;
                }

                singleSelectDialog.Selected -= (a, b) => { };
            };

            ((TeachingActivity)Activity).LoadFragment(singleSelectDialog, false, 0, true, "singleSelect");
        }

        protected override void TimeSelection(Button button,
            FormEntries entry,
            TimeSelectedArgs args,
            TimePickerDialog timeDialog)
        {
            // The button shows the short time string built in TimeSelectedArgs.
            button.Text = args.TimeSelected;
            timeDialog.TimeSelected -= (a, b) => { };
        }

        protected override void DateSelection(Button button,
            FormEntries entry,
            DateSelectedArgs args,
            DatePickerDialog datePickerDialog)
        {
            // The date is formatted here from args.Date with the current culture's short date
            // pattern, not taken from the DateSelected string.
            button.Text = args.Date.ToShortDateString();
            datePickerDialog.DateSelected -= (a, b) => { };
        }

        protected override void CreateMapFrame(int currentTag)
        {
            // Every call throws, so a location entry cannot be rendered on this form.
            throw new InvalidOperationException("Cannot create a location control on form builder");

        }
    }
}
