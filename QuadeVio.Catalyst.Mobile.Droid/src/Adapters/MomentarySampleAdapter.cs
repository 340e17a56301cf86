/*
 * Shows behaviors for momentary sampling, each row with a plus and a minus button that together
 * set a three-state IsExibitingBehavior on the behavior object: unset, exhibiting or not
 * exhibiting. A tap reads the position from the button's Tag, changes that behavior in the shared
 * Behaviors list and rebinds only that row through the ListView. Buttons are kept in a dictionary
 * so Dispose can detach their handlers, and hideScoring hides both buttons and disables row
 * clicks.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using System;
using System.Collections.Generic;
using Android.Runtime;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class MomentarySampleAdapter : BaseAdapter<Behavior>
    {
        /// <summary>
        /// Minus buttons are stored under their position and plus buttons under position + 1000, so
        /// position 3 uses keys 3 and 1003; the two stay apart only while there are fewer than 1000
        /// rows.
        /// </summary>
        Dictionary<int, Button> buttons;
        /// <summary>
        /// These hold the buttons of whichever row was bound last, not of a particular row.
        /// </summary>
        private Button btnMinus;
        private Button btnPlus;
        private Activity context;
        private bool hideScoring;
        private ListView momentaryListView;

        public IList<Behavior> Behaviors { get; private set; }

        public override Behavior this[int position] => Behaviors[position];
        public override int Count => Behaviors.Count;
        public MomentarySampleAdapter()
        {
        }

        public MomentarySampleAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public MomentarySampleAdapter(Activity context, IList<Behavior> behaviors, ListView momentaryListView, bool hideScoring = false)
        {
            this.context = context;
            Behaviors = behaviors;
            this.momentaryListView = momentaryListView;
            buttons = new Dictionary<int, Button>();
            this.hideScoring = hideScoring;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override bool IsEnabled(int position)
        {
            // With scoring hidden, rows report disabled so the list does not treat them as
            // clickable.
            return !hideScoring && base.IsEnabled(position);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.momentary_sampling_item, parent, false);
            btnPlus = view.FindViewById<Button>(Resource.Id.plusImageView);
            btnMinus = view.FindViewById<Button>(Resource.Id.minusImageView);

            Behavior behavior = Behaviors[position];

            // hideScoring is set only by the constructor, so once hidden the buttons are never
            // made visible again here.
            if (hideScoring)
            {
                btnPlus.Visibility = ViewStates.Gone;
                btnMinus.Visibility = ViewStates.Gone;
            }
            
            btnPlus.Tag = position;
            // Removing before adding keeps a recycled button at exactly one handler, however many
            // times it is rebound.
            btnPlus.Click -= BtnPlusClick;
            btnPlus.Click += BtnPlusClick;

            btnMinus.Tag = position;
            btnMinus.Click -= BtnMinusClick;
            btnMinus.Click += BtnMinusClick;

            // Both keys are added or both replaced together, so checking the plus key is enough;
            // replacing keeps the latest button bound to each position.
            if (!buttons.ContainsKey(position + 1000))
            {
                buttons.Add(position + 1000, btnPlus);
                buttons.Add(position, btnMinus);
            }
            else
            {
                buttons[position + 1000] = btnPlus;
                buttons[position] = btnMinus;
            }

            // Unset shows both buttons plain, true highlights plus, false shows the red minus.
            if (!behavior.IsExibitingBehavior.HasValue)
            {
                btnPlus.SetBackgroundResource(Resource.Drawable.button_plus);
                btnMinus.SetBackgroundResource(Resource.Drawable.button_unchecked);
            }
            else if (behavior.IsExibitingBehavior.Value)
            {
                btnPlus.SetBackgroundResource(Resource.Drawable.button_plus_selected);
                btnMinus.SetBackgroundResource(Resource.Drawable.button_unchecked);
            }
            else if (!behavior.IsExibitingBehavior.Value)
            {
                btnPlus.SetBackgroundResource(Resource.Drawable.button_plus);
                btnMinus.SetBackgroundResource(Resource.Drawable.button_unchecked_red);
            }

            TextView label = view.FindViewById<TextView>(Resource.Id.behaviorLabel);
            TextView definition = view.FindViewById<TextView>(Resource.Id.behaviorDefinitonLabel);

            label.Text = behavior.Name;
            definition.Text = behavior.Definition;

            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (buttons != null)
                {
                    // Keys are checked from 0 to Count - 1; since each position contributes two
                    // entries, this range reaches every position's minus key and its plus key at i
                    // + 1000.
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        if (buttons.ContainsKey(i))
                        {
                            Button button = buttons[i];
                            button.Click -= BtnMinusClick;
                            button.NullSafeDispose();
                            button = null;
                        }

                        if (buttons.ContainsKey(i + 1000))
                        {
                            Button button = buttons[i + 1000];
                            button.Click -= BtnPlusClick;
                            button.NullSafeDispose();
                            button = null;
                        }
                    }

                    buttons = null;
                }

                btnMinus.NullSafeDispose();
                btnPlus.NullSafeDispose();
                momentaryListView.NullSafeDispose();

                Behaviors = null;
                btnMinus = null;
                btnPlus = null;
                momentaryListView = null;
                context = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// ListView children are indexed from the first visible row, so the child for position is
        /// position minus FirstVisiblePosition; GetView then rebinds that view in place.
        /// </summary>
        private void UpdateItemAtPosition(int position)
        {
            int visiblePosition = momentaryListView.FirstVisiblePosition;
            View view = momentaryListView.GetChildAt(position - visiblePosition);
            momentaryListView.Adapter.GetView(position, view, momentaryListView);
        }

        private void BtnPlusClick(object sender, EventArgs e)
        {
            var sendingButton = (Button)sender;
            var position = (int)sendingButton.Tag;

            // Tapping plus on a behavior already marked as exhibiting clears it back to unset;
            // from unset or false it sets true. BtnMinusClick mirrors this with false.
            if (Behaviors[position].IsExibitingBehavior == true)
            {
                Behaviors[position].IsExibitingBehavior = null;
            }
            else
            {
                Behaviors[position].IsExibitingBehavior = true;
            }

            UpdateItemAtPosition(position);
        }

        private void BtnMinusClick(object sender, EventArgs e)
        {
            var sendingButton = (Button)sender;
            var position = (int)sendingButton.Tag;

            if (Behaviors[position].IsExibitingBehavior == false)
            {
                Behaviors[position].IsExibitingBehavior = null;
            }
            else
            {
                Behaviors[position].IsExibitingBehavior = false;
            }

            UpdateItemAtPosition(position);
        }
    }
}
