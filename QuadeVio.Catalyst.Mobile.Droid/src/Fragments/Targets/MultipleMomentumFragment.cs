/*
 * Shows several learning targets from the shared TeachingService in one list and lets a prompt
 * code be chosen for each, then logs one RecordAccuracy command for each target that has a choice
 * and asks the service to skip on. OnCreateView inflates the layout and finds the views, and
 * OnViewCreated reads the user, student, momentum type and targets from TeachingService to build
 * the adapter. OnResume and OnPause attach and detach the button handlers and the service's
 * ChangeTargetEvent as a pair. The next button reads "Save" for the Miscellaneous momentum type
 * and "Next" otherwise, but both run the same recording handler.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class MultipleMomentumFragment : BaseTargetFragment
  {
    private ListView momentumList;
    private MomentumAdapter multipleMomentumAdapter;
    private Button nextButton, undoButton, backButton;
    /// <summary>
    /// True only when the momentum type is Miscellaneous; the adapter receives it, and it picks the
    /// next button's text.
    /// </summary>
    private bool scoreMomentum;
    private Student student;
    private User user;

    public MultipleMomentumFragment() { }

    public MultipleMomentumFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public static MultipleMomentumFragment NewInstance()
    {
      var momentumFragment = new MultipleMomentumFragment();
      return momentumFragment;
    }

    /// <summary>
    /// Runs after OnCreateView, so momentumList and nextButton already exist; the service values
    /// are read once, when the view is built.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      user = TeachingService.Instance.User;
      student = TeachingService.Instance.Student;
      var targetType = TeachingService.Instance.MomentumType;
      var groupedTargets = TeachingService.Instance.Targets;

      scoreMomentum = targetType == MomentumType.Miscellaneous;
      multipleMomentumAdapter = new MomentumAdapter(Activity, student, scoreMomentum, groupedTargets);
      momentumList.Adapter = multipleMomentumAdapter;

      var nextButtonText = "Next";
      if (scoreMomentum)
        nextButtonText = "Save";

      nextButton.Text = nextButtonText;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fragment_multipleMomentum, container, false);
      Initialize(view);

      undoButton = view.FindViewById<Button>(Resource.Id.multiple_momentum_undo_button);
      momentumList = view.FindViewById<ListView>(Resource.Id.multiple_momentum_list);
      nextButton = view.FindViewById<Button>(Resource.Id.nextButton);
      backButton = view.FindViewById<Button>(Resource.Id.backButton);

      // With no transformation method the button shows "Next" or "Save" exactly as set, instead of
      // Android's default all-caps form.
      nextButton.TransformationMethod = null;

      // The back button may be absent from the layout, so every use of it is null-checked.
      if (backButton != null)
        backButton.TransformationMethod = null;

      return view;
    }

    /// <summary>
    /// Targets without a SelectedPromptCode are skipped; for example, four targets with two chosen
    /// log two commands. The prompt's id, abbreviation and independent flag come from the chosen
    /// code, and the student's case id and time-zone offset are logged with it.
    /// </summary>
    private void MomentumSaved(object sender, EventArgs e)
    {
      var userId = user.PortalUserId;
      var sessionId = default(Guid);
      foreach (var target in multipleMomentumAdapter.Targets)
      {
        if (target.SelectedPromptCode != null)
          CommandLogService.Instance.AddToCommandLog(new RecordAccuracy(
              target.TargetId,
              userId,
              sessionId,
              target.SelectedPromptCode.PromptCodeId,
              target.SelectedPromptCode.Abbreviation,
              target.SelectedPromptCode.Independent,
              SessionKind.Teaching,
              student.StudentCaseId,
              student.TimeZoneOffset), user.PortalUserId, user.OrganizationId);
      }

      // Called even when no target had a prompt chosen, so pressing the button always moves the
      // session on.
      TeachingService.Instance.SkipTarget();
    }

    private void BackClick(object sender, EventArgs e)
    {
      TeachingService.Instance.CloseSession();
    }

    void UndoClick(object sender, EventArgs e)
    {
      ((TeachingActivity)Activity).LoadFragment(UndoDialog.NewInstance(), false, 0, true, "undo");
    }

    void ChangeTargetFragment(object sender, EventArgs e)
    {
      TeachingService.Instance.ShowTarget();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnPause keeps one handler per resume; without the
    /// removal, the long-lived service would keep calling a paused fragment.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      undoButton.Click += UndoClick;
      nextButton.Click += MomentumSaved;

      if (backButton != null)
        backButton.Click += BackClick;
      TeachingService.Instance.ChangeTargetEvent += ChangeTargetFragment;
    }

    public override void OnPause()
    {
      base.OnPause();
      if (undoButton != null)
        undoButton.Click -= UndoClick;

      if (nextButton != null)
        nextButton.Click -= MomentumSaved;

      if (backButton != null)
        backButton.Click -= BackClick;
      TeachingService.Instance.ChangeTargetEvent -= ChangeTargetFragment;
    }

    /// <summary>
    /// Disposes the native button and adapter wrappers, then nulls the fields so later null checks
    /// see them as gone.
    /// </summary>
    public override void OnDestroy()
    {
      undoButton.NullSafeDispose();
      nextButton.NullSafeDispose();
      multipleMomentumAdapter.NullSafeDispose();
      backButton.NullSafeDispose();

      undoButton = null;
      nextButton = null;
      multipleMomentumAdapter = null;
      backButton = null;
      base.OnDestroy();
      this.Dispose();
    }
  }
}
