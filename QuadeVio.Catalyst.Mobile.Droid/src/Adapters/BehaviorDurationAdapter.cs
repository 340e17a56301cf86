/*
 * Shows one duration-timing row per behavior, with the elapsed time as mm:ss and start, stop, save
 * and cancel buttons. Timing state lives in AppSingleton.Instance.Timers, keyed by behavior Id,
 * and each draw reads it to decide which buttons are visible. All rows share the button handlers,
 * and each handler finds its behavior through the button's tag, which holds the row position. Each
 * handler changes the timer, redraws the list and adds a matching command to the command log with
 * the current user's portal and organization ids.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class BehaviorDurationAdapter : BaseAdapter<Behavior>
    {
        private List<Behavior> behaviors;
        private Activity context;
        /// <summary>
        /// The current user and student are captured once at construction. Every logged command
        /// uses the user's ids, and the save command also uses the student's time zone offset.
        /// </summary>
        private User user;
        private Student student;
        /// <summary>
        /// Holds each newly inflated cell under the position it was inflated for, so Dispose can
        /// unhook its buttons.
        /// </summary>
        private Dictionary<int, View> cells = new Dictionary<int, View>(); //Cache of View holders.

        public BehaviorDurationAdapter() { }

        public BehaviorDurationAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public BehaviorDurationAdapter(Activity context, List<Behavior> behaviors) : base()
        {
            this.context = context;
            user = TeachingService.Instance.User;
            student = TeachingService.Instance.Student;
            this.behaviors = behaviors;
        }

        public override Behavior this[int position]
        {
            get
            {
                return this.behaviors[position];
            }
        }

        public override int Count
        {
            get
            {
                return this.behaviors.Count;
            }
        }

        /// <summary>
        /// Ids are the row positions.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Subscribes the handler and stores the row position in the tag. Clearing
        /// TransformationMethod turns off the button's default text transformation, such as all
        /// caps.
        /// </summary>
        private void SetButton(View cell, int resourceId, int tag, EventHandler callback)
        {
            var btn = cell.FindViewById<Button>(resourceId);
            if (btn != null)
            {
                btn.Click += callback;
                btn.Tag = tag;
                btn.TransformationMethod = null;
            }
        }

        /// <summary>
        /// Rebinds a recycled cell's button only when its tag holds a different position: the
        /// handler is removed and SetButton adds it back with the new tag, so each button keeps one
        /// subscription. For example, a cell first drawn for position 0 and reused for position 5
        /// has tag 0, so it is rebound to 5; if it is reused for 5 again, it is left alone.
        /// </summary>
        private void ResetButton(View cell, int resourceId, int tag, EventHandler callback)
        {
            var btn = cell.FindViewById<Button>(resourceId);
            if (btn != null)
            {
                if (tag != (int)btn.Tag)
                {
                    btn.Click -= callback;
                    SetButton(cell, resourceId, tag, callback);
                }
            }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.record_behaviors_time_cell, parent, false);
                // A new cell always gets its buttons, also when the list asks again for a position without a cell to reuse.
                SetButton(view, Resource.Id.btn_start, position, cell_Started);
                SetButton(view, Resource.Id.btn_cancel, position, cell_Canceled);
                SetButton(view, Resource.Id.btn_save, position, cell_Saved);
                SetButton(view, Resource.Id.btn_stop, position, cell_stopped);
                cells[position] = view;
            }
            else
            {
                ResetButton(view, Resource.Id.btn_start, position, cell_Started);
                ResetButton(view, Resource.Id.btn_cancel, position, cell_Canceled);
                ResetButton(view, Resource.Id.btn_save, position, cell_Saved);
                ResetButton(view, Resource.Id.btn_stop, position, cell_stopped);
            }

            var behavior = behaviors[position];
            view.FindViewById<TextView>(Resource.Id.behavior_name).Text = behavior.Name;
            view.FindViewById<TextView>(Resource.Id.behavior_definition).Text = behavior.Definition;

            // Timer state is read fresh on every draw, so NotifyDataSetChanged after a button
            // press updates both the time and the visible buttons.
            var seconds = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(behavior.Id);
            var running = AppSingleton.Instance.Timers.IsTimerRunning(behavior.Id);
            var stopped = AppSingleton.Instance.Timers.IsTimerStopped(behavior.Id);

            // Splits the total into minutes and seconds, each padded to two digits. For example,
            // 125 seconds gives 2 and 5, shown as 02:05. PadLeft only adds digits, so 6000 seconds
            // shows as 100:00.
            var minutes = Math.Floor(seconds / (double)60);
            var newSeconds = (seconds % (double)60);
            var timeText = $"{minutes.ToString().PadLeft(2, '0')}:{newSeconds.ToString().PadLeft(2, '0')}";

            view.FindViewById<TextView>(Resource.Id.tally_time).Text = timeText;

            // A running timer offers stop and cancel, and a stopped timer offers save and cancel;
            // in every other state only start is shown.
            if (running)
            {
                view.FindViewById<Button>(Resource.Id.btn_start).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.btn_save).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.btn_cancel).Visibility = ViewStates.Visible;
                view.FindViewById<Button>(Resource.Id.btn_stop).Visibility = ViewStates.Visible;
            }
            else if (!running && stopped)
            {
                view.FindViewById<Button>(Resource.Id.btn_cancel).Visibility = ViewStates.Visible;
                view.FindViewById<Button>(Resource.Id.btn_save).Visibility = ViewStates.Visible;
                view.FindViewById<Button>(Resource.Id.btn_start).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.btn_stop).Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById<Button>(Resource.Id.btn_start).Visibility = ViewStates.Visible;
                view.FindViewById<Button>(Resource.Id.btn_save).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.btn_cancel).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.btn_stop).Visibility = ViewStates.Gone;
            }
            return view;
        }

        /// <summary>
        /// Unhooks the four handlers from every recorded cell and disposes the cell, then drops the
        /// list, activity and cache references.
        /// </summary>
        protected override
       void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (this.cells != null)
            {
                foreach (var position in this.cells.Keys)
                {
                    var cell = cells[position];
                    cell.FindViewById<Button>(Resource.Id.btn_start).Click -= cell_Started;
                    cell.FindViewById<Button>(Resource.Id.btn_cancel).Click -= cell_Canceled;
                    cell.FindViewById<Button>(Resource.Id.btn_stop).Click -= cell_stopped;
                    cell.FindViewById<Button>(Resource.Id.btn_save).Click -= cell_Saved;
                    cell.NullSafeDispose();
                    cell = null;
                }

                this.cells = null;

            }

            this.behaviors = null;
            this.context = null;

            this.cells = null;
        }

        #region Callbacks

        /// <summary>
        /// The duration command is built from the elapsed seconds before ClearTimer runs, so the
        /// logged value is the one the row showed. The ClearDurationTimer command is logged after
        /// the timer has been cleared locally.
        /// </summary>
        private void cell_Saved(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var position = (int)btn.Tag;
            var behavior = behaviors[position];
            var seconds = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(behavior.Id);
            var command = new RecordBehaviorDuration(behavior.Id, user.PortalUserId, Guid.Empty, seconds, student.TimeZoneOffset);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);

            AppSingleton.Instance.Timers.ClearTimer(behavior.Id);
            NotifyDataSetChanged();

            var clear = new ClearDurationTimer(behavior.Id);
            CommandLogService.Instance.AddToCommandLog(clear, user.PortalUserId, user.OrganizationId);
        }

        /// <summary>
        /// Cancel stops and clears the timer without recording a duration, and logs only a
        /// ClearDurationTimer.
        /// </summary>
        private void cell_Canceled(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var position = (int)btn.Tag;
            var behavior = behaviors[position];
            AppSingleton.Instance.Timers.StopTimer(behavior.Id);
            AppSingleton.Instance.Timers.ClearTimer(behavior.Id);
            NotifyDataSetChanged();

            var command = new ClearDurationTimer(behavior.Id);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        /// <summary>
        /// Stop freezes the timer, so the row switches to save and cancel, and logs the stop with
        /// the device's local time.
        /// </summary>
        private void cell_stopped(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var position = (int)btn.Tag;
            var behavior = behaviors[position];
            AppSingleton.Instance.Timers.StopTimer(behavior.Id);
            NotifyDataSetChanged();

            var command = new StopDurationTimer(behavior.Id, DateTime.Now);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        /// <summary>
        /// Start begins the behavior's timer and redraws, so the row switches to stop and cancel
        /// before the start command is logged.
        /// </summary>
        private void cell_Started(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var position = (int)btn.Tag;
            var behavior = behaviors[position];
            AppSingleton.Instance.Timers.StartTimer(behavior.Id);
            this.NotifyDataSetChanged();

            var command = new StartDurationTimer(behavior.Id, null);
            CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
        }

        #endregion


    }
}
