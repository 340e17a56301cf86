// Stand-in for the Android platform: AndroidX fragments (and their lifecycle in a transaction), AppCompat and Core.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        Bundle arguments;
        FragmentManager children;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal bool Created, Resumed;
        /// <summary>
        /// An unset Arguments gives a new empty Bundle in this stub, where AndroidX returns null.
        /// </summary>
        public Bundle Arguments { get => arguments ??= new Bundle(); set => arguments = value; }
        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Activity;
        public View View { get; private set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public Fragment ParentFragment => Manager?.Parent;
        public FragmentManager ChildFragmentManager => children ??= new FragmentManager(() => Activity, this);
        public bool IsResumed => Resumed;
        public bool IsAdded => Manager != null;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }

        /// <summary>
        /// Runs only OnCreate, OnCreateView and OnViewCreated, with a null saved state. AndroidX
        /// also calls OnAttach, OnStart and other callbacks, which this stub does not declare.
        /// </summary>
        internal virtual void Create(ViewGroup container)
        {
            OnCreate(null);
            Created = true;
            View = OnCreateView(LayoutInflater, container, null);
            if (View != null) { container?.AddView(View); OnViewCreated(View, null); }
        }
        internal void Resume() { if (Resumed || !Created) return; children?.ExecutePending(); Resumed = true; OnResume(); children?.DispatchResume(); }
        internal void Pause() { if (!Resumed) return; children?.DispatchPause(); Resumed = false; OnPause(); }
        internal virtual void Destroy()
        {
            Pause();
            children?.DispatchDestroy();
            if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
            OnDestroy();
            Created = false;
        }
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Dialog Dialog { get; private set; }
        /// <summary>
        /// The value is stored, but nothing here passes it to the dialog. In AndroidX it sets
        /// whether the shown dialog can be cancelled.
        /// </summary>
        public bool Cancelable { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual int Show(FragmentTransaction transaction, string tag) { transaction.Add(this, tag); return transaction.Commit(); }
        public virtual void Dismiss() { if (Manager != null) Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss(); }
        internal override void Create(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (s, e) => { if (Created) Dismiss(); };
            base.Create(null);
            if (View != null) Dialog.SetContentView(View);
            Dialog.Show();
        }
        internal override void Destroy() { base.Destroy(); Dialog?.Dismiss(); }
    }

    /// <summary>The fragments of an activity or of a parent fragment; each transaction runs their lifecycle.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly Func<FragmentActivity> activity;
        readonly List<Fragment> fragments = new();
        internal FragmentManager(Func<FragmentActivity> activity, Fragment parent) { this.activity = activity; Parent = parent; }
        internal FragmentActivity Activity => activity();
        internal Fragment Parent { get; }
        bool HostResumed => Parent?.IsResumed ?? Activity?.IsResumed ?? false;
        public IList<Fragment> Fragments => fragments.ToList();
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        internal static void MainLoopPost(Action action) => Android.App.MainLoop.Post(action);

        internal void AddNow(Fragment f, int containerId, string tag)
        {
            f.Manager = this; f.ContainerId = containerId; f.Tag = tag;
            fragments.Add(f);
            var container = containerId == 0 ? null : (Parent?.View ?? Activity?.Window.DecorView)?.FindViewById(containerId) as ViewGroup;
            f.Create(container);
            if (HostResumed) f.Resume();
        }
        internal void RemoveNow(Fragment f)
        {
            if (!fragments.Remove(f)) return;
            f.Destroy();
            f.Manager = null;
        }
        internal void Execute(List<(string op, Fragment f, int id, string tag)> ops)
        {
            foreach (var (op, f, id, tag) in ops)
            {
                if (op == "remove") { RemoveNow(f); continue; }
                if (op == "replace")
                    foreach (var old in fragments.Where(x => x.ContainerId == id).ToList()) RemoveNow(old);
                AddNow(f, id, tag);
            }
        }
        // Commits wait for the main loop, but a fragment's own commits (from OnViewCreated) run before it resumes, as on Android.
        readonly Queue<List<(string, Fragment, int, string)>> pending = new();
        internal void Enqueue(List<(string, Fragment, int, string)> ops) { pending.Enqueue(ops); MainLoopPost(ExecutePending); }
        internal void ExecutePending() { while (pending.Count > 0) Execute(pending.Dequeue()); }
        internal void DispatchResume() { foreach (var f in fragments.ToList()) f.Resume(); }
        internal void DispatchPause() { foreach (var f in fragments.ToList()) f.Pause(); }
        internal void DispatchDestroy() { foreach (var f in fragments.AsEnumerable().Reverse().ToList()) RemoveNow(f); }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(string, Fragment, int, string)> ops = new();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(("add", fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add(("replace", fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(("remove", fragment, 0, null)); return this; }
        /// <summary>Runs at once, or after the lifecycle callback that commits it returns.</summary>
        public int Commit() { manager.Enqueue(ops); return 0; }
        public int CommitAllowingStateLoss() => Commit();
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        FragmentManager manager;
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(() => this, null);
        internal override FragmentManager SupportFragments => manager;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context) { }
        public new class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, c => new AlertDialog(c)) { }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always reports Granted, unlike AndroidX, which reports whether the app actually holds
        /// the permission.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>The files named so far, by their content URI, for the app that is handed one.</summary>
        internal static readonly System.Collections.Generic.Dictionary<string, string> Files = new();
        /// <summary>A content URI through the folders that the provider's paths resource in the manifest lists. The files
        /// folder and external storage are both the app's data folder here, as the stand-in's other members use them.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var ns = Android.Content.R.Ns;
            var paths = PackageManager.Manifest.Descendants("provider").Where(p => (string)p.Attribute(ns + "authorities") == authority)
                .Elements("meta-data").FirstOrDefault(m => (string)m.Attribute(ns + "name") == "android.support.FILE_PROVIDER_PATHS")?.Attribute(ns + "resource")?.Value;
            var entries = paths == null ? Enumerable.Empty<XElement>()
                : XElement.Load(System.IO.Path.Combine(Android.Content.R.Dir, "Resources", "xml", paths.Substring("@xml/".Length) + ".xml")).Elements();
            // Only files-path and external-path roots are matched in this stub. AndroidX also
            // accepts cache-path, external-files-path and other root types.
            foreach (var entry in entries.Where(e => e.Name.LocalName is "files-path" or "external-path"))
            {
                var below = System.IO.Path.GetRelativePath(System.IO.Path.Combine(Android.Content.R.DataDir, (string)entry.Attribute("path") ?? ""), file.AbsolutePath);
                if (below.StartsWith("..") || System.IO.Path.IsPathRooted(below))
                    continue;
                var uri = Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString((string)entry.Attribute("name"))
                    + "/" + string.Join("/", below.Split(System.IO.Path.DirectorySeparatorChar).Select(Uri.EscapeDataString)));
                Files[uri.ToString()] = file.Path;
                return uri;
            }
            throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Goes to the stub Activity, which grants every permission at once and calls
        /// OnRequestPermissionsResult before returning. On Android the user is asked and the result
        /// arrives later.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
    }
}
