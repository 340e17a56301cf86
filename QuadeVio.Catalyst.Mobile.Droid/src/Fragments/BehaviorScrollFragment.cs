/*
 * Builds a horizontally scrolling strip of counter buttons, one child fragment per target and per
 * behavior, from the teaching session's menu data, and keeps their counts current. OnCreateView
 * inflates the strip and slides it in, OnViewCreated creates every button through LoadButtons, and
 * Refresh, run on each resume, reloads each item from the repository and writes its frequency
 * count. Two dictionaries keyed by the same sequential index tie each button fragment to the frame
 * that hosts it, and both Refresh and OnDestroy walk them.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Helpers;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.Model;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class BehaviorScrollFragment : ChildComposedFragment
    {
        private LinearLayout behaviorContent;
        private HorizontalScrollView behaviorScroll;
        /// <summary>
        /// Button fragments by sequential index; frameViews uses the same keys for the frame
        /// hosting each one.
        /// </summary>
        private Dictionary<int, TargetBehaviorFragment> buttonFragments;
        private Dictionary<int, View> frameViews;
        private Button allBehaviorsButton;

        public BehaviorScrollFragment()
        {
        }

        public BehaviorScrollFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static BehaviorScrollFragment NewInstance()
        {
            var fragment = new BehaviorScrollFragment();
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var student = TeachingService.Instance.Student;

            var menuData = TeachingService.Instance.GetScrollingMenuData();

            // default(Guid) becomes a non-null Guid? holding the default value, so no button
            // receives a null location id.
            LoadButtons(menuData.Targets, menuData.FrequenceBehaviors, default(Guid), menuData.UserId, student);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.BehaviorScrollFragment, container, false);

            behaviorContent = view.FindViewById<LinearLayout>(Resource.Id.behaviorContent);
            behaviorScroll = view.FindViewById<HorizontalScrollView>(Resource.Id.behaviorScroll);

            // FillViewport stretches the content to the scroll view's width when the buttons are
            // narrower than the screen.
            behaviorScroll.HorizontalScrollBarEnabled = false;
            behaviorScroll.FillViewport = true;

            allBehaviorsButton = view.FindViewById<Button>(Resource.Id.allBehaviorsButton);
            // The all-behaviors button is shown on tablets only; Refresh repeats this check.
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                allBehaviorsButton.Visibility = ViewStates.Gone;
            }

            // The view starts two screen widths to the right and slides into place over 500 ms,
            // and FillAfter keeps it at the end position; on a 1080-pixel-wide screen it starts
            // 2160 pixels off.
            var width = DeviceSingleton.Instance.DeviceInfo.WidthPixels * 2;
            var animation = new TranslateAnimation(width, 0, 0, 0);

            animation.Duration = 500;
            animation.FillAfter = true;
            view.StartAnimation(animation);

            return view;
        }

        /// <summary>
        /// Creates one hosting frame and one button fragment for each item the menu builder yields,
        /// targets through the first callback and behaviors through the second. iterator is shared
        /// by both callbacks, so keys run 0, 1, 2 and so on across targets and behaviors alike, in
        /// whatever order BuildMenu invokes them.
        /// </summary>
        private void LoadButtons(IList<Target> targets, IList<Behavior> behaviors, Guid? locationId,
            Guid therapistId, Student student)
        {
            int iterator = 0;
            var density = DeviceSingleton.Instance.DeviceInfo.Density;

            // Both maps are rebuilt from scratch, so a second call starts the keys again at 0.
            buttonFragments = new Dictionary<int, TargetBehaviorFragment>();
            frameViews = new Dictionary<int, View>();

            TallyButtonMenuBuilder.BuildMenu(targets, behaviors, target =>
            {
                // An index that already holds a button is skipped, but iterator still advances so
                // the next item gets a fresh key.
                if (!buttonFragments.ContainsKey(iterator))
                {
                    var layoutInflater = Activity.LayoutInflater;
                    var frame = (FrameLayout)layoutInflater.Inflate(Resource.Layout.SpanOneRowTwoColListItem, null);
                    // The frame id is the index plus one, so the first frame gets id 1;
                    // LoadChildFragment uses this id as the container for the child fragment.
                    frame.Id = iterator + 1;

                    // The column width in dp comes from the text of the layout's spans TextView
                    // and is scaled by density to pixels; text "150" at density 2.0 gives 300
                    // pixels. Non-numeric text makes int.Parse throw.
                    int actualButtonColumnWidth = int.Parse(frame.FindViewById<TextView>(Resource.Id.spans).Text);
                    actualButtonColumnWidth = (int)(actualButtonColumnWidth * density);

                    var frameParams = new LinearLayout.LayoutParams(actualButtonColumnWidth, LinearLayout.LayoutParams.WrapContent);

                    frameParams.SetMargins(0, 0, 15, 0);
                    behaviorContent.AddView(frame, frameParams);

                    frameViews.Add(iterator, frame);

                    var targetButton = TargetBehaviorFragment.NewInstance(iterator, target.Name, 0);
                    targetButton.Target = target;
                    targetButton.FrequencyButtonKind = FrequencyButtonKind.Target;
                    targetButton.Student = student;
                    targetButton.LocationId = locationId;
                    targetButton.TherapistId = therapistId;
                    // The tag embeds the index, so each child fragment has a distinct tag within
                    // the child fragment manager.
                    LoadChildFragment(targetButton, frame.Id, @"targetbuttontag" + iterator);
                    buttonFragments.Add(iterator, targetButton);
                }

                iterator++;
            }, behavior =>
            {
                if (!buttonFragments.ContainsKey(iterator))
                {
                    var layoutInflater = Activity.LayoutInflater;
                    var frame = (FrameLayout)layoutInflater.Inflate(Resource.Layout.SpanOneRowTwoColListItem, null);
                    frame.Id = iterator + 1;

                    int actualButtonColumnWidth = int.Parse(frame.FindViewById<TextView>(Resource.Id.spans).Text);
                    actualButtonColumnWidth = (int)(actualButtonColumnWidth * density);

                    var frameParams = new LinearLayout.LayoutParams(actualButtonColumnWidth, LinearLayout.LayoutParams.WrapContent);

                    frameParams.SetMargins(0, 0, 15, 0);
                    behaviorContent.AddView(frame, frameParams);

                    frameViews.Add(iterator, frame);

                    var behaviorButton = TargetBehaviorFragment.NewInstance(iterator, behavior.Name, 0);
                    behaviorButton.Behavior = behavior;
                    behaviorButton.Student = student;
                    behaviorButton.LocationId = locationId;
                    behaviorButton.TherapistId = therapistId;
                    behaviorButton.FrequencyButtonKind = FrequencyButtonKind.Behavior;
                    LoadChildFragment(behaviorButton, frame.Id, @"behaviorbuttontag" + iterator);
                    buttonFragments.Add(iterator, behaviorButton);
                }

                iterator++;
            });
        }
        public override void OnResume()
        {
            base.OnResume();
            allBehaviorsButton.Click += BehaviorsClick;
            Refresh();
        }
        public override void OnPause()
        {
            base.OnPause();
            allBehaviorsButton.Click -= BehaviorsClick;
        }
        /// <summary>
        /// Re-reads each button's item from the repository and updates its count label, hiding
        /// duration items whose timer is not running. LoadButtons must already have run, and each
        /// child fragment's view must exist, because btnFragment.View is read.
        /// </summary>
        public void Refresh()
        {
            int i = 0;
            var allbtn = View.FindViewById<Button>(Resource.Id.allBehaviorsButton);

            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                allbtn.Visibility = ViewStates.Gone;
            }

            foreach (var key in buttonFragments.Keys)
            {
                var btnFragment = buttonFragments[key];
                var frameView = frameViews[key];


                // A duration target is visible only while a timer keyed by its TargetId runs; a
                // hidden one is skipped, so it is not reloaded and its label keeps its old value.
                if (btnFragment.FrequencyButtonKind == FrequencyButtonKind.Target && btnFragment.Target.TargetKind == (int)Enums.TargetKind.Duration)
                {
                    if (AppSingleton.Instance.Timers.IsTimerRunning(btnFragment.Target.TargetId))
                    {
                        frameView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        frameView.Visibility = ViewStates.Gone;
                        continue;
                    }
                }

                // Behavior timers are keyed by StudentCaseId rather than by the behavior's own Id.
                if (btnFragment.FrequencyButtonKind == FrequencyButtonKind.Behavior && btnFragment.Behavior.DataType == DataType.Duration)
                {
                    if (AppSingleton.Instance.Timers.IsTimerRunning(btnFragment.Behavior.StudentCaseId))
                    {
                        frameView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        frameView.Visibility = ViewStates.Gone;
                        continue;
                    }
                }

                // The dictionary entry and btnFragment are the same object, so the label below
                // reads the entity just loaded from the session.
                if (btnFragment.FrequencyButtonKind == FrequencyButtonKind.Target)
                {
                    buttonFragments[key].Target = AppSingleton.Repository.Session.Load<Target>(btnFragment.Target.TargetId);
                }
                else
                {
                    buttonFragments[key].Behavior = AppSingleton.Repository.Session.Load<Domain.Behavior>(btnFragment.Behavior.Id);
                }

                if (btnFragment.FrequencyButtonKind == FrequencyButtonKind.Target)
                {
                    btnFragment.View.FindViewById<TextView>(Resource.Id.resultCountLabel).Text =
                        buttonFragments[key].Target.FrequencyCount.ToString();
                }
                else
                {
                    btnFragment.View.FindViewById<TextView>(Resource.Id.resultCountLabel).Text =
                        buttonFragments[key].Behavior.FrequencyCount.ToString();
                }

                i++;
            }
        }
        private void BehaviorsClick(object sender, EventArgs e)
        {
            var behaviorDialog = BehaviorDialog.NewInstance();

            ((TeachingActivity)Activity).LoadFragment(behaviorDialog, false, 0, true, "behavior");
        }
        /// <summary>
        /// Frames are read by index from 0 to Count - 1, which matches the keys because LoadButtons
        /// assigns them contiguously from 0.
        /// </summary>
        public override void OnDestroy()
        {
            if (frameViews != null)
            {
                for (int i = 0; i < frameViews.Count; i++)
                {
                    View view = frameViews[i];
                    view.NullSafeDispose();
                    view = null;
                }
            }
            behaviorContent.NullSafeDispose();
            behaviorScroll.NullSafeDispose();
            allBehaviorsButton.NullSafeDispose();
            allBehaviorsButton = null;
            behaviorContent = null;
            behaviorScroll = null;
            // The base teardown runs after the views are released, and the fragment disposes its
            // own wrapper last.
            base.OnDestroy();
            Dispose();
        }
    }
}
