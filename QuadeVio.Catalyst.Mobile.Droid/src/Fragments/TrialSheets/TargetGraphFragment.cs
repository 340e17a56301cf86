/*
 * Shows a graph image for one Target and lets the user change its date range, graph type,
 * interval, annotations, technical indicators and settings before fetching a new image.
 * OnViewCreated builds a TargetGraph from SelectedTarget, fills a segment picker with its date
 * range labels and calls LoadGraph. Each picker handler stores the user's choice in one of the
 * Selected* fields and calls LoadGraph again. LoadGraph reads those fields on a background thread,
 * fetches a Bitmap sized to the window and posts it to the ImageView on the UI thread. Click and
 * segment handlers are attached in OnResume and detached in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using Serilog;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets
{
    public class TargetGraphFragment : ChildComposedFragment
    {
        private ImageView graphView;
        /// <summary>
        /// Holds the last bitmap that was fetched successfully; it is only assigned inside the
        /// RunOnUiThread callback in LoadGraph.
        /// </summary>
        private Bitmap GraphImage;
        private Button intervalButton;
        private Button graphButton;
        private Button settingsButton;
        private Button technicalIndicatorButton;
        private Button annotationButton;
        private TargetGraph TargetGraph;
        private SegmentFragment segmentFragment;

        /// <summary>
        /// These stay null until a picker handler fills them, so the first LoadGraph call passes
        /// null for each of them to TargetGraph.GetTargetGraph.
        /// </summary>
        private string SelectedGraphType;
        /// <summary>
        /// Each multi-select dictionary maps an option label to whether it is switched on;
        /// ResetMultiSelectDictionary sets every entry to false before its picker opens.
        /// </summary>
        private IDictionary<string, bool> SelectedAnnotations;
        private IDictionary<string, bool> SelectedTechnicalIndicators;
        private IDictionary<string, bool> SelectedSettings;
        private string SelectedDateRange;
        private string SelectedInterval;

        internal const float IMAGE_WIDTH = 850;
        internal const float IMAGE_HEIGHT = 450;

        /// <summary>
        /// These sizes are given in dp and multiplied by the device density to get pixels, once per
        /// process; for example, at density 2 WIDTH_OFFSET is 100 px and BUTTON_WIDTH is 300 px.
        /// </summary>
        private static float WIDTH_OFFSET = 50 * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density;
        private static float HEIGHT_OFFSET = 150 * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density;
        private static float BUTTON_WIDTH = 150 * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density;
        private static float BUTTON_HEIGHT = 50 * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density;
        private static float SPACER_SIZE = 25 * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density;

        private float WindowWidth; // MUST definitely be in PIXELS, NOT DP.
        private float WindowHeight; // MUST definitely be in PIXELS, NOT DP.

        /// <summary>
        /// Must be set before OnViewCreated runs, because the TargetGraph that supplies every
        /// option list is built from it there.
        /// </summary>
        public Target SelectedTarget { get; set; }

        public TargetGraphFragment() : base()
        {
        }

        public TargetGraphFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Does not set SelectedTarget; the caller has to assign it before the fragment's view is
        /// created.
        /// </summary>
        public static TargetGraphFragment NewInstance()
        {
            var frag = new TargetGraphFragment();
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.target_graph_fragment_layout, container, attachToRoot: false);
            intervalButton = view.FindViewById<Button>(Resource.Id.target_interval_button);
            graphButton = view.FindViewById<Button>(Resource.Id.graph_button);
            settingsButton = view.FindViewById<Button>(Resource.Id.setting_button);
            graphView = view.FindViewById<ImageView>(Resource.Id.target_graph);
            annotationButton = view.FindViewById<Button>(Resource.Id.annotation_button);
            technicalIndicatorButton = view.FindViewById<Button>(Resource.Id.technical_indicator_button);

            // Clearing the transformation method turns off the button's default text
            // transformation, such as all-caps, so the labels are shown exactly as written.
            intervalButton.TransformationMethod = null;
            graphButton.TransformationMethod = null;
            settingsButton.TransformationMethod = null;
            annotationButton.TransformationMethod = null;
            technicalIndicatorButton.TransformationMethod = null;

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            TargetGraph = new TargetGraph(SelectedTarget);

            WindowWidth = DeviceSingleton.Instance.DeviceInfo.WidthPixels - WIDTH_OFFSET;
            WindowHeight = DeviceSingleton.Instance.DeviceInfo.HeightPixels - HEIGHT_OFFSET;

            // Worked example at density 2 on a screen 1080 px wide: WindowWidth is 1080 − 100 =
            // 980 px, and the segment width is 980 − (300 + 50) = 630 px.
            var segmentWidth = WindowWidth - (BUTTON_WIDTH + SPACER_SIZE);

            segmentFragment = SegmentFragment.NewInstance((int)segmentWidth);

            // Labels get consecutive indices starting at 0, in the order the DateRanges keys are
            // enumerated.
            int i = 0;
            foreach (string tabString in TargetGraph.DateRanges.Keys)
            {
                segmentFragment.AddButtonLabels(i++, tabString);
            }


            segmentFragment.Select(TargetGraph.DefaultDateRangeLabel);
            LoadChildFragment(segmentFragment, Resource.Id.pickerCard, "segmentfragment");

            LoadGraph();
        }


        /// <summary>
        /// 700 dp converted to pixels; at density 2 this gives 1400.
        /// </summary>
        public int AnimationHeight => (int)(700f * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density);


        /// <summary>
        /// Stores the text of the tapped segment (the label, not its index) as the date range, then
        /// fetches the graph again.
        /// </summary>
        private void DateRangeSelected(object sender, QuadeVio.Catalyst.Mobile.Droid.EventHandlers.SegmentSelectedArgs args)
        {
            int i = args.SelectedIndex;
            string tabText = args.SelectedValue;

            SelectedDateRange = tabText;
            LoadGraph();
        }

        private void DownloadError()
        {
            // Builds a modal alert, so it must run on the UI thread; LoadGraph posts it through
            // RunOnUiThread for that reason.
            var builder = new AlertDialog.Builder(Activity);
            builder.SetMessage("Unable to fetch the desired graph.  Please check your internet connection.")
                .SetTitle("Error")
                .SetPositiveButton("Ok", (send, arguments) => { });
            builder.Create();
            builder.Show();
        }

        /// <summary>
        /// Resolves the token service from the container, gets an organization id from the token
        /// and shows a loading dialog. It then fetches the graph on a new thread using the current
        /// Selected* fields and the window size in pixels. A null bitmap shows the error alert;
        /// otherwise the image view is updated on the UI thread. The dialog is dismissed from the
        /// worker thread on both paths.
        /// </summary>
        private void LoadGraph()
        {

            //An activity indicator to render over top while the graph is loading
            var container = DependencySingleton.Instance.Container;
            var authTokenService = container.Resolve<IAuthTokenService>();

            // Result waits for the token task to finish on the calling thread, and that thread is
            // the UI thread for every caller in this class.
            var jwtToken = authTokenService.GetToken().Result;

            // With no token, the method logs and returns before any dialog is shown, so the graph
            // keeps its previous image.
            if (string.IsNullOrEmpty(jwtToken))
            {
                Log.Error("Token is missing unable to load graph");
                return;
            }

            var organizationId = authTokenService.GetOrganizationId(jwtToken);

            var builder = new AlertDialog.Builder(Activity);
            // Making the dialog non-cancelable keeps the spinner up until the worker thread
            // dismisses it.
            builder.SetCancelable(false);
            builder.SetView(Resource.Layout.control_loading_progessbar);
            var dialog = builder.Create();
            dialog.Show();

            var loadingTitle = (TextView)dialog.FindViewById(Resource.Id.txtCaseload);
            loadingTitle.Text = "Loading target graph";
            // The delegate reads the Selected* fields and the window size when it runs, not when
            // LoadGraph was called.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                Bitmap newGraphImage = TargetGraph.GetTargetGraph(
                        organizationId,
                        SelectedGraphType,
                        SelectedDateRange,
                        SelectedInterval,
                        SelectedAnnotations,
                        SelectedTechnicalIndicators,
                        SelectedSettings,
                        (int)WindowWidth,
                        (int)WindowHeight
                    );

                // A null bitmap is treated as a failed fetch.
                if (newGraphImage == null)
                {
                    // If the fragment has been detached, Activity is null and no alert is shown.
                    Activity?.RunOnUiThread(DownloadError);
                    dialog.Dismiss();
                    return;
                }

                // on the original user interface thread method finishes execution (unless the screen has gone meanwhile)
                Activity?.RunOnUiThread(() =>
                {
                    GraphImage = newGraphImage;
                    // graphView is null after OnDestroy, so a fetch that finishes late does not
                    // touch a disposed view.
                    graphView?.SetImageBitmap(GraphImage);
                });
                dialog.Dismiss();
            })).Start();
        }

        /// <summary>
        /// Creates the dictionary when it is null and writes false for every key of defDict. Keys
        /// that exist only in dict are left as they are. It takes ref so that a newly created
        /// dictionary reaches the field. For example, with defDict {A, B, C} and dict null, the
        /// result is {A:false, B:false, C:false}.
        /// </summary>
        private void ResetMultiSelectDictionary(ref IDictionary<string, bool> dict, IDictionary<string, bool> defDict)
        {
            if (dict == null)
{
                dict = new Dictionary<string, bool>();
            }

            foreach (string tmpString in defDict.Keys.ToList())
            {
                dict[tmpString] = false;
            }
        }

        private void GraphTypeClick(object sender, EventArgs e)
        {
            // A single-select list of graph type labels with nothing preselected; the chosen label
            // is mapped through GraphTypes to the value that is sent.
            var graphTypePicker = SelectListDialog.NewInstance(TargetGraph.GraphTypes.Keys.ToArray(), new string[] { }, false);
            ((TeachingActivity)Activity).LoadFragment(graphTypePicker, false, 0, true, "singleselect");
            graphTypePicker.Selected += (ms, args) =>
            {
                // A null or empty result leaves SelectedGraphType unchanged and skips the reload.
                if (args.List != null && args.List.Count > 0)
                {
                    SelectedGraphType = TargetGraph.GraphTypes[args.List[0]];
                    LoadGraph();
                }

                graphTypePicker.Selected -= (a, b) => { };
            };
        }

        private void AnnotationClick(object sender, EventArgs e)
        {

            // Uses the defaults until the user has made a choice, and the preselection is read
            // before the reset further down. Doing it in that order keeps the old choices ticked
            // in the dialog.
            var defaultAnnotations = SelectedAnnotations ?? TargetGraph.DefaultAnnotations;
            var annotationsPicker = SelectListDialog.NewInstance(TargetGraph.Annotations.Keys.ToArray(),
                                                                 defaultAnnotations.Where(x => x.Value)
                                                                                   .Select(x => x.Key)
                                                                                   .ToArray(), true
                                                                );
            // Clearing every entry before the dialog opens means the returned list fully replaces
            // the previous choices: any label that is not returned stays false.
            this.ResetMultiSelectDictionary(ref SelectedAnnotations, TargetGraph.Annotations);
            ((TeachingActivity)Activity).LoadFragment(annotationsPicker, false, 0, true, "multiselect");
            annotationsPicker.Selected += (ms, args) =>
            {
                foreach (string tmpString in args.List)
                {
                    SelectedAnnotations[tmpString] = true;
                }

                LoadGraph();
                annotationsPicker.Selected -= (a, b) => { };
            };
        }

        private void TechnicalIndicatorClick(object sender, EventArgs e)
        {
            // Same flow as AnnotationClick: build the preselection from the current or default
            // choices, reset all entries to false, then set only the returned labels to true.
            var defaultTechnicalIndicators = SelectedTechnicalIndicators ?? TargetGraph.DefaultTechnicalIndicators;
            var technicalIndicatorsPicker = SelectListDialog.NewInstance(TargetGraph.TechnicalIndicators.Keys.ToArray(),
                                                                         defaultTechnicalIndicators.Where(x => x.Value)
                                                                                   .Select(x => x.Key)
                                                                                   .ToArray(), true
                                                                        );
            this.ResetMultiSelectDictionary(ref SelectedTechnicalIndicators, TargetGraph.TechnicalIndicators);
            ((TeachingActivity)Activity).LoadFragment(technicalIndicatorsPicker, false, 0, true, "multiselect");
            technicalIndicatorsPicker.Selected += (ms, args) =>
            {
                foreach (string tmpString in args.List)
                {
                    SelectedTechnicalIndicators[tmpString] = true;
                }

                LoadGraph();
                technicalIndicatorsPicker.Selected -= (a, b) => { };
            };
        }

        private void SettingsClick(object sender, EventArgs e)
        {
            // Same flow as AnnotationClick, applied to the graph settings.
            var defaultSettings = SelectedSettings ?? TargetGraph.DefaultSettings;
            var settingsPicker = SelectListDialog.NewInstance(TargetGraph.Settings.Keys.ToArray(),
                                                              defaultSettings.Where(x => x.Value)
                                                                             .Select(x => x.Key)
                                                                             .ToArray(), true
                                                             );
            this.ResetMultiSelectDictionary(ref SelectedSettings, TargetGraph.Settings);
            ((TeachingActivity)Activity).LoadFragment(settingsPicker, false, 0, true, "multiselect");
            settingsPicker.Selected += (ms, args) =>
            {
                foreach (string tmpString in args.List)
                {
                    SelectedSettings[tmpString] = true;
                }

                LoadGraph();
                settingsPicker.Selected -= (a, b) => { };
            };
        }

        private void IntervalClick(object sender, EventArgs e)
        {
            // Works like GraphTypeClick: one label is chosen and mapped through Intervals to the
            // value that is sent.
            var intervalPicker = SelectListDialog.NewInstance(TargetGraph.Intervals.Keys.ToArray(), new string[] { }, false);
            ((TeachingActivity)Activity).LoadFragment(intervalPicker, false, 0, true, "singleselect");
            intervalPicker.Selected += (ms, args) =>
            {
                if (args.List != null && args.List.Count > 0)
                {
                    SelectedInterval = TargetGraph.Intervals[args.List[0]];
                    LoadGraph();
                }

                intervalPicker.Selected -= (a, b) => { };
            };
        }

        public override void OnResume()
        {
            base.OnResume();
            // segmentFragment is created in OnViewCreated, which runs before OnResume, so it is
            // non-null here.
            intervalButton.Click += IntervalClick;
            graphButton.Click += GraphTypeClick;
            technicalIndicatorButton.Click += TechnicalIndicatorClick;
            settingsButton.Click += SettingsClick;
            annotationButton.Click += AnnotationClick;

            segmentFragment.SegmentSelected += DateRangeSelected;
        }

        public override void OnPause()
        {
            base.OnPause();
            // Each detach is guarded by a null check, so this does not fail if the views have
            // already been cleared.
            if (intervalButton != null)
            {
                intervalButton.Click -= IntervalClick;
            }

            if (graphButton != null)
            {
                graphButton.Click -= GraphTypeClick;
            }

            if (technicalIndicatorButton != null)
            {
                technicalIndicatorButton.Click -= TechnicalIndicatorClick;
            }

            if (settingsButton != null)
            {
                settingsButton.Click -= SettingsClick;
            }

            if (annotationButton != null)
            {
                annotationButton.Click -= AnnotationClick;
            }

            if (segmentFragment != null)
            {
                segmentFragment.SegmentSelected -= DateRangeSelected;
            }
        }

        public override void OnDestroy()
        {
            // Disposes the native view wrappers and then clears the references, so the
            // null-conditional calls in LoadGraph's callback do nothing after destruction.
            graphView.NullSafeDispose();
            intervalButton.NullSafeDispose();
            graphButton.NullSafeDispose();
            settingsButton.NullSafeDispose();
            technicalIndicatorButton.NullSafeDispose();
            annotationButton.NullSafeDispose();

            graphView = null;
            intervalButton = null;
            settingsButton = null;
            annotationButton = null;
            technicalIndicatorButton = null;

            base.OnDestroy();
            // Releases this fragment's managed peer after the base class has finished its own
            // cleanup.
            Dispose();
        }
    }
}
