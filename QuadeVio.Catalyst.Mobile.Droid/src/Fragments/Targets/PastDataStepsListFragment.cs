/*
 * Shows the task-step data for one trial of the current target. The trial id and the title arrive
 * as strings in the arguments Bundle, and Trial turns the id back into a Guid. OnViewCreated gives
 * that Guid and the target id from TeachingService to PastTaStepAdapter. The back button returns
 * to the past data list through the delegate set by SetCallBack.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;
using Target = QuadeVio.Catalyst.Domain.Target;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class PastDataStepsListFragment : BaseFragment
  {
    const string PageNameAnalytics = "PastDataStepsListFragment";
    private ListView pastDataStepsList;
    private TextView titleLabel;
    private Button backButton;
    private Target target;
    private PastTaStepAdapter pastTaStepAdapter;
    private SelectFragmentDelegate ChangeFragment;

    public PastDataStepsListFragment() { }

    public PastDataStepsListFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public static PastDataStepsListFragment NewInstance(string trialId, string title)
    {
      var bundle = new Bundle();
      var f = new PastDataStepsListFragment { Arguments = bundle };
      bundle.PutString("trial", trialId);
      bundle.PutString("title", title);
      return f;
    }

    public void SetCallBack(SelectFragmentDelegate changeFragment)
    {
      ChangeFragment = changeFragment;
    }

    public string Title { get { return Arguments.GetString("title"); } }

    /// <summary>
    /// Read from the arguments on each access. A null or empty id gives null instead of a parse,
    /// and a non-empty string that is not in Guid format makes the Guid constructor throw a
    /// FormatException.
    /// </summary>
    public Guid? Trial
    {
      get
      {
        var trialId = Arguments.GetString("trial");
        return !string.IsNullOrEmpty(trialId) ? new Guid(trialId) : (Guid?)null;
      }
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      target = TeachingService.Instance.CurrentTarget;
      // The adapter is given null when no trial id was stored, and the target id always comes from
      // the service's current target.
      pastTaStepAdapter = new PastTaStepAdapter(Activity, Trial, target.TargetId);
      pastDataStepsList.Adapter = pastTaStepAdapter;
      titleLabel.Text = Title;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fragment_pastDataStepsList, container, false);
      pastDataStepsList = view.FindViewById<ListView>(Resource.Id.pastDataStepsList);
      titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
      backButton = view.FindViewById<Button>(Resource.Id.backButton);
      return view;
    }

    public override void OnPause()
    {
      base.OnPause();
      if (backButton != null)
        backButton.Click -= BackClick;
    }

    public override void OnResume()
    {
      base.OnResume();
      backButton.Click += BackClick;
    }

    /// <summary>
    /// Needs SetCallBack to have run first, since the delegate is invoked unchecked.
    /// </summary>
    void BackClick(object sender, EventArgs e)
    {
      ChangeFragment(MenuOption.PastDataList);
    }

    /// <summary>
    /// Frees the native wrappers and the adapter, then clears the fields before the base teardown.
    /// </summary>
    public override void OnDestroy()
    {
      titleLabel.NullSafeDispose();
      pastTaStepAdapter.NullSafeDispose();
      pastDataStepsList.NullSafeDispose();
      backButton.NullSafeDispose();

      pastTaStepAdapter = null;
      pastDataStepsList = null;
      backButton = null;
      titleLabel = null;
      base.OnDestroy();
      this.Dispose();
    }
  }
}
