/*
 * Horizontal segmented control that shows one button per label, side by side with thin separators,
 * paints one button as selected and raises SegmentSelected on click. The creator passes the parent
 * width to NewInstance and fills the labels before the view exists. OnViewCreated then inflates
 * the buttons, registers them through Add and reapplies the stored selection. Select greys every
 * button and paints the chosen one, and SegmentClick selects the tapped index before raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class SegmentFragment : Fragment
    {
        public SegmentFragment()
        {
        }
        
        public SegmentFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public EventHandler<SegmentSelectedArgs> SegmentSelected { get; set; }
        private int SelectedIndex;
        /// <summary>
        /// Keys must run from 0 to Count - 1, because OnViewCreated looks labels up by loop index
        /// and any gap throws.
        /// </summary>
        private Dictionary<int, string> ButtonLabels = new Dictionary<int, string>();
        private List<View> SeperatorList = new List<View>();
        /// <summary>
        /// Buttons keyed by segment index; RemoveStyles, EnableAll and OnDestroy walk keys 0 to
        /// Count - 1, so they assume the same contiguous keys.
        /// </summary>
        private Dictionary<int, Button> SegmentButtons = new Dictionary<int, Button>();

        public static SegmentFragment NewInstance(int parentWidthPixels)
        {
            var fragment = new SegmentFragment { Arguments = new Bundle() };
            fragment.Arguments.PutInt("pixelwidth", parentWidthPixels);
            return fragment;
        }

        public int? Index { get; set; }

        private int ParentWidth
        {
            // Falls back to 400 pixels when the fragment was not built through NewInstance.
            get { return Arguments.GetInt("pixelwidth", 400); }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            LinearLayout l = (LinearLayout)view;
            if (ButtonLabels.Count == 0) return;
            // Integer division shares the parent width equally and drops any remainder; for
            // example, 1080 pixels over 3 labels gives 360 each.
            var buttonWidth = ParentWidth / ButtonLabels.Count;
            for (int i = 0; i < ButtonLabels.Count; i++)
            {
                LinearLayout.LayoutParams childWidget = new LinearLayout.LayoutParams(
                    buttonWidth,
                    Height);
                LinearLayout.LayoutParams seperatorWidget = new LinearLayout.LayoutParams(2, LinearLayout.LayoutParams.MatchParent);
                // Inflated with no parent, so explicit LayoutParams are passed to AddView for the
                // width and the density-based height.
                Button button = (Button)Activity.LayoutInflater.Inflate(Resource.Layout.segment_button, null);
                button.TextSize = 12;
                View seperator = Activity.LayoutInflater.Inflate(Resource.Layout.seperator, null);

                Add(i, button);
                button.Text = ButtonLabels[i];
                button.Tag = i;
                l.AddView(button, childWidget);
                SeperatorList.Add(seperator);
                // Separators go only between buttons, so three labels get two separators.
                if (i < ButtonLabels.Count - 1)
                {
                    l.AddView(seperator, seperatorWidget);
                }
            }

            // Reapplies a selection made before the view was built, or index 0 when none was made.
            Select(SelectedIndex);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.segment, container, false);
        }

        public void Add(int index, Button button)
        {
            button.Click += SegmentClick;
            button.Tag = index;
            SegmentButtons[index] = button;
        }

        private int Height
        {
            get
            {
                // The height in pixels is chosen by the text name of the density value; any other
                // name gives 50.
                switch (DeviceSingleton.Instance.DeviceInfo.DensityDpi.ToString())
                {
                    case "High":
                        return 70;
                    case "Xhigh":
                        return 100;
                    case "Xxhigh":
                        return 130;
                    case "Xxxhigh":
                        return 160;
                    default:
                        return 50;
                }
            }
        }
        
        public void AddButtonLabels(int key, string label)
        {
            ButtonLabels.Add(key, label);
        }

        /// <summary>
        /// Replaces the whole label map with the caller's dictionary instance instead of merging
        /// into it.
        /// </summary>
        public void AddButtonLabels(Dictionary<int, string> labels)
        {
            ButtonLabels = labels;
        }

        private void RemoveStyles()
        {
            if (SegmentButtons != null)
            {
                for (int i = 0; i < SegmentButtons.Count; i++)
                {
                    Button button = SegmentButtons[i];
                    button.SetBackgroundColor(Color.ParseColor("#e3dfdf"));
                    button.SetTextColor(Color.Black);
                }
            }
        }

        public void EnableAll(bool enable)
        {
            for (int i = 0; i < SegmentButtons.Count; i++)
            {
                Enable(i, enable);
            }
        }

        /// <summary>
        /// Unlike Add, this neither sets the Tag nor attaches SegmentClick.
        /// </summary>
        public void Update(int index, Button button)
        {
            SegmentButtons[index] = button;
        }

        public void Enable(int index, bool enable)
        {
            var button = SegmentButtons[index];
            if (button != null)
            {
                button.Enabled = enable;
                if (!enable)
                {
                    button.Alpha = 0.5F;
                }
                else
                {
                    button.Alpha = 1F;
                }
            }
        }

        public void Select(int index)
        {

            SelectedIndex = index;
            RemoveStyles();
            // When the index is past the last button, the bound check skips the styling and leaves
            // every button grey; SelectedIndex is still stored.
            if (SegmentButtons != null && SegmentButtons.Count > index)
            {
                Button button = SegmentButtons[index];
                if (button != null)
                { 
                    button.SetBackgroundResource(Resource.Drawable.selectedsegment);
                    button.SetTextColor(Color.White);
                }
            }
        }

        public void Select(string label)
        {
            if (!ButtonLabels.Any(x => x.Value == label)) return;
            // If labels repeat, the first match in the dictionary's enumeration order wins; an
            // unknown label has already returned above, leaving the selection unchanged.
            var index = ButtonLabels.Where(x => x.Value == label).FirstOrDefault().Key;
            Select(index);            
        }

        private void SegmentClick(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // The Tag set in Add carries the segment index back, so the handler needs no lookup.
            int position = (int)button.Tag;
            Select(position);
            SegmentSelectedArgs args = new SegmentSelectedArgs(position, button.Text);
            SegmentSelected?.Invoke(this, args);
            
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            // Each button's Click handler is detached and the button disposed before the base
            // teardown.
            if (SegmentButtons != null)
            {
                for (var i = 0; i < SegmentButtons.Count; i++)
                {
                    Button button = SegmentButtons[i];
                    button.Click -= SegmentClick;
                    button.NullSafeDispose();
                    button = null;
                }
            }
            base.OnDestroy();
            Dispose();
        }


    }
}
