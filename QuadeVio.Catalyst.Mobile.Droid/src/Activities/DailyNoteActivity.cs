/*
 * Hosts the daily notes screens as Xamarin.Forms pages shown as support fragments inside one modal
 * layout. OnCreate resolves analytics from the container and initializes Forms. It then builds a
 * Navigation object whose delegates point back at this activity's methods, and creates a single
 * DailyNotesListViewModel that every page shares. The view model navigates by invoking those
 * delegates. Each delegate swaps the shown fragment through LoadPage, picking tablet or phone
 * pages from the device flag read in OnCreate.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Activities;

using System;
using Android.Content;
using Android.OS;
using Autofac;
using Bootstrap;
using Xamarin.Forms;
using Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Catalyst.IoC;
using Catalyst.DailyNotes.Phone;
using Catalyst.DailyNotes.Tablet;
using Catalyst.ViewModels.DailyNotes;
using Infrastructure.Services.Interfaces;
using Catalyst.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;
using Intent = Android.Content.Intent;
using Activity = Android.App.Activity;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using Serilog;
using Xamarin.Essentials;
using Infrastructure.Services;
using Domain;

/// <summary>
/// Daily Note
/// </summary>
[Android.App.Activity(Label = "Daily Notes", Theme = "@style/MyTheme",
    WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
public class DailyNoteActivity : AppCompatActivity
{
    /// <summary>
    /// Resolved at the start of OnCreate. ToEdit, ToDetail and Exit use it to record actions under
    /// PageNameAnalytics.
    /// </summary>
    public IAnalyticsService analyticsService;

    private const string PageNameAnalytics = "DailyNoteActivity";

    private Navigation _navActions;
    private UserData _userData;
    private DailyNotesListViewModel viewModel;

    /// <summary>
    /// The fragment currently attached to the modal container. LoadPage removes it before adding
    /// the next one, so only one page is shown at a time.
    /// </summary>
    private Fragment _activeFragment;

    /// <summary>
    /// Set once in OnCreate from the device info. It decides the display mode and which page
    /// variants ToList and ToEdit load.
    /// </summary>
    private bool IsTablet;

    public DailyNoteActivity()
    {
    }

    public DailyNoteActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var container = DependencySingleton.Instance.Container;
        this.analyticsService = container.Resolve<IAnalyticsService>();

        this.RequestedOrientation = MainApplication.Instance.SetScreenOrientation();

        // Any exception during setup is logged and swallowed rather than propagated. If it happens
        // before ToList runs, no page is loaded.
        try
        {
            // Forms must be initialized before any ContentPage is created or turned into a
            // fragment in LoadPage.
            Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.LayoutForModalPages);

            IsTablet = DeviceSingleton.Instance.DeviceInfo.IsTablet;
            // These delegates let the view model drive navigation without knowing Android types.
            // Tablets get ListAndDetail and phones get List.
            _navActions = new Navigation()
            {
                DisplayMode = IsTablet ? DisplayModeEnum.ListAndDetail : DisplayModeEnum.List,
                Exit = this.Exit,
                ToList = this.ToList,
                ToEdit = this.ToEdit,
                ToDetail = this.ToDetail,
                ResetTimeout = ResetTimeout,
                ShowAlert = ShowAlert
            };

            // Both objects are dereferenced below, so a null user or student throws and ends up in
            // the catch block.
            User user = TeachingService.Instance.User;
            Student student = TeachingService.Instance.Student;

            _userData = new UserData
            {
                StudentCaseId = student.StudentCaseId,
                TherapistId = user.PortalUserId,
                TherapistName = user.FullName
            };

            // This one instance is passed to every page, so selection and edits carry across page
            // changes.
            viewModel = new DailyNotesListViewModel(_navActions, _userData);

            ToList();
        }
        catch (Exception e)
        {
            Log.Error(e, "Error loading daily note page");
        }
    }

    private void ToList()
    {
        if (IsTablet)
        {
            this.LoadPage(new ListWithDetailPage(viewModel));
        }
        else
        {
            // On phones the list is its own page, so the selection is cleared before showing it.
            // The tablet list-and-detail page keeps the selection.
            viewModel.SelectedNote = null;
            this.LoadPage(new ListPage(viewModel));
        }
    }

    private  void ToEdit()
    {
        this.analyticsService.TrackAction(PageNameAnalytics, "Edit");

        if (IsTablet)
        {
            this.LoadPage(new EditTabletPage(viewModel));
        }
        else
        {
            this.LoadPage(new EditPhonePage(viewModel));
        }
    }

    private void ToDetail()
    {
        this.analyticsService.TrackAction(PageNameAnalytics, "Detail");
        this.LoadPage(new DetailPage(viewModel));
    }

    /// <summary>
    /// The right-hand text becomes the positive button and the left-hand text the negative one.
    /// Each button runs the matching action from the properties.
    /// </summary>
    private void ShowAlert(AlertProperties alertProperties)
    {
        var builder = new AlertDialog.Builder(this);

        builder.SetMessage(alertProperties.Message);
        builder.SetTitle(alertProperties.Title);
        builder.SetPositiveButton(alertProperties.RightButtonText,
            (sender, args) =>
            {
                alertProperties.RightButtonAction();
            });
        builder.SetNegativeButton(alertProperties.LeftButtonText,
            (sender, args) =>
            {
                alertProperties.LeftButtonAction();
            });
        builder.Create();
        builder.Show();
    }

    /// <summary>
    /// Removes the active fragment and adds the new page in one transaction, after converting the
    /// Forms page with CreateSupportFragment. When replaceContent is true it uses Replace instead
    /// of Add. A null page leaves the current one shown. Callers here all use the default false.
    /// </summary>
    private void LoadPage(ContentPage page, bool replaceContent = false)
    {
        if (page == null)
        {
            return;
        }

        var transaction = SupportFragmentManager.BeginTransaction();

        if (this._activeFragment != null)
        {
            if (transaction != null)
            {
                transaction.Remove(this._activeFragment);
            }
            else
            {
                Log.Error("Transaction is null??!?");
                throw new InvalidOperationException("Transaction is null");
            }
        }

        // Stored before the commit so that the next LoadPage call can remove it.
        this._activeFragment = page.CreateSupportFragment(this);

        if (replaceContent)
        {
            transaction.Replace(Resource.Id.LayoutForModalPage, this._activeFragment);
        }
        else
        {
            transaction.Add(Resource.Id.LayoutForModalPage, this._activeFragment);
        }

        transaction.Commit();
    }

    private void ResetTimeout()
    {
        MainApplication.Instance.ResetTimeout();
    }

    /// <summary>
    /// ReorderToFront brings an existing instance of the target activity forward instead of
    /// stacking a new one. Finish then closes this activity.
    /// </summary>
    private void Exit()
    {
        analyticsService.TrackAction(PageNameAnalytics, "Exit");
        var intent = new Intent();

        intent.SetFlags(ActivityFlags.ReorderToFront);
        intent.SetClass(this, TargetActivityFactory.Create());
        this.StartActivity(intent);
        this.Finish();
    }

    protected override void OnResume()
    {
        base.OnResume();
    }

    protected override void OnPause()
    {
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Dispose();
    }
}
