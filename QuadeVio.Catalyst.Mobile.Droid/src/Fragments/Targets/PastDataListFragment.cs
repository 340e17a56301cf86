/*
 * Lists past data for the current target taken from TeachingService, with the adapter and the
 * title chosen by the target's kind. Tapping a row leads further only for Task and Anecdotal
 * targets: a Task row opens the step detail for that trial, and an Anecdotal row opens the note
 * text. All other kinds only record the tap in analytics. Navigation goes through the
 * SelectFragmentDelegate given to SetCallBack, and the target read in OnViewCreated is kept for
 * the click handler.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class PastDataListFragment : BaseFragment
  {
    const string PageNameAnalytics = "PastDataListFragment";
    private ListView pastDataList;
    private Domain.Target target;
    private Domain.Student student;
    /// <summary>
    /// Typed as BaseAdapter so that any kind's adapter fits; PastDataClick casts it back to the
    /// concrete type chosen by the same TargetKind switch.
    /// </summary>
    private BaseAdapter activeAdapter;
    private TextView titleLabel;
    private Button backButton;
    private SelectFragmentDelegate ChangeFragment;

    public PastDataListFragment() { }

    public PastDataListFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public void SetCallBack(SelectFragmentDelegate changeFragment)
    {
      ChangeFragment = changeFragment;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);

      target = TeachingService.Instance.CurrentTarget;
      student = TeachingService.Instance.Student;
      // TargetKind is held as an int, so each case casts the enum. A kind not listed leaves the
      // title unchanged and the list without an adapter, and activeAdapter stays null.
      switch (target.TargetKind)
      {
        case (int)TargetKind.Anecdotal:
          titleLabel.Text = "Today's Anecedotal Data";
          // Anecdotal and Task adapters receive the whole target, while the other kinds receive
          // only its TargetId (and Accuracy also receives the student).
          activeAdapter = new PastAnecedotalAdapter(Activity, target);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Task:
          titleLabel.Text = "Today's TA Data";
          activeAdapter = new PastTaAdapter(Activity, target);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Toileting:
          titleLabel.Text = "Toileting Trips";
          activeAdapter = new PastToiletTripsAdapter(Activity, target.TargetId);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Accuracy:
          titleLabel.Text = "Recent Accuracy Data";
          activeAdapter = new PastAccuracyAdapter(Activity, target.TargetId, student);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Duration:
          titleLabel.Text = "Recent Duration Data";
          activeAdapter = new PastDurationAdapter(Activity, target.TargetId);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Rate:
          titleLabel.Text = "Recent Rate Data";
          activeAdapter = new PastRateAdapter(Activity, target.TargetId);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Echoic:
          titleLabel.Text = "Recent Echoic Data";
          activeAdapter = new PastEchoicAdapter(Activity, target.TargetId);
          pastDataList.Adapter = activeAdapter;
          break;
        case (int)TargetKind.Percentage:
          titleLabel.Text = "Recent Quantity Data";
          activeAdapter = new PastQuantityAdapter(Activity, target.TargetId);
          pastDataList.Adapter = activeAdapter;
          break;
      }
    }

    public static PastDataListFragment NewInstance()
    {
      var fragment = new PastDataListFragment();
      return fragment;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fragment_pastDataList, container, false);
      pastDataList = view.FindViewById<ListView>(Resource.Id.pastDataList);
      titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
      backButton = view.FindViewById<Button>(Resource.Id.backButton);
      return view;
    }

    /// <summary>
    /// The casts below are valid only because OnViewCreated put an adapter of that type in place
    /// for the same TargetKind.
    /// </summary>
    void PastDataClick(object sender, AdapterView.ItemClickEventArgs e)
    {
      analyticsService.TrackAction(PageNameAnalytics, "PastDataClick");
      switch (target.TargetKind)
      {
        case (int)TargetKind.Task:
          // The tapped row's position indexes the adapter's Trials, and the value found there is
          // passed on as text in trialId.
          var trialId = ((PastTaAdapter)activeAdapter).Trials[e.Position];
          // The title uses the local time of the first entry in PastTargetData, not the tapped
          // row's entry, and First() throws if that sequence is empty.
          var description = ((PastTaAdapter)activeAdapter).PastTargetData.First().LocalTime.ToShortTimeString() + " Data";
          ChangeFragment(MenuOption.PastDataSteps, trialId: trialId.ToString(), title: description);
          break;
        case (int)TargetKind.Anecdotal:
          var item = ((PastAnecedotalAdapter)activeAdapter)[e.Position];
          var anecdote = item.Text;
          // The anecdote's text becomes the detail body, and the list's current title is reused as
          // the detail title.
          ChangeFragment(MenuOption.PastDataDetail, detail: anecdote, title: titleLabel.Text);
          break;
      }
    }

    void BackClick(object sender, EventArgs args)
    {
      analyticsService.TrackAction(PageNameAnalytics, "BackClick");
      // Returns to the teaching screen, not to a previous list.
      ChangeFragment(MenuOption.Teaching);
    }

    /// <summary>
    /// The handlers added in OnResume are removed here so that repeated resumes never stack
    /// duplicate subscriptions.
    /// </summary>
    public override void OnPause()
    {
      base.OnPause();
      if (pastDataList != null)
        pastDataList.ItemClick -= PastDataClick;
      if (backButton != null)
        backButton.Click -= BackClick;
    }

    public override void OnResume()
    {
      base.OnResume();
      pastDataList.ItemClick += PastDataClick;
      backButton.Click += BackClick;
    }

    /// <summary>
    /// Disposes the list, the adapter and the button wrappers, then nulls them before the base
    /// teardown.
    /// </summary>
    public override void OnDestroy()
    {
      pastDataList.NullSafeDispose();
      activeAdapter.NullSafeDispose();
      backButton.NullSafeDispose();
      backButton = null;
      activeAdapter = null;
      pastDataList = null;

      base.OnDestroy();
      this.Dispose();
    }
  }
}
