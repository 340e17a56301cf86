/*
 * Shows one card button per item of a multi-choice preference trial in a horizontal row and
 * reports the card the user taps. Refresh takes the data, rebuilds a holder frame and a child
 * button fragment for each item, and resets any earlier selection. If Refresh is called before
 * OnViewCreated, it only stores the data, and OnViewCreated replays it once the collections exist.
 * The fragments dictionary and Items share the same indexes, so HandleSelection can map a tapped
 * view back to its item and raise OnSelected. Animate slides the row left by a distance that
 * Refresh computes from the item count.
 */
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class MultiChoiceScrollerFragment : ChildComposedFragment
    {


        /// <summary>
        /// The empty handler lets HandleSelection raise the event even when no one has subscribed.
        /// </summary>
        public event ActionViewEventHandler OnSelected =
            (obj, args) => { };

        /// <summary>
        /// Enable sets this to true and Reset sets it to false, and Refresh calls Reset on every
        /// rebuild.
        /// </summary>
        public bool Enabled;
        /// <summary>
        /// The keys are item indexes 0 to n-1, so the index loops here line up with Items.
        /// </summary>
        Dictionary<int, MultiChoiceCardButton> fragments;
        LinearLayout buttonContainer;

        MultiChoiceCardButton previousBtn;

        /// <summary>
        /// These sizes are in density-independent units, and Refresh scales each one by the device
        /// density. At density 2 a card is 400 by 246 pixels, with a 30-pixel right margin.
        /// </summary>
        int widthPixels = 200;
        int heightPixels = 123;
        int marginPixels = 15;
        /// <summary>
        /// Animate uses these defaults only until Refresh replaces both with the value from
        /// ScrollBy.
        /// </summary>
        float scrollBy = 1000;
        long duration = 3000;

        /// <summary>
        /// The holder frames are kept so the next Refresh can remove them from buttonContainer and
        /// OnDestroy can dispose them.
        /// </summary>
        List<FrameLayout> buttonFrames;

        /// <summary>
        /// This stays false until OnViewCreated has created the collections.
        /// </summary>
        bool canRefresh = false;

        IData multiChoiceData;

        public PreferenceItemViewModel SelectedItem { get; private set; }

        public PreferenceItemViewModel[] Items { get; private set; }

        public MultiChoiceScrollerFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public MultiChoiceScrollerFragment()
        {
        }

        public static MultiChoiceScrollerFragment NewInstance()
        {
            var fragment = new MultiChoiceScrollerFragment { };
            return fragment;
        }


        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            buttonFrames = new List<FrameLayout>();
            fragments = new Dictionary<int, MultiChoiceCardButton>();
            canRefresh = true;
            // The first presentation may come before this view exists.
            if (multiChoiceData != null) Refresh(multiChoiceData);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Init views, etc.
            var view = inflater.Inflate(Resource.Layout.fragment_choice_scroller, container, false);
            buttonContainer = view.FindViewById<LinearLayout>(Resource.Id.options_layout);

            return view;
        }


        public void Enable()
        {
            // The loop assumes the keys 0 to Count-1 that Refresh adds, and it enables each
            // button's view.
            for (int i = 0; i < fragments.Count; i++)
            {
                fragments[i].View.Enabled = true;
            }
            Enabled = true;
        }

        public void Animate()
        {
            var finalScrollBy = scrollBy;

            // The whole button row moves left by scrollBy pixels over duration milliseconds, with
            // no vertical movement. With three or fewer items both values are zero, so the row
            // does not move.
            TranslateAnimation animation = new TranslateAnimation(
                0f,
                0f - finalScrollBy,
                0f,
                0f);

            animation.Duration = duration;

            if (buttonContainer != null)
            {
                buttonContainer.StartAnimation(animation);
            }
        }


        /// <summary>
        /// Clears the selection and destroys every child button fragment. Items must already be
        /// set; Refresh assigns it before calling this method.
        /// </summary>
        public void Reset()
        {
            SelectedItem = null;
            Enabled = false;

            foreach (var item in Items)
            {
                item.Selected = false;
            }


            for (int i = 0; i < fragments.Count; i++)
            {
                DestroyChildFragment(fragments[i]);
            }

            fragments = new Dictionary<int, MultiChoiceCardButton>();
        }

        /// <summary>
        /// Returns zero for three or fewer buttons. Otherwise it allows 125 units per button,
        /// scaled by density: 5 buttons at density 2 gives 5 * 125 * 2 = 1250.
        /// </summary>
        public float ScrollBy(int totalButtons)
        {
            if (totalButtons <= 3)
            {
                return 0f;
            }

            return (totalButtons * 125) * (DeviceSingleton.Instance.DeviceInfo.Density);
        }

        public void Refresh(IData data)
        {
            // The data is stored before the canRefresh check so that OnViewCreated can replay a
            // call that arrived before the view existed.
            multiChoiceData = data;

            if (canRefresh)
            {
                var multiItem = data as MultiItem;

                if (multiItem == null)
                {
                    throw new InvalidCastException((string.Format("expected data type {0}", typeof(MultiItem))));
                }

                Items = multiItem.Items();

                scrollBy = ScrollBy(Items.Length);
                // The duration in milliseconds equals the distance in pixels, so the row moves one
                // pixel per millisecond: 1250 pixels takes 1250 ms.
                duration = (long)scrollBy;

                var finalWidthPixels = (int)(widthPixels * DeviceSingleton.Instance.DeviceInfo.Density);
                var finalHeightPixels = (int)(heightPixels * DeviceSingleton.Instance.DeviceInfo.Density);
                var finalMarginPixels = (int)(marginPixels * DeviceSingleton.Instance.DeviceInfo.Density);

                // Reset runs after Items is replaced, so it clears Selected on the new items while
                // destroying the buttons built from the previous data.
                Reset();

                // The frames from the last build are detached before new ones are inflated.
                foreach (var b in buttonFrames)
                {
                    buttonContainer.RemoveView(b);
                }
                buttonFrames.Clear();

                for (int i = 0; i < Items.Length; i++)
                {

                    FrameLayout frameLayout = (FrameLayout)Activity.LayoutInflater.Inflate(Resource.Layout.fragment_choice_button_holder, null);

                    // Frame ids run from 1 to n. The button for item i loads into the frame with
                    // id i+1 under the tag "buttontag" followed by i.
                    frameLayout.Id = i + 1;
                    buttonFrames.Add(frameLayout);

                    LinearLayout.LayoutParams frameParams = new LinearLayout.LayoutParams(finalWidthPixels, finalHeightPixels);
                    frameParams.SetMargins(0, 0, finalMarginPixels, 0);
                    buttonContainer.AddView(frameLayout, frameParams);

                    var frag = MultiChoiceCardButton.NewInstance(Items[i].Name);

                    // HandleSelection receives the button's view as sender and finds the matching
                    // button by reference.
                    frag.SetCallBack(HandleSelection);

                    LoadChildFragment(frag, frameLayout.Id, "buttontag" + i.ToString());
                    fragments.Add(i, frag);

                }
            }
        }


        void HandleSelection(object sender, EventArgs args)
        {
            // Each pass marks only the button whose view sent the click as selected, along with
            // its item, and clears every other button and item. OnSelected then fires with the
            // matching item and a Completed status.
            for (var i = 0; i < fragments.Count; i++)
            {
                if (previousBtn != null)
                {
                    previousBtn.ResetBackground();
                }

                var btnFrag = fragments[i];

                if (btnFrag.View == sender)
                {
                    previousBtn = btnFrag;
                    btnFrag.View.Selected = true;
                    Items[i].Selected = true;
                    SelectedItem = Items[i];

                    OnSelected(this, new ActionViewEventArgs(Items[i], InteractionStatus.Completed));
                }
                else
                {
                    btnFrag.View.Selected = false;
                    Items[i].Selected = false;
                }
            } //for (var i = 0; i < fragments.Count; i++), 
        } //void HandleSelection(object sender, EventArgs args), 


        public override void OnDestroy()
        {
            // The holder frames and the container are disposed and released before the base
            // teardown runs.
            foreach (var b in buttonFrames)
            {
                b.NullSafeDispose();
            }

            buttonContainer.NullSafeDispose();
            buttonContainer = null;

            base.OnDestroy();
            Dispose();
        } //public override void OnDestroy(), 
    }
} //end of namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
