/*
 * Turns a conditional discrimination trial into buttons, which UpdateTrial builds once per trial
 * in the order of trial.Stimuli. GetView returns the same button for a position every time and
 * ignores convertView. Each button's Selected state therefore survives redraws and decides its
 * background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>One button per stimulus of a conditional discrimination trial, in the trial's order; a tap on one is the grid's item click.</summary>
    public class StimulusAdapter : BaseAdapter<ConditionalDiscriminationStimulus>
    {
        Activity activity;
        ConditionalDiscriminationTrial trial;

        public StimulusAdapter() { }

        public StimulusAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public StimulusAdapter(Activity activity, ConditionalDiscriminationTrial trial)
        {
            this.activity = activity;
            UpdateTrial(trial);
        }

        public List<Button> StimulusButtons { get; private set; }

        public void UpdateTrial(ConditionalDiscriminationTrial trial)
        {
            this.trial = trial;
            StimulusButtons = trial.Stimuli.Select(stimulus =>
            {
                var button = (Button)activity.LayoutInflater.Inflate(Resource.Layout.view_button, null);
                button.Text = stimulus.ToString();
                // The button is not focusable, so a tap falls through to the grid's item click
                // instead of being consumed by the button.
                button.Focusable = false;
                return button;
            }).ToList();
        }

        public override ConditionalDiscriminationStimulus this[int position] => trial.Stimuli[position];

        /// <summary>
        /// Counts the buttons, which match the stimuli as they were when UpdateTrial last ran.
        /// </summary>
        public override int Count => StimulusButtons.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var button = StimulusButtons[position];
            button.SetBackgroundResource(button.Selected ? Resource.Drawable.choiceOption_selected : Resource.Drawable.choiceOption);
            return button;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
