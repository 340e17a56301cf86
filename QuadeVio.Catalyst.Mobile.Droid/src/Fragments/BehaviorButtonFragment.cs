/*
 * Shows a single button labeled with a name passed through the fragment arguments and, when
 * tapped, opens the behavior dialog in the host activity. OnCreateView inflates the layout and
 * caches the label, OnViewCreated fills in the text and background, and the click handler is
 * attached only between OnResume and OnPause.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.Model;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class BehaviorButtonFragment : Fragment
    {
        private TextView nameLabel;
        private View view;

        public BehaviorButtonFragment()
        {
        }

        public BehaviorButtonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Only name is written to the arguments, under the "name" key that Name reads back;
        /// keeping it in the bundle lets Android restore it when the fragment is recreated.
        /// </summary>
        public static BehaviorButtonFragment NewInstance(int position, string name, int count)
        {
            var fragment = new BehaviorButtonFragment { Arguments = new Bundle() };
            fragment.Arguments.PutString("name", name);
            return fragment;
        }

        private string Name => Arguments.GetString("name", null);

        public FrequencyButtonKind FrequencyButtonKind { get; set; }

        public Target Target { get; set; }
        public Behavior Behavior { get; set; }

        public Student Student { get; set; }

        public Guid? LocationId { get; set; }

        public Guid TherapistId { get; set; }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            nameLabel.Text = Name;
            nameLabel.SetTextColor(Color.White);
            var buttonId = Resource.Drawable.span_one_row_two_column;

            view.SetBackgroundResource(buttonId);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.TargetButtonFragment, container, false);

            nameLabel = view.FindViewById<TextView>(Resource.Id.nameLabel);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
            // across repeated pause and resume cycles.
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

        private void TargetButton_Click(object sender, EventArgs e)
        {
            // The cast requires the host to be a TeachingActivity; any other activity makes it
            // throw InvalidCastException.
            var behaviorFragment = BehaviorDialog.NewInstance();
            ((TeachingActivity)Activity).LoadFragment(behaviorFragment, false, 0, true, "behavior");
            MainApplication.Instance.ResetTimeout();
        }

        public override void OnDestroy()
        {
            // The native views are disposed and the fields cleared, base.OnDestroy runs, and only
            // then does the fragment dispose its own managed wrapper.
            view.NullSafeDispose();
            nameLabel.NullSafeDispose();
            nameLabel = null;
            view = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
