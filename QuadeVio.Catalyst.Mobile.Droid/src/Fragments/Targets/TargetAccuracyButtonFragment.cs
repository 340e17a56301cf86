/*
 * Renders one prompt-code button on the accuracy target screen and passes taps to the parent's
 * scoring strategy. The button's index and caption travel in the fragment arguments. OnViewCreated
 * picks the background from the parent's TargetStrategy, the session mode and the parent's shared
 * ErrorlessIndependent flag, so the parent must set TargetStrategy before this view is created.
 */
using Android.OS;
using Android.Views;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Android.Graphics.Drawables;
using System;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Model;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetAccuracyButtonFragment : AccuracyButtonFragment
    {
        private TargetAccuracyFragment parent;

        public TargetAccuracyButtonFragment()
        {
        }

        public TargetAccuracyButtonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
        {
        }

        /// <summary>
        /// Keeping position and label in the Arguments bundle rather than in fields lets the
        /// framework restore them when it recreates the fragment through the parameterless
        /// constructor.
        /// </summary>
        public static TargetAccuracyButtonFragment NewInstance(int position, string label)
        {
            var frag = new TargetAccuracyButtonFragment();
            var bundle = new Bundle();
            bundle.PutInt("position", position);
            bundle.PutString("label", label);
            frag.Arguments = bundle;

            return frag;
        }

        protected override string Label
        {
            get { return Arguments.GetString("label"); }
        }

        protected override int Position
        {
            get { return Arguments.GetInt("position"); }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            parent = (TargetAccuracyFragment)ParentFragment;

            var sessonMode = TeachingService.Instance.SessionMode;

            // Highlighting applies only in a regular session where the strategy names an
            // independent prompt code; otherwise the button gets the plain rounded background.
            if (parent.TargetStrategy.IndependentPromptCode.HasValue && sessonMode == Enums.SessionKind.Session)
            {
                // The button whose prompt code matches the independent one gets the register
                // background and clears the parent's flag. Other buttons read that flag, so they
                // show disabled or half depending on whether the matching button's view was
                // created before theirs.
                if (parent.TargetStrategy.IndependentPromptCode.Value == parent.TargetStrategy.PromptCodes[Position].PromptCodeId)
                {
                    parent.ErrorlessIndependent = false;
                    checkBox.SetBackgroundResource(Resource.Drawable.rounded_register);
                } else
                {
                    if (parent.ErrorlessIndependent)
                    {
                        checkBox.SetBackgroundResource(Resource.Drawable.button_disabled);
                    } else
                    {
                        checkBox.SetBackgroundResource(Resource.Drawable.button_half);
                    }
                }
            } else
            {
                checkBox.SetBackgroundResource(Resource.Drawable.rounded);
            }
        }

        protected override void AccuracyClick(object sender, EventArgs args)
        {
            // Scoring goes to the parent's strategy by this button's index, the same index into
            // PromptCodes that chose its label.
            parent.TargetStrategy.ScoreTarget(Position);
        }

        public override void OnDestroy()
        {
            parent = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
