/*
 * Runs the session-note flow for the current client inside one activity, swapping Xamarin.Forms
 * pages in and out as support fragments in a single content area. OnCreate resolves services,
 * preselects the organization's saved template, builds the template list and then calls LoadPages,
 * which chooses the list, empty, template-chooser or create page, or leaves at once. The pages
 * receive this activity's methods as callbacks, so saving, cancelling or exiting comes back here.
 * Navigation rests on shared singleton state (the origin of the page, whether a draft was
 * accepted, and whether to jump to create), which decides whether leaving needs a confirmation and
 * where the user lands.
 */
using System;
using Autofac;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using QuadeVio.Catalyst.RealmDomain;
using User = QuadeVio.Catalyst.Domain.User;
using SoapNoteTemplates = QuadeVio.Catalyst.RealmDomain.SoapNoteTemplates;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.SoapNotes;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using ImageButton = Android.Widget.ImageButton;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    /// <summary>
    /// AdjustResize shrinks the window when the soft keyboard opens, so the note form's fields stay
    /// reachable above it.
    /// </summary>
    [Activity(Label = "Soap Notes", Theme = "@style/MyTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class SoapNoteActivity : AppCompatActivity
    {
        #region Private Properties

        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;
        private Toolbar toolbar;
        /// <summary>
        /// Only one fragment is shown at a time; each navigation method removes this one before
        /// creating and showing the next.
        /// </summary>
        private Fragment activeFragment;
        private TextView title;
        private User user;
        private Guid studentCaseId;
        private ImageButton closeButton;
        /// <summary>
        /// The locale's display name, captured in OnCreate and handed to every create or edit page.
        /// </summary>
        private string lang = "";
        /// <summary>
        /// True when the device manufacturer string matches a single fixed value; passed to the
        /// list and create/edit pages.
        /// </summary>
        private bool isKindle;
        /// <summary>
        /// Built once in OnCreate and never rebuilt, so LoadPages and DisplaySoapNoteTemplates must
        /// run after it is set; a count of exactly 1 skips the template chooser.
        /// </summary>
        private List<SoapNoteTemplates> templates;
        #endregion

        #region Public Methods

        public SoapNoteActivity()
        {
        }

        /// <summary>
        /// The Xamarin runtime calls this constructor when it wraps an existing Java-side instance
        /// of the activity.
        /// </summary>
        public SoapNoteActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            //Set current language
            lang = Resources.Configuration.Locale.DisplayName;
            // Orientation is set before any layout is inflated, so the first layout pass already
            // uses it.
            RequestedOrientation = MainApplication.Instance.SetScreenOrientation();
            try
            {
                DeviceInformation deviceInformation =  MainApplication.Instance.GetDeviceInformation();
                isKindle = deviceInformation.Manufacturer == "Amazon";

                // Forms must be initialized before any page calls CreateSupportFragment, which
                // LoadPages does at the end of this block.
                Forms.Init(this, savedInstanceState);
                Xamarin.FormsMaps.Init(this, savedInstanceState);
                CrossCurrentActivity.Current.Init(this, savedInstanceState);
                
                // The layout has to be in place before LoadFragment can put fragments into its
                // fragment_content container.
                SetContentView(Resource.Layout.activity_soap_note);
                var container = DependencySingleton.Instance.Container;
                unitOfWork = container.Resolve<IUnitOfWork>();
                analyticsService = container.Resolve<IAnalyticsService>();
                user = TeachingService.Instance.User;
                var student = TeachingService.Instance.Student;
                studentCaseId = student.StudentCaseId;

                // When the organization has a saved template, its form and template ids become the
                // static selection that CreateSoapNote reads. Guid.Parse throws on a malformed id;
                // the catch below logs it and closes the activity.
                var template =
                    unitOfWork.SoapNoteTemplateRepository.GetRealmOrganizationTemplate(TeachingService.Instance
                        .OrganizationId);

                if (template != null)
                {
                    SoapNoteTemplateViewModel.SelectedFormId = Guid.Parse(template.FormId);
                    SoapNoteTemplateViewModel.SelectedTemplateId = Guid.Parse(template.SoapNoteTemplateId);
                }
                
                templates = SoapNoteDataViewModel.BuildSoapNoteTemplates(unitOfWork, analyticsService, TeachingService.Instance.OrganizationId);
                
                
                LoadPages();
            }
            catch (Exception ex)
            {
                // Any failure above ends here; it is logged and the activity is closed.
                Log.Error(ex, "Error loading SOAP note page");
                Finish();
            }
        }

       
        /// <summary>
        /// Called from OnCreate and again as the save and cancel callbacks, so it rereads the
        /// singleton flags every time. For example, with notes required, origin ViaStudents and no
        /// accepted draft, the first block is skipped and the origin test below opens the template
        /// chooser; once a draft has been accepted, the next call clears the flag and returns to
        /// the student list.
        /// </summary>
        private void LoadPages()
        {
            var student = TeachingService.Instance.Student;
            var soapNoteListViewModel = GetAllSoapNoteResponses();

            // Leaving is allowed when notes are optional or a draft was accepted, but only when
            // the page was opened from somewhere that expects a return.
            if ( !student.RequireSoapNotes ||  AppSingleton.Instance.SoapDraftAccepted)
            {
                if (AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.None)
                {
                    // The accepted flag is cleared before navigating, so it cannot satisfy a later
                    // visit to this screen.
                    AppSingleton.Instance.SoapDraftAccepted = false;
                    switch (AppSingleton.Instance.OriginOfSoapNotePage)
                    {
                        case SoapNoteOrigin.ViaStudents:
                            ReturnToStudentActivity();
                            break;
                        case SoapNoteOrigin.ViaLogout:
                            Logout();
                            break;
                    }

                    return;
                }
            }

            
                // && binds tighter than ||, so this reads (required and asked to create) or
                // (opened from the student list or from logout); either case goes straight to
                // templates.
                if (student.RequireSoapNotes && TeachingService.Instance.NavigateToCreate || (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaStudents || AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaLogout))
                {
                    DisplaySoapNoteTemplates();
                    // The create request is used up here, so a later LoadPages call shows the list
                    // instead of reopening create.
                    TeachingService.Instance.NavigateToCreate = false;
                    return;
                }

                if (TeachingService.Instance.NavigateToCreate)
                {
                    //if template count == one automatically go to create
                    if (templates.Count == 1)
                    {
                        CreateSoapNote();
                    }
                    else
                    {
                        DisplaySoapNoteTemplates();
                    }

                    TeachingService.Instance.NavigateToCreate = false;
                }
                else
                {
                    // With existing notes the list page gets edit, create, exit and timeout
                    // callbacks; with none the empty page offers only create and exit.
                    if (soapNoteListViewModel.Count > 0)
                    {
                        //load soap notes
                        activeFragment = new SoapNotePage(soapNoteListViewModel, TeachingService.Instance.OrganizationId,
                            user.PortalUserId, EditSoapNote, CreateSoapNote, ExitClick, studentCaseId, ResetTimeout, null,
                            templates, isKindle).CreateSupportFragment(this);
                    }
                    else
                    {
                        activeFragment = new EmptySoapNotePage(CreateSoapNote, studentCaseId, ExitClick, templates)
                            .CreateSupportFragment(this);
                    }

                    LoadFragment(activeFragment);
                }
            
        }

        /// <summary>
        /// Builds the view models for this client's case and copies them into a new list, which
        /// LoadPages passes to the list page and checks for emptiness.
        /// </summary>
        List<SoapNoteListViewModel> GetAllSoapNoteResponses()
        {
            List<SoapNoteListViewModel> items = new List<SoapNoteListViewModel>();
            var soapNoteListViewModel = SoapNoteDataViewModel.BuildNotes(user, studentCaseId, unitOfWork,
                analyticsService,
                TeachingService.Instance.OrganizationId, true);
            items.AddRange(soapNoteListViewModel);
            return items;
        }

        /// <summary>
        /// Returns without doing anything when there is no fragment or no transaction.
        /// </summary>
        protected void DestroyFragment(Fragment fragment)
        {
            if (fragment == null)
            {
                return;
            }

            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

            if (transaction == null)
            {
                return;
            }

            transaction.Remove(fragment);
            transaction.Commit();
        }

        /// <summary>
        /// Replace swaps out whatever is in the container; add stacks the fragment on top. Every
        /// call in this activity uses the defaults, so it always replaces fragment_content.
        /// </summary>
        private void LoadFragment(Fragment fragment, bool replaceContent = true, int contentId = Resource.Id.fragment_content, bool dialog = false, string tag = "")
        {
            if (fragment == null)
            {
                return;
            }
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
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

        
        /// <summary>
        /// Opens an existing note using the form and template ids stored on the chosen item, not
        /// the current static selection; LoadPages is the callback that rebuilds the screen
        /// afterwards.
        /// </summary>
        private void EditSoapNote(SoapNoteListViewModel soapNote, SoapNoteItemViewModel soapNoteItemViewModel)
        {
            DestroyFragment(activeFragment);
            activeFragment = new CreateEditSoapNotePage(soapNoteItemViewModel.FormId, soapNote, soapNoteItemViewModel,
                LoadPages, studentCaseId, TeachingService.Instance.OrganizationId,
                soapNoteItemViewModel.SoapNoteTemplateId, user.PortalUserId, CancelDialog, ResetTimeout, lang, ErrorDialog, isKindle).CreateSupportFragment(this);
            LoadFragment(activeFragment);
        }

        /// <summary>
        /// With exactly one template the chooser is skipped and creation starts at once; otherwise
        /// the chooser page hands the pick to CreateSoapNote.
        /// </summary>
        private void DisplaySoapNoteTemplates()
        {
            DestroyFragment(activeFragment);
            if (templates.Count == 1)
            {
                CreateSoapNote();
                
            }
            else
            {
                activeFragment = new IntermediateSoapNotePage(templates, CreateSoapNote, ExitClick).CreateSupportFragment(this);
                LoadFragment(activeFragment);
            }
        }

        /// <summary>
        /// Opens an error dialog.
        /// </summary>
        /// <param name="title">The title of the error dialog</param>
        /// <param name="message">The message of the error dialog</param>
        private void ErrorDialog(string title, string message)
        {
            var builder = new AlertDialog.Builder(this).
                SetMessage(message).SetTitle(title).SetPositiveButton
                    ("Ok", (send, args) => { });
            builder.Create();
            builder.Show();
        }

        /// <summary>
        /// The callback given to the list, empty and chooser pages. When notes are required it
        /// always asks for confirmation, whatever the origin, and Yes goes to logout, the student
        /// list or the notebook depending on the origin; when notes are optional it goes straight
        /// to the notebook.
        /// </summary>
        private void ExitClick()
        {
            var student = TeachingService.Instance.Student;

            if (student.RequireSoapNotes)
            {
                var builder = new AlertDialog.Builder(this).SetMessage("SOAP Notes are required for this client")
                    .SetTitle("Are you sure you want to exit?")
                    .SetPositiveButton("Yes", (send, args) =>
                    {
                        if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaLogout)
                        {
                            Logout();
                        }
                        else if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaStudents)
                        {
                            ReturnToStudentActivity();
                        }
                        else
                        {
                            ReturnToNoteBook();
                        }
                    })
                    .SetNegativeButton("No", (send, args) => { });
                builder.Create();
                builder.Show();
            }
            else
            {
                ReturnToNoteBook();
            }
        }

        /// <summary>
        /// Uses the static SelectedFormId and SelectedTemplateId, which OnCreate sets from the
        /// organization template and the chooser may change, so a selection must exist before this
        /// runs.
        /// </summary>
        private void CreateSoapNote()
        {
            DestroyFragment(activeFragment);
            activeFragment = new CreateEditSoapNotePage(TeachingService.Instance.OrganizationId,
                studentCaseId, user.PortalUserId, SoapNoteTemplateViewModel.SelectedFormId, LoadPages, user.FullName,
                SoapNoteTemplateViewModel.SelectedTemplateId, CancelDialog, ResetTimeout, lang, ErrorDialog, isKindle).CreateSupportFragment(this);
            LoadFragment(activeFragment);
        }

        /// <summary>
        /// Passed to the pages so that activity in them pushes back the application's inactivity
        /// timeout.
        /// </summary>
        private void ResetTimeout()
        {
            MainApplication.Instance.ResetTimeout();
        }

        /// <summary>
        /// The cancel callback for the create/edit pages. When notes are required and the page has
        /// an origin, the caller's wording is replaced by the required-notes warning. Yes leaves
        /// for logout or the student list, or with no origin calls LoadPages to return to the list;
        /// No only closes the dialog.
        /// </summary>
        private void CancelDialog(string title, string message)
        {
            var student = TeachingService.Instance.Student;
            if (student.RequireSoapNotes && AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.None)
            {
                title = "Are you sure you want to exit?";
                message = "SOAP Notes are required for this client";
            }

            var builder = new AlertDialog.Builder(this).SetMessage(message).SetTitle(
                    title)
                .SetPositiveButton("Yes", (send, args) =>
                {
                    if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaLogout)
                    {
                        Logout();
                    }
                    else if (AppSingleton.Instance.OriginOfSoapNotePage == SoapNoteOrigin.ViaStudents)
                    {
                        ReturnToStudentActivity();
                    }
                    else
                    {
                        LoadPages();
                    }
                })
                .SetNegativeButton("No", (send, args) => { });
            builder.Create();
            builder.Show();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and detached on pause, so the handler is subscribed at most once
            // however often the activity cycles.
            if (null != closeButton)
            {
                closeButton.Click += ExitClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (null != closeButton)
            {
                closeButton.Click -= ExitClick;
            }
        }

        /// <summary>
        /// ClearTop brings the existing MainActivity forward instead of stacking a new one, and the
        /// extra asks it to open the student list; Finish removes this activity from the back
        /// stack.
        /// </summary>
        private void ReturnToStudentActivity()
        {
            var studentActivityIntent = new Intent();
            studentActivityIntent.SetClass(this, typeof(MainActivity));
            studentActivityIntent.PutExtra("SkipToStudentList", true);
            studentActivityIntent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(studentActivityIntent);
            Finish();
        }
        
        private void ReturnToNoteBook()
        {
            var notebookActivityIntent = new Intent();
            notebookActivityIntent.SetFlags(ActivityFlags.ClearTop);
            // The destination is whatever activity type the factory returns.
            notebookActivityIntent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(notebookActivityIntent);
            Finish();
        }

        /// <summary>
        /// Same as ReturnToStudentActivity but without the student-list extra.
        /// </summary>
        private void Logout()
        {
            var logoutIntent = new Intent();
            logoutIntent.SetClass(this, typeof(MainActivity));
            logoutIntent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(logoutIntent);
            Finish();
        }
        /// <summary>
        /// The close-button handler. It prompts only when notes are required and the page has an
        /// origin, going through CancelDialog, whose fallback is LoadPages; otherwise it goes
        /// straight to the notebook.
        /// </summary>
        private void ExitClick(object sender, EventArgs e)
        {
            var student = TeachingService.Instance.Student;
            if (student.RequireSoapNotes && AppSingleton.Instance.OriginOfSoapNotePage != SoapNoteOrigin.None)
            {
                CancelDialog("Are you sure you want to exit?", "SOAP Notes are required for this client");
                return;
            }

            ReturnToNoteBook();
        }


        /// <summary>
        /// Views are disposed and references cleared before the base teardown, so nothing here
        /// keeps the Java-side objects alive.
        /// </summary>
        protected override void OnDestroy()
        {
            toolbar.NullSafeDispose();
            closeButton.NullSafeDispose();
            toolbar = null;
            closeButton = null;
            activeFragment = null;
            base.OnDestroy();
            base.Dispose();
        }
        
        //For some reason the onrequestpermission is not being passed on to the view model.

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result lets Xamarin.Essentials complete permission requests it
            // started; the base call keeps the usual activity and fragment handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        #endregion
    }
}
