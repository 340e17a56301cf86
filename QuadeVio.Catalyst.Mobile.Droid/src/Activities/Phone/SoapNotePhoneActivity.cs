/*
 * Hosts the session-note screens for the current client in one frame layout, swapping in
 * Xamarin.Forms pages turned into support fragments: a note list, an empty-state page, a template
 * chooser, a summary, and a create/edit form. Control moves through callbacks handed to each
 * page's constructor, which call back into this activity to create, edit, reload or leave. Shared
 * state lives partly here (activeFragment, user, student, the resolved services) and partly in
 * singletons: AppSingleton's OriginOfSoapNotePage and SoapDraftAccepted choose where navigation
 * goes, and SoapNoteTemplateViewModel's static selected ids decide which form a new note uses.
 * OnCreate must resolve services and capture user and student before LoadPages runs, because every
 * later method reads them.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Runtime;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using System;
using QuadeVio.Catalyst.Domain;
using System.Collections.Generic; 
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using Autofac;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Essentials;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Student = QuadeVio.Catalyst.Domain.Student;
using User = QuadeVio.Catalyst.Domain.User;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.SoapNotes;
using Xamarin.Forms.Platform.Android;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using AndroidX.CardView.Widget;
using Android.Views;
using Color = Android.Graphics.Color;
using QuadeVio.Catalyst.ViewModels;
using Serilog;
using static Android.Views.ViewGroup;
using LinearLayout = Android.Widget.LinearLayout;
using AndroidX.Fragment.App;
using Plugin.CurrentActivity;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities.Phone
{
    /// <summary>
    /// AdjustResize shrinks the window when the soft keyboard opens, so note form fields are not
    /// hidden behind it.
    /// </summary>
    [Activity(
        Label = "Soap Notes",
        Theme = "@style/MyTheme",
        WindowSoftInputMode = SoftInput.AdjustResize
    )]
    public class SoapNotePhoneActivity : AppCompatActivity
    {
        /// <summary>
        /// Set from the locale's display name in OnCreate and passed unchanged to every create or
        /// edit page.
        /// </summary>
        private string lang = "";
        /// <summary>
        /// Both services stay null until OnCreate resolves them from the Autofac container, and
        /// every page builder and analytics call depends on them.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;

        private TextView title;
        private View soapNoteView;
        private FrameLayout soapFrame;

        /// <summary>
        /// Captured once from TeachingService in OnCreate. Later changes to TeachingService are not
        /// seen here.
        /// </summary>
        private User user;
        private Student student;

        /// <summary>
        /// Screen name sent as the first argument of every analytics call from this activity.
        /// </summary>
        private const string PageNameAnalytics = "SoapNotePhoneActivity";

        public SoapNotePhoneActivity()
        {
        }
        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java instance of this
        /// activity.
        /// </summary>
        public SoapNotePhoneActivity(IntPtr handle, JniHandleOwnership transfer)
           : base(handle, transfer)
        {
        }

        /// <summary>
        /// The page now in the frame, kept so DestroyFragment can remove it before the next page is
        /// shown. The summary page is not stored here; later loads use Replace to swap it out.
        /// </summary>
        Fragment activeFragment;
        private bool isKindle;
        private int sidePadding;
        private int bottomPadding;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            lang = Resources.Configuration.Locale.DisplayName;

            // The application decides the orientation, so phone screens follow one app-wide rule.
            this.RequestedOrientation = MainApplication.Instance.SetScreenOrientation();

            // Any setup failure is logged and not rethrown, and the activity is closed.
            try
            {
                var deviceInfo = MainApplication.Instance.GetDeviceInformation();

                // Forms must be initialized before any Forms page is turned into a support
                // fragment. CrossCurrentActivity is told about this activity so plugins that need
                // the current activity can find it.
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
                Xamarin.FormsMaps.Init(this, savedInstanceState);
                CrossCurrentActivity.Current.Init(this, savedInstanceState);

                // Inflated without a parent, then set as the content view. soapNoteView is kept so
                // its background can be recolored later.
                soapNoteView = (LayoutInflater.Inflate(
                              Resource.Layout.SoapNoteLayout, null));
                SetContentView(soapNoteView);
                soapFrame = FindViewById<FrameLayout>(Resource.Id.FRAME_SOAP_CONTAINER);
                // Converts the padding values to pixels by multiplying by screen density, then
                // truncates to int.
                sidePadding = (int)(sidePadding * deviceInfo.Density);
                bottomPadding = (int)(bottomPadding * deviceInfo.Density);
                soapFrame.SetPadding(sidePadding, bottomPadding, sidePadding, bottomPadding);
                var container = DependencySingleton.Instance.Container;
                unitOfWork = container.Resolve<IUnitOfWork>();
                analyticsService = container.Resolve<IAnalyticsService>();

                user = TeachingService.Instance.User;
                student = TeachingService.Instance.Student;

                // When the organization has a template record, its string ids are parsed into the
                // static selected ids that CreateSoapNote reads. A malformed id makes Guid.Parse
                // throw, the catch below logs it and closes the activity.
                var orgTemplates = unitOfWork.SoapNoteTemplateRepository.GetRealmOrganizationTemplate(TeachingService.Instance.OrganizationId);
                if (orgTemplates != null) {
                    SoapNoteTemplateViewModel.SelectedFormId = Guid.Parse(orgTemplates.FormId);
                    SoapNoteTemplateViewModel.SelectedTemplateId = Guid.Parse(orgTemplates.SoapNoteTemplateId);
                }

                // Picks the first page, or leaves the activity at once when notes are not needed.
                LoadPages();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading SOAP note page");
                Finish();
            }

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwards results to Xamarin.Essentials so its pending permission requests finish,
            // then lets the base class handle them too.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// A null fragment is ignored. Otherwise the fragment is removed in its own transaction,
        /// committed asynchronously.
        /// </summary>
        protected void DestroyFragment(Fragment fragment)
        {
            if (fragment == null)
                return;
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            if (transaction != null)
            {
                transaction.Remove(fragment);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Non-dialog fragments go into contentId by Replace or Add. With dialog set, the fragment
        /// is cast to DialogFragment, so any other type throws InvalidCastException; it is shown
        /// non-cancelable and contentId is ignored. Every caller here passes dialog false with
        /// Replace.
        /// </summary>
        private void LoadFragment(AndroidX.Fragment.App.Fragment fragment, bool replaceContent, int contentId, bool dialog, string tag)
        {
            if (fragment == null)
                return;
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            if (!dialog)
            {
                if (replaceContent)
                {
                    transaction.Replace(contentId, fragment);
                }
                else
                {
                    transaction.Add(contentId, fragment);
                }

                transaction.Commit();
            }
            else
            {
                var dialogFragment = (AndroidX.Fragment.App.DialogFragment)fragment;
                dialogFragment.Cancelable = false;
                dialogFragment.Show(transaction, tag);
            }
        }

        /// <summary>
        /// Passed into each page as a callback so those pages can reset the application's timeout.
        /// </summary>
        private void ResetTimeout()
        {
            MainApplication.Instance.ResetTimeout();
        }

        /// <summary>
        /// Called by the save page with its own title and message. When the client requires notes
        /// and the user did not arrive from Summary, both are replaced with the required-notes
        /// warning. Yes leaves by origin: Logout logs out, StudentInfo runs ExitClick, anything
        /// else reloads through LoadPages. No only closes the dialog.
        /// </summary>
        private void CancelDialog(string title, string message)
        {
            var requireNotes = student.RequireSoapNotes;

            if (requireNotes && AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.Summary)
            {
                title = "Are you sure you want to exit?";
                message = "SOAP Notes are required for this client";
            }

            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage(message).SetTitle(title);

            alert.SetPositiveButton("Yes", (send, args) =>
            {
                if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.Logout)
                {
                    Logout();
                }
                else if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.StudentInfo)
                {
                    ExitClick();
                }
                else
                {
                    LoadPages();
                }
            });

            alert.SetNegativeButton("No", (send, args) =>
            {

            });

            alert.Create();

            alert.Show();
        }

        /// <summary>
        /// Decides what to show from the note requirement, the accepted-draft flag and the origin.
        /// Example: notes not required and origin StudentInfo clears the flag and returns to the
        /// student list. Notes required, no accepted draft, origin Logout shows the template
        /// chooser. Origin Summary always falls through to the list or empty page.
        /// </summary>
        private void LoadPages()
        {
            // The notes are loaded before any branching, even on paths that then leave the
            // activity.
            var allSoapNotes = GetAllSoapNoteResponses();

            var templates = SoapNoteDataViewModel.BuildSoapNoteTemplates(unitOfWork, analyticsService, TeachingService.Instance.OrganizationId);

            if (!student.RequireSoapNotes || AppSingleton.Instance.SoapDraftAccepted)
            {
                // Opened from the session menu (None) shows the notes like Summary does.
                if (AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.Summary && AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.None)
                {
                    // The accepted draft is used up here, so the next visit checks the requirement
                    // again.
                    AppSingleton.Instance.SoapDraftAccepted = false;
                    switch (AppSingleton.Instance.OriginOfSoapNotePage)
                    {
                        case SoapNoteOrigin.StudentInfo:
                            ReturnToStudentActivity();
                            return;
                        case SoapNoteOrigin.Logout:
                            Logout();
                            return;
                        default:
                            break;
                    }
                    // Origins other than StudentInfo, Logout, Summary and None end here without loading
                    // a page.
                    return;
                }
            }

            // A required client coming from Logout or StudentInfo must write a note first, so the
            // template chooser comes before any list.
            if (student.RequireSoapNotes && (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.Logout ||
             AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.StudentInfo))
            {
                DisplaySoapNoteTemplates();
                return;
            }

            // Any existing note shows the list on a grey background. Otherwise the empty page
            // offers create and exit.
            if (allSoapNotes.Count > 0)
            {
                if (soapNoteView != null)
                    soapNoteView.SetBackgroundColor(Color.ParseColor("#f5f5f6"));

                activeFragment = new SoapNoteListPage(unitOfWork, analyticsService, allSoapNotes, user, student, TeachingService.Instance.OrganizationId, () => CreateSoapNote(), () => ResetTimeout(), () => LoadSummaryPage(),
                                                         () => ExitClick(), templates).CreateSupportFragment(this);
            }
            else
            {
                activeFragment = new EmptySoapNotePage(() => CreateSoapNote(), student.StudentCaseId, () => ExitClick(), templates).CreateSupportFragment(this);
            }
            LoadFragment(activeFragment, true, Resource.Id.FRAME_SOAP_CONTAINER, false, "");
        }

        /// <summary>
        /// Copies the built notes into a new list, so each page gets its own list instance.
        /// </summary>
        private List<SoapNoteListViewModel> GetAllSoapNoteResponses()
        {
            List<SoapNoteListViewModel> allSoapNotes = new List<SoapNoteListViewModel>();
            var soapNotes = SoapNoteDataViewModel.BuildNotes(user, student.StudentCaseId, unitOfWork,
                analyticsService, TeachingService.Instance.OrganizationId, true);
            allSoapNotes.AddRange(soapNotes);

            return allSoapNotes;
        }

        /// <summary>
        /// Restores the white background used by every page except the note list.
        /// </summary>
        private void ResetBackground()
        {
            if (soapNoteView != null)
                soapNoteView.SetBackgroundColor(Color.ParseColor("#ffffff"));
        }

        /// <summary>
        /// The summary page gets EditSoapNote for opening a note, CreateSoapNote for new ones and
        /// LoadPages as its way back.
        /// </summary>
        private void LoadSummaryPage()
        {
            DestroyFragment(activeFragment);
            ResetBackground();

            var allSoapNotes = GetAllSoapNoteResponses();

            var summaryFragment = new SoapNoteSummaryPage(unitOfWork, analyticsService, allSoapNotes, TeachingService.Instance.OrganizationId, user.PortalUserId, (soapNote, soapNoteItemViewModel) => EditSoapNote(soapNote, soapNoteItemViewModel),
                () => CreateSoapNote(), student.StudentCaseId, () => ResetTimeout(), () => LoadPages(), false).CreateSupportFragment(this);
            LoadFragment(summaryFragment, true, Resource.Id.FRAME_SOAP_CONTAINER, false, "");
        }

        /// <summary>
        /// Title and message are sent to analytics before the dialog shows. The only button is Ok,
        /// which just closes it.
        /// </summary>
        private void ErrorDialog(string title, string message)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "Title", title },
                { "Message", message }
            };

            analyticsService.TrackMethod(PageNameAnalytics, "ErrorDialog", data);

            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage(message).SetTitle(title);

            alert.SetPositiveButton("Ok", (send, args) =>
            {

            });

            alert.Create();

            alert.Show();
        }

        #region Events

        /// <summary>
        /// Uses whatever form and template ids SoapNoteTemplateViewModel holds at call time. The
        /// save page returns through LoadPages and raises dialogs through CancelDialog and
        /// ErrorDialog.
        /// </summary>
        private void CreateSoapNote()
        {
            analyticsService.TrackAction(PageNameAnalytics, "CreateSoapNote");

            DestroyFragment(activeFragment);
            ResetBackground();

            activeFragment = new SaveSoapNotePhonePage(TeachingService.Instance.OrganizationId, student.StudentCaseId, user.PortalUserId, SoapNoteTemplateViewModel.SelectedFormId, () => LoadPages(), user.FullName, SoapNoteTemplateViewModel.SelectedTemplateId,
                (title, message) => CancelDialog(title, message), () => ResetTimeout(), lang, (title, message) => ErrorDialog(title, message), false).CreateSupportFragment(this);
            LoadFragment(activeFragment, true, Resource.Id.FRAME_SOAP_CONTAINER, false, "");
        }

        /// <summary>
        /// With exactly one template the chooser is skipped and the new-note form opens. With zero
        /// or several, the chooser page is shown.
        /// </summary>
        private void DisplaySoapNoteTemplates()
        {
            DestroyFragment(activeFragment);
            ResetBackground();

            var templates = SoapNoteDataViewModel.BuildSoapNoteTemplates(unitOfWork, analyticsService, TeachingService.Instance.OrganizationId);

            if (templates.Count == 1)
            {
                CreateSoapNote();
                return;
            }

            activeFragment = new IntermediateSoapNotePage(templates, () => CreateSoapNote(), () => ExitClickTemplates()).CreateSupportFragment(this);
            LoadFragment(activeFragment, true, Resource.Id.FRAME_SOAP_CONTAINER, false, "");
        }

        /// <summary>
        /// Unlike CreateSoapNote, the form and template ids come from the chosen note's item, not
        /// from the static selection.
        /// </summary>
        private void EditSoapNote(SoapNoteListViewModel soapNote, SoapNoteItemViewModel soapNoteItemViewModel)
        {
            analyticsService.TrackAction(PageNameAnalytics, "EditSoapNote");

            DestroyFragment(activeFragment);
            ResetBackground();

            activeFragment = new SaveSoapNotePhonePage(soapNoteItemViewModel.FormId, soapNote, soapNoteItemViewModel, () => LoadPages(),
                                                          student.StudentCaseId, TeachingService.Instance.OrganizationId, soapNoteItemViewModel.SoapNoteTemplateId,
                                                          user.PortalUserId, (title, message) => CancelDialog(title, message), () => ResetTimeout(), lang,
                                                          (title, message) => ErrorDialog(title, message), false)
                                                              .CreateSupportFragment(this);
            LoadFragment(activeFragment, true, Resource.Id.FRAME_SOAP_CONTAINER, false, "");
        }

        #endregion

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// ClearTop brings back the existing MainActivity and closes the activities above it, and
        /// Finish closes this one.
        /// </summary>
        private void Logout()
        {
            analyticsService.TrackAction(PageNameAnalytics, "Logout");
            var mainActivity = new Intent();
            mainActivity.SetClass(this, typeof(MainActivity));
            mainActivity.SetFlags(ActivityFlags.ClearTop);
            StartActivity(mainActivity);
            Finish();
        }

        /// <summary>
        /// Same navigation as Logout, plus the SkipToStudentList extra for MainActivity to read.
        /// </summary>
        public void ReturnToStudentActivity()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ReturnToStudentActivity");
            var intent = new Intent();
            intent.SetClass(this, typeof(MainActivity));
            intent.PutExtra("SkipToStudentList", true);
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Always shows the required-notes warning. Yes logs out for origin Logout and goes to the
        /// student list for StudentInfo or Summary. For any other origin, Yes only closes the
        /// dialog.
        /// </summary>
        private void ExitClickTemplates()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ExitClickTemplates");

            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage("SOAP Notes are required for this client")
                .SetTitle("Are you sure you want to exit?");

            alert.SetPositiveButton("Yes", (send, args) =>
            {
                if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.Logout)
                {
                    Logout();
                }
                else if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.StudentInfo || AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.Summary)
                {
                    ReturnToStudentActivity();
                }
            });

            alert.SetNegativeButton("No", (send, args) =>
            {

            });

            alert.Create();

            alert.Show();
        }

        /// <summary>
        /// A required client from StudentInfo goes back to the student list. Every other case
        /// starts the activity chosen by TargetActivityFactory with ClearTop, then finishes.
        /// </summary>
        private void ExitClick()
        {
            if (student != null && student.RequireSoapNotes)
            {
                if(AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.StudentInfo)
                {
                    ReturnToStudentActivity();
                    return;
                }
            }

            var intent = new Intent();
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(this, TargetActivityFactory.Create());
            this.StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// The base teardown runs before this wrapper is disposed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.Dispose();
        }
    }
}
