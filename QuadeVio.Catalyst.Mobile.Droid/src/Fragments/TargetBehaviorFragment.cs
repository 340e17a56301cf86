/*
 * Single tappable tile that shows a name and a count and logs one frequency event per tap. The
 * creator supplies position, name and count through NewInstance arguments and sets the kind, the
 * target or behavior, the student and the ids as properties. A tap adds a target or behavior
 * frequency command to the command log, then refreshes the parent BehaviorScrollFragment, resets
 * the app timeout and asks TeachingService to update frequency.
 */
using System;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;


namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class TargetBehaviorFragment : Fragment
    {
        public TargetBehaviorFragment()
        {
        }

        public TargetBehaviorFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            
        }

        public static TargetBehaviorFragment NewInstance(int position,  string name, int count)
        {
            var frag = new TargetBehaviorFragment {Arguments = new Bundle() };
            frag.Arguments.PutInt("position", position);
            frag.Arguments.PutString("name", name);
            frag.Arguments.PutInt("count", count);
            return frag;
        }
        private TextView countLabel;
        private TextView nameLabel;
        /// <summary>
        /// Root view kept from OnCreateView so that the click handler can be attached in OnResume
        /// and detached in OnPause.
        /// </summary>
        private View view;

        public FrequencyButtonKind FrequencyButtonKind { get; set; }
        public Target Target { get; set; }
        public Behavior Behavior { get; set; }
        public Student Student { get; set; }
        public Guid? LocationId { get; set; }
        public Guid TherapistId { get; set; }

        private string Name
        {
            get { return Arguments.GetString("name"); }
        }
        private int Count
        {
            // GetInt returns 0 when the argument is missing; Name likewise gives null.
            get { return Arguments.GetInt("count"); }
        }

        private int Position
        {
            get { return Arguments.GetInt("position"); }
        }

        public override void OnViewCreated(
            View view, 
            Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // OnCreateView has already found both labels, so they can be filled here from the
            // arguments.
            countLabel.Text = this.Count.ToString();
            nameLabel.Text = Name;
            // Target tiles take the pressed drawable, and behavior tiles take the unpressed one.
            var resource = FrequencyButtonKind == FrequencyButtonKind.Target
                ? Resource.Drawable.incidentalpressed
                : Resource.Drawable.incidentalunpressed;
            view.SetBackgroundResource(resource);
        }

        public override View OnCreateView(
            LayoutInflater inflater, 
            ViewGroup container, 
            Bundle savedInstanceState)
        {
            view =  inflater.Inflate(Resource.Layout.fragment_target_behavior, container, false);
            countLabel = view.FindViewById<TextView>(Resource.Id.count);
            nameLabel = view.FindViewById<TextView>(Resource.Id.selected_name);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed on each resume and removed on each pause, so the handler is attached once
            // while the fragment is in the foreground.
            view.Click += TargetButton_Click;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (view != null)
            {
                view.Click -= TargetButton_Click;
            }
        }

        void TargetButton_Click(object sender, EventArgs e)
        {
            // Target must be set for a target tile and Behavior for any other kind; Student is
            // read on both paths.
            if (FrequencyButtonKind == FrequencyButtonKind.Target)
            {
                var c = new RecordTargetFrequency(
                    Target.TargetId,
                    LocationId,
                    TherapistId,
                    true,
                    Student.TimeZoneOffset);

                CommandLogService.Instance.AddToCommandLog(c, TherapistId, Student.OrganizationId);
                // The tapped target's id is stored as the row to update; a behavior tap stores
                // Guid.Empty instead.
                TeachingService.Instance.TargetUpdateRow = Target.TargetId;
            }
            else
            {
                var c = new RecordBehaviorFrequency(
                    Behavior.Id,
                    LocationId,
                    TherapistId);

                CommandLogService.Instance.AddToCommandLog(c, TherapistId, Student.OrganizationId);
                TeachingService.Instance.TargetUpdateRow = Guid.Empty; 
            }
            
            // The cast throws if this tile is hosted by any other kind of parent fragment.
            var b = (BehaviorScrollFragment)ParentFragment;
            b.Refresh();
            MainApplication.Instance.ResetTimeout();
            TeachingService.Instance.UpdateFrequency();
        }

        public override void OnDestroy()
        {
            // The views are disposed and their fields cleared before the base teardown.
            this.view.NullSafeDispose();
            this.countLabel.NullSafeDispose();
            this.nameLabel.NullSafeDispose();
            this.countLabel = null;
            this.nameLabel = null;
            this.view = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
