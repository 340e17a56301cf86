/*
 * Shows one prompt-code button on the toileting screen. NewInstance stores the button's position
 * and label in the Arguments bundle, and the Label and Position overrides read them back from
 * there. A click passes the position to the parent TargetToiletingFragment, which checks the form
 * and scores the event. The fragment must be hosted as a child of TargetToiletingFragment, because
 * OnViewCreated casts ParentFragment to that type.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    using System;
    using Android.OS;
    using Android.Views;

    public class TargetToiletingButtonFragment : AccuracyButtonFragment
    {
        TargetToiletingFragment parent;

        public TargetToiletingButtonFragment()
        {
        }

        public TargetToiletingButtonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(
            handle, transfer)
        {
        }

        public static TargetToiletingButtonFragment NewInstance(int position, string label)
        {
            var buttonFragment = new TargetToiletingButtonFragment {Arguments = new Bundle()};
            buttonFragment.Arguments.PutInt("position", position);
            buttonFragment.Arguments.PutString("label", label);
            return buttonFragment;
        }

        protected override string Label => Arguments.GetString("label");

        protected override int Position => Arguments.GetInt("position");


        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            parent = (TargetToiletingFragment) ParentFragment;
            checkBox.SetBackgroundResource(Resource.Drawable.border_toileting_accuracy);
        }


        protected override void AccuracyClick(object sender, EventArgs args)
        {
            // Position is the index into the parent's promptCodes array that was given when
            // LoadButtons created this button.
            parent.SaveToiletingData(Position);
        }

        public override void OnDestroy()
        {
            // Clearing the parent reference stops the destroyed child from holding on to the
            // parent fragment.
            parent = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
