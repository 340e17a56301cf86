using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// The Android app as the host example runs it: its application class started once (after <see cref="AppFixture"/>'s stores),
    /// activities started as Android starts them, and the views on screen (the top activity and the dialogs showing)
    /// found by id name, text or tag and tapped or typed into.
    /// </summary>
    public static class DroidApp
    {
        static MainApplication application;

        public static void Start()
        {
            lock (typeof(DroidApp))
            {
                if (application != null) return;
                Phone();
                application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
            }
        }

        public static void Phone() => Idiom(false);
        public static void Tablet() => Idiom(true);

        static void Idiom(bool tablet)
        {
            Xamarin.Essentials.DeviceInfo.Idiom = tablet ? Xamarin.Essentials.DeviceIdiom.Tablet : Xamarin.Essentials.DeviceIdiom.Phone;
            Xamarin.Forms.Device.SetIdiom(tablet ? Xamarin.Forms.TargetIdiom.Tablet : Xamarin.Forms.TargetIdiom.Phone);
            if (DeviceSingleton.Instance.DeviceInfo != null) DeviceSingleton.Instance.DeviceInfo.IsTablet = tablet;
        }

        /// <summary>Starts the activity as an intent from the app does, and returns it.</summary>
        public static T Open<T>() where T : Activity
        {
            application.StartActivity(new Intent(application, typeof(T)));
            return (T)ActivityStack.Top;
        }

        public static Activity Top => ActivityStack.Top;

        /// <summary>Finishes every activity and closes every dialog, so the next test starts from an empty screen.</summary>
        public static void Close()
        {
            foreach (var a in ActivityStack.Activities.AsEnumerable().Reverse().ToList()) a.Finish();
            foreach (var d in Dialog.Showing.ToList()) d.Dismiss();
        }

        /// <summary>The roots on screen, the dialogs above the activity first.</summary>
        static IEnumerable<View> Roots => Dialog.Showing.AsEnumerable().Reverse().Select(d => d.Window.DecorView)
            .Concat(ActivityStack.Top == null ? Enumerable.Empty<View>() : new[] { ActivityStack.Top.Window.DecorView });

        /// <summary>Every visible view on screen, in order.</summary>
        public static IEnumerable<View> Views => Roots.SelectMany(Walk);

        static IEnumerable<View> Walk(View view)
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    foreach (var v in Walk(g.GetChildAt(i))) yield return v;
        }

        public static string Name(View v) => v.Id > 0 ? Android.Content.R.Name("Id", v.Id) : null;

        /// <summary>The first visible view whose id name, text or tag is <paramref name="label"/>, or null.</summary>
        public static View Find(string label) => Views.FirstOrDefault(v => Name(v) == label || (v as TextView)?.Text == label
            || (v.Tag != null && v is TextView && v.Tag.ToString() == label));

        public static T Find<T>(string label) where T : View => (T)Find(label);

        public static void Tap(string label)
        {
            var view = Find(label) ?? throw new InvalidOperationException("nothing to tap: " + label + "\n" + Screen());
            if (!view.PerformClick()) throw new InvalidOperationException("the tap did nothing: " + label);
        }

        /// <summary>A one-finger swipe to the right that starts on the view (two fingers when asked); the view and then
        /// the views around it get the touches until one takes them, as on a device.</summary>
        public static void Fling(string label, bool twoFingers = false)
        {
            var view = Find(label) ?? throw new InvalidOperationException("nothing to fling: " + label + "\n" + Screen());
            void Send(MotionEvent e) { for (var v = view; v != null && !v.DispatchTouchEvent(e); v = v.Parent as View) { } }
            Send(new MotionEvent(MotionEventActions.Down, 0, 0));
            if (twoFingers) Send(new MotionEvent(MotionEventActions.Pointer2Down, 0, 0));
            Send(new MotionEvent(MotionEventActions.Up, 300, 0));
        }

        /// <summary>The rows of the visible list with that id.</summary>
        public static IList<View> Rows(string list) => Enumerable.Range(0, Find<ViewGroup>(list).ChildCount).Select(Find<ViewGroup>(list).GetChildAt).ToList();

        /// <summary>Taps the view with that id inside a row (a list row's button).</summary>
        public static void Tap(View row, string id)
        {
            var view = Walk(row).First(v => Name(v) == id);
            if (!view.PerformClick()) throw new InvalidOperationException("the tap did nothing: " + id);
        }

        public static void Type(string label, string text) =>
            ((EditText)(Find(label) ?? throw new InvalidOperationException("nothing to type into: " + label))).Text = text;

        /// <summary>The Forms page shown last on screen.</summary>
        public static Xamarin.Forms.Page Page => Views.OfType<Xamarin.Forms.Platform.Android.PageView>().Last().Page;

        /// <summary>The texts on screen, dialogs first.</summary>
        public static IList<string> Texts => Views.OfType<TextView>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();

        /// <summary>The screen as lines of view type, id and text, for failure messages.</summary>
        public static string Screen() => string.Join("\n", Views.Select(v => $"{v.GetType().Name} {Name(v)} {(v as TextView)?.Text}".Trim()));
    }
}
