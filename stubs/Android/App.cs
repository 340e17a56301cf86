// Stand-in for the Android platform: Android.App (application, activities and their lifecycle, dialogs) and the device's camera app.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("QuadeVio.Catalyst.Tests")]

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { public string Name { get; set; } }

    public class Application : Context
    {
        public Application() { Context = this; }
        protected Application(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { Context = this; }
        public static Context Context { get; private set; }
        public virtual void OnCreate() { }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public Content.PM.ConfigurationInfo DeviceConfigurationInfo { get; } = new Content.PM.ConfigurationInfo();
    }

    /// <summary>The main thread's message loop: work posted while a lifecycle callback runs waits until it returns.</summary>
    static class MainLoop
    {
        [ThreadStatic] static Queue<Action> queue;
        [ThreadStatic] static int depth;
        internal static void Post(Action action)
        {
            queue ??= new Queue<Action>();
            if (depth > 0) { queue.Enqueue(action); return; }
            depth++;
            try { action(); while (queue.Count > 0) queue.Dequeue()(); }
            finally { depth--; queue.Clear(); }
        }
        /// <summary>Runs an input event (a tap) as a message of the loop: work it posts (fragment commits) waits until it returns.</summary>
        internal static T Send<T>(Func<T> message)
        {
            if (depth > 0) return message();
            T result = default;
            Post(() => result = message());
            return result;
        }
    }

    /// <summary>The task's back stack; the top one is the current activity.</summary>
    static class ActivityStack
    {
        internal static readonly List<Activity> Activities = new();
        internal static readonly List<Intent> External = new();
        internal static Activity Top => Activities.LastOrDefault();

        internal static void Start(Intent intent, Activity caller, int requestCode = -1) => MainLoop.Post(() =>
        {
            // Another app's screen (a document viewer): the app's own activity pauses under it until the user comes back.
            if (intent.Component == null)
            {
                External.Add(intent);
                if (Top is { IsResumed: true } under) { under.Pause(); under.Stop(); }
                if (intent.Action == Provider.MediaStore.ActionVideoCapture && requestCode >= 0) RecordVideo(intent, caller, requestCode);
                return;
            }
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var a in Activities.ToList()) Destroy(a);
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && Activities.FindLastIndex(a => a.GetType() == intent.Component) is int i && i >= 0)
                foreach (var a in Activities.Skip(i).Reverse().ToList()) Destroy(a);
            var previous = Top;
            if (previous != null && previous.IsResumed) previous.Pause();
            var activity = (Activity)(intent.Component.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(intent.Component)
                : Activator.CreateInstance(intent.Component, IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer));
            activity.Intent = intent;
            Activities.Add(activity);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            activity.Create();
            if (activity.IsFinishing) return;
            activity.Resume();
            if (previous != null && Activities.Contains(previous)) previous.Stop();
        });

        internal static void Finish(Activity activity) => MainLoop.Post(() =>
        {
            if (!Activities.Contains(activity)) return;
            var wasTop = Top == activity;
            Destroy(activity);
            if (wasTop && Top is Activity next)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = next;
                next.Restart();
                next.Resume();
            }
        });

        /// <summary>Stands in for the device's camera app: asked for a video, it records a small clip (the header of an MP4
        /// file) at the output the intent names and returns to the activity that asked with Result.Ok.</summary>
        static void RecordVideo(Intent intent, Activity caller, int requestCode)
        {
            var output = (Net.Uri)intent.Extra(Provider.MediaStore.ExtraOutput);
            // Nothing is recorded: the file gets only these fixed twelve bytes, and the result
            // reaches the caller within the same posted message. A real camera app records video
            // and answers later.
            System.IO.File.WriteAllBytes(AndroidX.Core.Content.FileProvider.Files[output.ToString()],
                new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2' });
            caller.Restart();
            caller.ActivityResult(requestCode, Result.Ok, new Intent(null, output));
            caller.Resume();
        }

        static void Destroy(Activity a)
        {
            a.IsFinishing = true;
            if (a.IsResumed) a.Pause();
            a.Stop();
            a.SupportFragments?.DispatchDestroy();
            a.Destroy();
            a.IsDestroyed = true;
            Activities.Remove(a);
        }
    }

    public class Activity : ContextThemeWrapper
    {
        public Activity() { Window = new Window(this); }
        protected Activity(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { Window = new Window(this); }
        internal bool IsResumed;
        internal virtual AndroidX.Fragment.App.FragmentManager SupportFragments => null;
        public Intent Intent { get; set; }
        public Window Window { get; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public override Context ApplicationContext => Application.Context ?? this;
        public void SetContentView(int layoutResId) => Window.SetContentView(LayoutInflater.Inflate(layoutResId, null));
        public void SetContentView(View view) => Window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        /// <summary>There is one UI thread here, the caller's.</summary>
        public void RunOnUiThread(Action action) => action();
        public void Finish() { IsFinishing = true; ActivityStack.Finish(this); }
        public override void StartActivity(Intent intent) => ActivityStack.Start(intent, this);
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityStack.Start(intent, this, requestCode);
        protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        /// <summary>
        /// Grants every permission without asking and calls OnRequestPermissionsResult before
        /// returning. Android shows the user a prompt and reports the result later.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray());
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState) => OnSaveInstanceState(outState);
        public virtual void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState) { }
        internal void Create() => OnCreate(null);
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void Restart() => OnRestart();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        /// <summary>
        /// Always runs OnStart before OnResume, whereas Android skips onStart when an activity
        /// resumes from paused without having stopped.
        /// </summary>
        internal void Resume() { OnStart(); IsResumed = true; OnResume(); SupportFragments?.DispatchResume(); }
        internal void Pause() { IsResumed = false; SupportFragments?.DispatchPause(); OnPause(); }
    }

    public class ContextThemeWrapper : Context
    {
        public ContextThemeWrapper() { }
        protected ContextThemeWrapper(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>A dialog window: its content is a view tree (title, message, custom view, buttons) that shows until dismissed.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> Showing = new();
        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;
        public void SetContentView(View view) => Window.SetContentView(view);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        /// <summary>
        /// Has an empty body in this stub, so the setting has no effect. On Android it decides
        /// whether the back key cancels the dialog.
        /// </summary>
        public void SetCancelable(bool cancelable) { }
        public virtual void Show() { if (IsShowing) return; IsShowing = true; Showing.Add(this); }
        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false; Showing.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only dismisses here. Android's Cancel also notifies a cancel listener, and this stub has
        /// no way to set one.
        /// </summary>
        public void Cancel() => Dismiss();
    }

    /// <summary>An alert: title, message, a custom view and up to three buttons that run their handler and close it.</summary>
    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        readonly LinearLayout content = new LinearLayout(null);
        readonly TextView title = new TextView(null), message = new TextView(null);
        readonly Dictionary<int, Button> buttons = new();
        View custom;
        public override void Show()
        {
            content.RemoveAllViews();
            if (!string.IsNullOrEmpty(title.Text)) content.AddView(title);
            if (!string.IsNullOrEmpty(message.Text)) content.AddView(message);
            if (custom != null) content.AddView(custom);
            foreach (var b in buttons.OrderBy(p => p.Key)) content.AddView(b.Value);
            Window.SetContentView(content);
            base.Show();
        }
        public void SetTitle(string text) => title.Text = text;
        public void SetMessage(string text) => message.Text = text;
        public void SetView(View view) => custom = view;
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs()); Dismiss(); };
            buttons[whichButton] = button;
        }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

        public class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, c => new AlertDialog(c)) { }
        }
    }

    /// <summary>The fluent builder shared by the framework's and AppCompat's alert dialogs.</summary>
    public abstract class AlertBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilder<TBuilder, TDialog> where TDialog : Dialog
    {
        readonly List<Action<AlertDialog>> steps = new();
        readonly Func<Context, TDialog> make;
        bool cancelable = true;
        protected AlertBuilder(Context context, Func<Context, TDialog> make) { Context = context; this.make = make; }
        public Context Context { get; }
        TBuilder Step(Action<AlertDialog> step) { steps.Add(step); return (TBuilder)this; }
        public TBuilder SetTitle(string title) => Step(d => d.SetTitle(title));
        public TBuilder SetMessage(string message) => Step(d => d.SetMessage(message));
        public TBuilder SetView(int layoutResId) => Step(d => d.SetView(LayoutInflater.From(Context).Inflate(layoutResId, null)));
        public TBuilder SetCancelable(bool value) { cancelable = value; return (TBuilder)this; }
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton(-1, text, handler));
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton(-2, text, handler));
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton(-3, text, handler));
        public TDialog Create()
        {
            var dialog = make(Context);
            dialog.SetCancelable(cancelable);
            foreach (var step in steps) step(dialog as AlertDialog);
            return dialog;
        }
        public TDialog Show() { var d = Create(); d.Show(); return d; }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title); d.SetMessage(message); d.Show();
            return d;
        }
    }

    /// <summary>Shows its date as the text of a picker; Set (a button) reports it to the listener.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context) { DateTime = new DateTime(year, month + 1, dayOfMonth) };
            SetView(DatePicker);
            SetButton(-1, "Set", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.DateTime.Year, DatePicker.DateTime.Month - 1, DatePicker.DateTime.Day));
        }
        public DatePicker DatePicker { get; }
        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    /// <summary>Shows its time as the text of a picker; Set (a button) reports it to the listener.</summary>
    public class TimePickerDialog : AlertDialog
    {
        readonly TimePicker picker;
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            // is24HourView is ignored here, while Android uses it to choose between 12-hour and
            // 24-hour display.
            picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetView(picker);
            SetButton(-1, "Set", (s, e) => listener?.OnTimeSet(picker, picker.Hour, picker.Minute));
        }
        public interface IOnTimeSetListener { void OnTimeSet(TimePicker view, int hourOfDay, int minute); }
    }
}
