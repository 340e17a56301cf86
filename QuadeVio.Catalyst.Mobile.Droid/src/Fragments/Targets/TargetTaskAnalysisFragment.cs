/*
 * Records task-analysis scores for the current target. It lists the target's steps, restores step
 * states that were scored but not yet saved from temporary storage, and sends the scored steps to
 * the teaching service when Save is tapped. OnCreateView inflates the layout and finds the save
 * button and list. OnViewCreated loads a TargetDataFragment child, restores any in-progress
 * TAStepsViewModel and builds the adapter around it. TASaved turns the adapter's scored steps into
 * a RecordTAData command, deletes the temporary copy and calls ScoreTarget. The target field comes
 * from BaseTargetFragment.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    using System;
    using System.Linq;
    using Adapters;
    using Android.OS;
    using Android.Text.Method;
    using Android.Views;
    using Android.Widget;
    using Domain;
    using Enums;
    using Extensions;
    using Infrastructure.Services;
    using Infrastructure.V1.Bootstrap;
    using Infrastructure.V1.Commands;
    using ViewModels;
    using QuadeVio.Catalyst.ViewModels;

    public class TargetTaskAnalysisFragment : BaseTargetFragment
    {
        /// <summary>
        /// Holds in-progress step states from temporary storage, and stays null when nothing is
        /// stored; in that case the adapter receives null.
        /// </summary>
        TAStepsViewModel inprocess;
        TextView pastTA;
        Button saveTA;
        ListView targetList;
        Student student;
        User user;

        TargetTaskAnalysisAdapter taskAnalysisAdapter;

        public TargetTaskAnalysisFragment()
        {
        }

        public TargetTaskAnalysisFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(
            handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_target_task_analysis, container, false);
            Initialize(view);

            this.saveTA = view.FindViewById<Button>(Resource.Id.btnSaveTA);
            // Clearing the transformation method shows the button text exactly as written, without
            // the button's default transformation such as all caps.
            saveTA.TransformationMethod = null;
            targetList = view.FindViewById<ListView>(Resource.Id.data_list);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            user = TeachingService.Instance.User;
            student = TeachingService.Instance.Student;

            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse,
                target.CurrentPromptDelay.ToString(),
                true, false);
            LoadChildFragment(dataFragment, Resource.Id.dataframe, "dataframe");
            // Temporary storage is looked up by target id and holds steps that were scored but not
            // yet saved.
            var tempData = AppSingleton.Repository.GetTemporaryStorage(target.TargetId);

            if (tempData != null)
            {
                inprocess = tempData.RetrieveData<TAStepsViewModel>();
            }


            var analysisViewModel = new TargetAnalysisViewModel(target, student);

            taskAnalysisAdapter = new TargetTaskAnalysisAdapter(Activity, analysisViewModel, inprocess, student);

            targetList.Adapter = taskAnalysisAdapter;
        }

        public static TargetTaskAnalysisFragment NewInstance()
        {
            var targetTAFragment = new TargetTaskAnalysisFragment();
            return targetTAFragment;
        }

        public override void OnResume()
        {
            base.OnResume();
            saveTA.Click += TASaved;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (saveTA != null)
            {
                saveTA.Click -= TASaved;
            }
        }

        void TASaved(object sender, EventArgs e)
        {
            var sessionType = TeachingService.Instance.SessionMode;

            // Baseline and Probe targets are always recorded as a Probe session, whatever the
            // current session mode is.
            if (target.Status == (int) TargetStatus.Baseline || target.Status == (int) TargetStatus.Probe)
            {
                sessionType = SessionKind.Probe;
            }

            var command = new RecordTAData(target.TargetId, user.PortalUserId, null, sessionType, student.TimeZoneOffset);
            // Only steps with a CellState are recorded; for example, five steps with three scored
            // give a command with three steps.
            var history = taskAnalysisAdapter.StepList.Where(row => row.CellState != null);
            foreach (var step in history)
            {
                command.AddStep(new RecordTAStep(step.StepId, step.CellState.Value, step.Abbreviation, step.PromptCodeId));
            }

            // The temporary copy is deleted and flushed before scoring, so a later OnViewCreated
            // for this target restores nothing.
            var tempData = AppSingleton.Repository.GetTemporaryStorage(target.TargetId);

            if (tempData != null)
            {
                AppSingleton.Repository.Session.Delete(tempData);
                AppSingleton.Repository.Session.Flush();
            }

            TeachingService.Instance.ScoreTarget(command, true);
        }

        public override void OnDestroy()
        {
            // The adapter and views are disposed and cleared before the base teardown and the
            // fragment's own Dispose.
            taskAnalysisAdapter.NullSafeDispose();
            saveTA.NullSafeDispose();
            pastTA.NullSafeDispose();
            targetList.NullSafeDispose();
            taskAnalysisAdapter = null;
            saveTA = null;
            pastTA = null;
            targetList = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
