/*
 * Shows the stimuli of a conditional discrimination trial in a grid and reports which one is
 * tapped. SetTrial must be called before the view is created, because OnViewCreated builds
 * StimulusAdapter from Trial; Refresh swaps in a new trial afterwards. HandleSelection marks the
 * tapped button as selected, clears the others, stores SelectedStimulus and raises OnSelected.
 * Listeners then read the selection and the sample through the position properties.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class StimulusFragment : BaseFragment
  {
    const string PageNameAnalytics = "StimulusFragment";
    private GridView gridView;
    private StimulusAdapter adapter;

    public ConditionalDiscriminationTrial Trial { get; private set; }

    public ConditionalDiscriminationStimulus SelectedStimulus { get; private set; }

    /// <summary>
    /// Gives -1 when nothing is selected yet, or when the stored stimulus is not in the current
    /// trial's list.
    /// </summary>
    public int SelectedStimulusPosition { get { return Trial.Stimuli.IndexOf(SelectedStimulus); } }

    public ConditionalDiscriminationStimulus SampleStimulus { get { return Trial.SampleStimulus; } }

    public int SampleStimulusPosition { get { return Trial.SampleIndex; } }

    /// <summary>
    /// Starting with an empty delegate means that raising the event with no subscribers never
    /// throws.
    /// </summary>
    public event StimulusSelectedEventHandler OnSelected = delegate { };

    public StimulusFragment() { }

    public StimulusFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public static StimulusFragment NewInstance()
    {
      var stimulusFragment = new StimulusFragment();
      return stimulusFragment;
    }

    public void SetTrial(ConditionalDiscriminationTrial trial)
    {
      analyticsService.TrackAction(PageNameAnalytics, "SetTrial");
      if (trial == null)
        throw new ArgumentNullException("Trial is null");
      Trial = trial;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      adapter = new StimulusAdapter(Activity, Trial);
      gridView.Adapter = adapter;
    }

    public override void OnResume()
    {
      base.OnResume();
      gridView.ItemClick += HandleSelection;
    }

    public override void OnPause()
    {
      base.OnPause();
      if (gridView != null)
        gridView.ItemClick -= HandleSelection;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // The layout's root is the GridView itself, so the inflated view is cast, stored and
      // returned as the fragment's view.
      return gridView = (GridView)inflater.Inflate(Resource.Layout.fragment_target_stimulus, container, false);
    }

    /// <summary>
    /// Needs the adapter created in OnViewCreated, so it can only be called after the view exists.
    /// </summary>
    public void Refresh(ConditionalDiscriminationTrial trial)
    {
      analyticsService.TrackAction(PageNameAnalytics, "Refresh");
      if (trial == null)
        throw new ArgumentNullException("Trial is null.");
      Trial = trial;
      adapter.UpdateTrial(Trial);
      adapter.NotifyDataSetChanged();
    }

    /// <summary>
    /// Finds the tapped button by reference against e.View, and uses the same index into
    /// Trial.Stimuli, so buttons and stimuli must be in the same order; for example, tapping the
    /// third button selects Stimuli[2].
    /// </summary>
    public void HandleSelection(object sender, AdapterView.ItemClickEventArgs e)
    {
      for (int i = 0; i < adapter.StimulusButtons.Count(); i++)
      {
        var stimulusButtons = adapter.StimulusButtons[i];
        if (stimulusButtons == e.View)
        {
          adapter.StimulusButtons[i].Selected = true;
          SelectedStimulus = Trial.Stimuli[i];
          OnSelected(this, new StimulusSelectedEventArgs());
        }
        else
        {
          adapter.StimulusButtons[i].Selected = false;
        }
      }

      // Redraws the grid so that the new selected states are shown.
      adapter.NotifyDataSetChanged();
    }

    /// <summary>
    /// Disposes the adapter and the grid, then nulls them before the base teardown.
    /// </summary>
    public override void OnDestroy()
    {
      adapter.NullSafeDispose();
      gridView.NullSafeDispose();
      adapter = null;
      gridView = null;
      base.OnDestroy();
      this.Dispose();
    }
  }
}
