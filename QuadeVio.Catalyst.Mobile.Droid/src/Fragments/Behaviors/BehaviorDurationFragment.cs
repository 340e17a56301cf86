/*
 * Shows the current student's duration-type behaviors in a list and refreshes the list
 * periodically while the fragment is resumed. OnCreateView inflates the layout, finds the list and
 * slides the view up into place. OnViewCreated then loads the behaviors, seeds the shared timers
 * from stored start and stop times, and binds the adapter. OnResume subscribes to the teaching
 * service's TimerElapsed event and OnPause unsubscribes. The handler posts a redraw on every tenth
 * tick.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Shared.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
    public class BehaviorDurationFragment : BaseFragment
    {
        private const string PageNameAnalytics = "BehaviorDurationFragment";

        private List<Behavior> behaviors;
        private BehaviorDurationAdapter listAdapter;
        private ListView durationList;
        private int skipCount;
        private bool timerStopped;

        public BehaviorDurationFragment()
        {
        }

        public BehaviorDurationFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var student = TeachingService.Instance.Student;

            // Only behaviors whose data type is Duration are kept. The same list is used by
            // LoadTimerFromDb and by the adapter.
            behaviors = AppSingleton.Repository.GetBehaviors(student.StudentCaseId)
                                .Where(x => x.DataType == ProgressDataType.Duration).ToList();

            // Runs before the adapter is built. Timers already registered in the shared collection
            // are left untouched.
            LoadTimerFromDb();

            listAdapter = new BehaviorDurationAdapter(Activity, behaviors);

            // durationList was set in OnCreateView. It stays null if the layout has no
            // duration_list view, and then no adapter is attached.
            if (durationList != null)
            {
                durationList.Adapter = listAdapter;
            }
        }

        /// <summary>
        /// 700 density-independent units converted to pixels. For example, a density of 2.0 gives
        /// 1400, and a density of 1.5 gives 1050. The cast drops any fraction.
        /// </summary>
        public int AnimationHeight
        {
            get
            {
                return (int)(700 * DeviceSingleton.Instance.DeviceInfo.Density);
            }
        }

        public static BehaviorDurationFragment NewInstance()
        {
            var frag = new BehaviorDurationFragment();
            return frag;
        }

        /// <summary>
        /// Seeds a timer for each behavior whose Id has none yet, using its stored start and stop
        /// times. A timer that already exists keeps its running state when the fragment is
        /// recreated.
        /// </summary>
        private void LoadTimerFromDb()
        {
            if (behaviors != null)
            {
                behaviors.ForEach(x =>
                {
                    if (!AppSingleton.Instance.Timers.Exists(x.Id))
                    {
                        AppSingleton.Instance.Timers.LoadFromDb(x.Id, x.DurationStartTime, x.DurationStopTime);
                    }
                });
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.behavior_duration_fragment, container, false);
            durationList = view.FindViewById<ListView>(Resource.Id.duration_list);

            // The view starts AnimationHeight pixels below its final position and slides up over
            // 500 ms. FillAfter keeps the end position.
            var animation = new TranslateAnimation(0, 0, AnimationHeight, 0);
            animation.Duration = 500;
            animation.FillAfter = true;
            view.StartAnimation(animation);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            timerStopped = false;
            TeachingService.Instance.TimerElapsed += DurationTimerElapsed;
        }

        public override void OnPause()
        {
            base.OnPause();
            timerStopped = true;
            TeachingService.Instance.TimerElapsed -= DurationTimerElapsed;
        }

        /// <summary>
        /// Redraws only every tenth tick, and nothing happens while paused or before the adapter
        /// exists. The redraw goes through RunOnUiThread because adapter changes must happen on the
        /// UI thread.
        /// </summary>
        private void DurationTimerElapsed(object sender, EventArgs e)
        {
            if (Activity == null) return;

            if (timerStopped)
            {
                return;
            }

            if (listAdapter == null)
            {
                return;
            }

            // skipCount moves 0→9 over nine ticks that return early. On the tenth tick it is 9, so
            // the count resets to 0 and the list refreshes.
            if (skipCount < 9)
            {
                skipCount++;
                return;
            }

            if (skipCount >= 9)
            {
                skipCount = 0;
            }

            Activity.RunOnUiThread(() =>
            {
                // OnDestroy may null the adapter between posting this action and running it.
                if (listAdapter == null)
                {
                    return;
                }
                listAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Releases the list and adapter and nulls them. DurationTimerElapsed's null checks then
        /// stop any late ticks.
        /// </summary>
        public override void OnDestroy()
        {
            durationList.NullSafeDispose();
            listAdapter.NullSafeDispose();
            durationList = null;
            listAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
