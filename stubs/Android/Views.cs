// Stand-in for the Android platform: Android.Views (the view tree, the inflater that builds it from the app's layout files, windows).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400 }
    [Flags] public enum SystemUiFlags { Visible = 0, HideNavigation = 2, Fullscreen = 4, ImmersiveSticky = 0x1000 }
    [Flags] public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
    [Flags] public enum SoftInput { AdjustResize = 0x10, AdjustPan = 0x20, StateHidden = 2 }
    [Flags] public enum GravityFlags { Center = 0x11, Left = 3, Right = 5, Top = 0x30, Bottom = 0x50 }
    public enum DescendantFocusability { BeforeDescendants = 0x20000, AfterDescendants = 0x40000, BlockDescendants = 0x60000 }
    public enum ScrollbarStyles { InsideOverlay = 0, OutsideOverlay = 0x2000000 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Pointer1Down = 5, Pointer2Down = 0x105, Mask = 0xff }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x = 0, float y = 0) { Action = action; RawX = x; RawY = y; }
        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
        MotionEvent down;
        /// <summary>A finger lifted well away from where it went down is a fling; the touch is taken to have lasted a tenth of a second.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            // Only the down and the fling reach the listener here; long presses, scrolls,
            // show-presses and single taps are never reported, unlike Android's detector.
            if (e.Action == MotionEventActions.Down) { down = e; return listener.OnDown(e); }
            if (e.Action != MotionEventActions.Up || down == null) return false;
            var (first, dx, dy) = (down, e.RawX - down.RawX, e.RawY - down.RawY);
            down = null;
            return Math.Abs(dx) + Math.Abs(dy) >= 50 && listener.OnFling(first, e, dx * 10, dy * 10);
        }
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }

    public interface IMenuItem { int ItemId { get; } string TitleFormatted { get; } }
    public interface IMenu { IMenuItem Add(int groupId, int itemId, int order, string title); }

    public interface IViewParent { }


    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        protected View(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context Context { get; internal set; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public bool Focusable { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public float Elevation { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool ScrollbarFadingEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public Android.Animation.StateListAnimator StateListAnimator { get; set; }
        public IViewParent Parent { get; internal set; }
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        internal AdapterViewRow Row;
        public void SetBackgroundColor(Graphics.Color color) => Background = new ColorDrawable(color);
        /// <summary>
        /// Only the id is kept and the resource is never loaded, so the background has no picture,
        /// unlike Android, which loads the drawable.
        /// </summary>
        public void SetBackgroundResource(int resId) => Background = new Drawable { ResourceId = resId };
        /// <summary>
        /// This stub drops the padding, unlike Android, which stores it and reports it through the
        /// view's padding getters.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;
        public void StartAnimation(Animations.Animation animation) => animation?.Run(this);
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;
        IOnTouchListener touchListener;
        /// <summary>Sends a touch as the screen would: the listener first, then the Touch event.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e)) return true;
            if (Touch == null) return false;
            var args = new TouchEventArgs(true);
            Touch(this, args);
            return args.Handled;
        }
        /// <summary>A tap (a message of the main loop, so the fragment commits it makes run after it): the Click handlers, or the item click of the list row this view is; as on a device, a view
        /// that takes no tap passes it to the nearest enclosing view that does.</summary>
        public bool PerformClick() => App.MainLoop.Send(() =>
        {
            if (!Enabled) return false;
            if (Click != null) { Click(this, EventArgs.Empty); return true; }
            if (Row != null) return Row.Click();
            return Parent is View parent && parent.PerformClick();
        });
        public View FindViewById(int id) => Find(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public View FindViewWithTag(Java.Lang.Object tag) => Find(v => Equals(tag, v.Tag));
        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    /// <summary>A list row made by an adapter: a tap on it is the list's item click.</summary>
    class AdapterViewRow
    {
        internal Func<bool> Click;
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public int ChildCount => children.Count;
        public DescendantFocusability DescendantFocusability { get; set; }
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);
        public void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child); }
        public void AddView(View child, int index)
        {
            if (child.Parent is ViewGroup old) old.RemoveView(child);
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
        }
        public void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }
        public void RemoveAllViews() { foreach (var c in children.ToList()) RemoveView(c); }
        internal override View Find(Func<View, bool> match) => base.Find(match) ?? children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { DecorView = new Widget.FrameLayout(context); }
        public View DecorView { get; }
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public bool RequestFeature(WindowFeatures feature) => true;
        public void SetBackgroundDrawable(Drawable d) => DecorView.Background = d;
        internal void SetContentView(View view) { var d = (ViewGroup)DecorView; d.RemoveAllViews(); if (view != null) d.AddView(view); }
    }

    /// <summary>Builds a view tree from one of the app's layout files: element name → view type, android:id → Resource.Id.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Any framework layout (top byte 1) becomes a bare TextView with the Text1 id in this
            // stub, unlike Android, which inflates that layout's own views.
            var view = (resource >> 24) == 1 ? new Widget.TextView(context) { Id = global::Android.Resource.Id.Text1 } : Build(R.Load("Layout", resource));
            if (!attachToRoot || root == null) return view;
            root.AddView(view);
            return root;
        }

        static readonly Dictionary<string, Type> types = new();
        View Build(XElement e)
        {
            var name = e.Name.LocalName;
            if (!types.TryGetValue(name, out var type))
            {
                var simple = name.Substring(name.LastIndexOf('.') + 1);
                type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => typeof(View).Assembly.GetType(ns + simple)).FirstOrDefault(t => t != null)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(t => t != null); } })
                        .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) || t.Name == simple))
                    ?? throw new InflateException("Binary XML file: error inflating class " + name);
                types[name] = type;
            }
            var attrs = new Attrs(e);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) is ConstructorInfo c2 ? c2.Invoke(new object[] { context, attrs })
                : Activator.CreateInstance(type, context));
            view.Context = context;
            var id = attrs.GetAttributeValue(null, "id");
            if (id != null) view.Id = R.Id("Id", id.Substring(id.IndexOf('/') + 1));
            // Apart from id, text and visibility, which are set here, an attribute reaches a view
            // only if its own constructor reads it, whereas Android's views apply layout, padding,
            // style and the rest themselves.
            if (attrs.GetAttributeValue(null, "text") is string text && view is Widget.TextView tv) tv.Text = text;
            view.Visibility = attrs.GetAttributeValue(null, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (view is ViewGroup g) foreach (var child in e.Elements()) g.AddView(Build(child));
            return view;
        }

        sealed class Attrs : Java.Lang.Object, IAttributeSet
        {
            readonly XElement e;
            public Attrs(XElement e) { this.e = e; }
            public string GetAttributeValue(string ns, string name) => (string)e.Attribute(R.Ns + name);
        }
    }

    public class InflateException : Exception { public InflateException(string message) : base(message) { } }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public int RepeatCount { get; set; }
        public bool FillAfter { get; set; }
        internal virtual void Apply(View view) { }
        internal void Run(View view) => Apply(view);
    }
    /// <summary>Moves the view at once to where the animation ends.</summary>
    public class TranslateAnimation : Animation
    {
        readonly float toX, toY;
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { toX = toXDelta; toY = toYDelta; }
        /// <summary>
        /// Duration and RepeatCount are ignored, and nothing happens unless FillAfter is set; even
        /// then TranslationX and TranslationY are changed, whereas Android's view animations leave
        /// those properties alone and only transform the drawing.
        /// </summary>
        internal override void Apply(View view) { if (FillAfter) { view.TranslationX = toX; view.TranslationY = toY; } }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputShown { get; private set; }
        public void ToggleSoftInput(ShowFlags show, HideSoftInputFlags hide) => IsSoftInputShown = !IsSoftInputShown;
    }
}

namespace Android.Util
{
    public interface IAttributeSet { string GetAttributeValue(string ns, string name); }
    public enum DisplayMetricsDensity { Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public DisplayMetricsDensity DensityDpi { get; set; }
    }
}
