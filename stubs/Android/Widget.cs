// Stand-in for the Android platform: Android.Widget (text, buttons, images, lists filled by their adapters, layouts) and Android.Text.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Setting the same text again raises no TextChanged here, unlike Android, whose setText
    /// notifies its text watchers every time.
    /// </summary>
    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextView(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public string Text
        {
            get => text;
            set
            {
                value ??= "";
                if (value == text) return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
        public string Hint { get; set; }
        public float TextSize { get; set; } = 14;
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public InputTypes InputType { get; set; }
        public Text.Method.ITransformationMethod TransformationMethod { get; set; }
        IInputFilter[] filters = System.Array.Empty<IInputFilter>();
        /// <summary>
        /// The filters are only stored, so Text is never cut or changed by them, while Android
        /// applies input filters to typed and set text.
        /// </summary>
        public void SetFilters(IInputFilter[] value) => filters = value;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public Content.Res.ColorStateList TextColors => Content.Res.ColorStateList.ValueOf(CurrentTextColor);
        public void SetTextColor(Content.Res.ColorStateList colors) => CurrentTextColor = colors.DefaultColor;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Button(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected EditText(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ImageView(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Graphics.Drawables.Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) => Drawable = new Graphics.Drawables.Drawable { ResourceId = resId };
        public void SetImageBitmap(Bitmap bitmap) => Drawable = new Graphics.Drawables.BitmapDrawable(bitmap);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        int progress, min;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Max { get; set; } = 100;
        public int Min { get => min; set { min = value; Progress = progress; } }
        public bool Indeterminate { get; set; }
        public int Progress { get => progress; set { value = Math.Clamp(value, Min, Max); if (value == progress) return; progress = value; OnProgress(); } }
        internal virtual void OnProgress() { }
    }

    /// <summary>A tap moves the thumb one step along, and from the end back to the start.</summary>
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { Click += (s, e) => Progress = Progress >= Max ? Min : Progress + 1; }
        public SeekBar(Context context, IAttributeSet attrs) : this(context) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// FromUser is always true here, even when Progress is set from code, unlike Android, which
        /// passes false for changes made by the program.
        /// </summary>
        internal override void OnProgress() => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress, true));
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress, bool fromUser) { Progress = progress; FromUser = fromUser; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } public GravityFlags Gravity { get; set; } }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LinearLayout(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Orientation Orientation { get; set; }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }
    public enum Orientation { Horizontal, Vertical }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ScrollView(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public bool FillViewport { get; set; }
    }

    public class HorizontalScrollView : ScrollView
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool HasStableIds => false;
        public virtual bool IsEnabled(int position) => true;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? new Java.Lang.Object { Value = this[position] };
    }

    /// <summary>Items shown as text in the item layout (its root TextView, or the first TextView in it).</summary>
    public class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> Items;
        readonly Context context;
        readonly int resource;
        public ArrayAdapter(Context context, int resource, IEnumerable<object> items) { this.context = context; this.resource = resource; Items = items?.ToList() ?? new(); }
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, R.Array(textArrayResId));
        /// <summary>
        /// The drop-down layout is ignored in this stub, while Android uses it to build the rows of
        /// an open spinner list.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Items[position] as Java.Lang.Object ?? new Java.Lang.Object { Value = Items[position] };
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            var text = view as TextView ?? (TextView)((ViewGroup)view).FindViewByType<TextView>();
            text.Text = Items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> items) : base(context, resource, items.Cast<object>()) { }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        protected BaseExpandableListAdapter() { }
        protected BaseExpandableListAdapter(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        internal event Action Changed;
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>A view whose children are the rows its adapter makes; tapping a row raises ItemClick.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        IAdapter adapter;
        internal IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= Populate;
                adapter = value;
                if (adapter is BaseAdapter now) now.Changed += Populate;
                Populate();
            }
        }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; protected set; } = -1;
        public int Count => adapter?.Count ?? 0;
        /// <summary>
        /// This is always 0 here, while Android reports the first row actually on screen after
        /// scrolling.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? adapter.GetItem(SelectedItemPosition) : null;
        internal virtual void Populate()
        {
            RemoveAllViews();
            // Every row is built at once and convertView is always null, unlike Android, which
            // builds only the visible rows and hands recycled views back to the adapter.
            for (int i = 0; adapter != null && i < adapter.Count; i++) AddRow(adapter.GetView(i, null, this), i);
        }
        internal void AddRow(View row, int position, Func<bool> click = null)
        {
            row.Row = new AdapterViewRow { Click = click ?? (() => PerformItemClick(row, position, adapter.GetItemId(position))) };
            AddView(row);
        }
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position));
            return true;
        }
        protected void OnItemSelected(int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position));
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position) { Parent = parent; View = view; Position = position; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
        }
        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position) : base(parent, view, position) { }
        }
    }

    public enum ChoiceMode { None, Single, Multiple }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get => RawAdapter as IListAdapter; set => RawAdapter = value; }
        public ChoiceMode ChoiceMode { get; set; }
        public bool ItemsCanFocus { get; set; }
        public Color CacheColorHint { get; set; }
        public void SetSelection(int position) => SelectedItemPosition = position;
        /// <summary>
        /// The selector resource is ignored in this stub, while Android draws it behind the pressed
        /// or selected row.
        /// </summary>
        public void SetSelector(int resId) { }
    }

    public class GridView : ListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Groups with their children shown below the expanded ones; tapping a group toggles it, tapping a child raises ChildClick.</summary>
    public class ExpandableListView : ListView
    {
        readonly HashSet<int> expanded = new();
        IExpandableListAdapter groups;
        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ChildClickEventArgs> ChildClick;
        public IExpandableListAdapter ExpandableListAdapter => groups;
        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (groups is BaseExpandableListAdapter old) old.Changed -= Populate;
            groups = adapter;
            if (groups is BaseExpandableListAdapter now) now.Changed += Populate;
            Populate();
        }
        /// <summary>
        /// The indicator is ignored here, while Android draws it beside each group row to show
        /// whether the group is expanded.
        /// </summary>
        public void SetGroupIndicator(Graphics.Drawables.Drawable indicator) { }
        public bool ExpandGroup(int group) { var r = expanded.Add(group); if (r) Populate(); return r; }
        public bool CollapseGroup(int group) { var r = expanded.Remove(group); if (r) Populate(); return r; }
        bool populating, stale;
        /// <summary>Rebuilds the rows; a group expanded while its own row is made (as adapters do) rebuilds once more after.</summary>
        internal override void Populate()
        {
            if (groups == null) { base.Populate(); return; }
            if (populating) { stale = true; return; }
            populating = true;
            try { do { stale = false; Rows(); } while (stale); } finally { populating = false; }
        }
        void Rows()
        {
            RemoveAllViews();
            for (int g = 0; g < groups.GroupCount; g++)
            {
                int group = g;
                var open = expanded.Contains(g);
                var groupView = groups.GetGroupView(g, open, null, this);
                AddRow(groupView, g, () => open ? CollapseGroup(group) : ExpandGroup(group));
                if (!open) continue;
                int n = groups.GetChildrenCount(g);
                for (int c = 0; c < n; c++)
                {
                    int child = c;
                    var childView = groups.GetChildView(g, c, c == n - 1, null, this);
                    AddRow(childView, c, () =>
                    {
                        var args = new ChildClickEventArgs(childView, group, child);
                        ChildClick?.Invoke(this, args);
                        return args.Handled;
                    });
                }
            }
        }
        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(View clickedView, int groupPosition, int childPosition)
            { ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Handled = true; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public bool Handled { get; set; }
        }
    }

    /// <summary>Its rows are the choices; tapping one selects it and raises ItemSelected.</summary>
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Selecting position 0 for a new adapter raises no ItemSelected here, while an Android
        /// Spinner reports its first selection once it is laid out.
        /// </summary>
        public ISpinnerAdapter Adapter { get => RawAdapter as ISpinnerAdapter; set { RawAdapter = value; SelectedItemPosition = Count > 0 ? 0 : -1; } }
        internal override void Populate()
        {
            RemoveAllViews();
            for (int i = 0; RawAdapter != null && i < RawAdapter.Count; i++) { int p = i; AddRow(RawAdapter.GetView(i, null, this), i, () => { SetSelection(p); return true; }); }
        }
        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            OnItemSelected(position);
        }
    }

    /// <summary>A menu of items shown until one is tapped (MenuItemClick) or it is dismissed.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        Android.App.Dialog window;
        /// <summary>
        /// The anchor is ignored, so the menu is not placed next to it as Android places a
        /// PopupMenu.
        /// </summary>
        public PopupMenu(Context context, View anchor) { this.context = context; }
        public IMenu Menu { get; } = new MenuImpl();
        internal bool IsShowing;
        internal static PopupMenu Current;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        /// <summary>Shows its items as buttons in a window above the screen.</summary>
        public void Show()
        {
            IsShowing = true; Current = this;
            var items = new LinearLayout(context);
            foreach (var item in ((MenuImpl)Menu).Items) { var b = new Button(context) { Text = item.TitleFormatted }; b.Click += (s, e) => Click(item); items.AddView(b); }
            window = new Android.App.Dialog(context);
            window.SetContentView(items);
            window.DismissEvent += (s, e) => Dismiss();
            window.Show();
        }
        public void Dismiss() { if (!IsShowing) return; IsShowing = false; if (Current == this) Current = null; window?.Dismiss(); DismissEvent?.Invoke(this, new DismissEventArgs(this)); }
        internal void Click(IMenuItem item) { MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item)); Dismiss(); }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(IMenuItem item) { Item = item; } public IMenuItem Item { get; } public bool Handled { get; set; } = true; }
        public class DismissEventArgs : EventArgs { public DismissEventArgs(PopupMenu menu) { Menu = menu; } public PopupMenu Menu { get; } }
        internal sealed class MenuImpl : IMenu
        {
            internal readonly List<IMenuItem> Items = new();
            /// <summary>
            /// The group id and the order are ignored, so items keep the order they were added in,
            /// unlike Android, which sorts menu items by their order value.
            /// </summary>
            public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new Item(itemId, title); Items.Add(i); return i; }
            sealed record Item(int ItemId, string TitleFormatted) : IMenuItem { public override string ToString() => TitleFormatted; }
        }
    }

    /// <summary>Its text is the date (yyyy-MM-dd); typing another date there picks it.</summary>
    public class DatePicker : EditText
    {
        public DatePicker(Context context) : base(context) { TextChanged += (s, e) => { if (DateTime.TryParse(Text, out var d)) DateTime = d; }; }
        DateTime date;
        public DateTime DateTime { get => date; set { date = value; Text = value.ToString("yyyy-MM-dd"); } }
    }

    /// <summary>Its text is the time (HH:mm); typing another time there picks it.</summary>
    public class TimePicker : EditText
    {
        public TimePicker(Context context) : base(context) { TextChanged += (s, e) => { if (TimeSpan.TryParse(Text, out var t)) { hour = t.Hours; minute = t.Minutes; } }; }
        int hour, minute;
        public int Hour { get => hour; set { hour = value; Text = $"{hour:00}:{minute:00}"; } }
        public int Minute { get => minute; set { minute = value; Text = $"{hour:00}:{minute:00}"; } }
    }

    public enum ToastLength { Short, Long }
    /// <summary>A short message; the ones shown are kept for the host to print.</summary>
    public class Toast : Java.Lang.Object
    {
        internal static readonly List<string> Shown = new();
        string text;
        /// <summary>
        /// The context and the duration are ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        /// <summary>
        /// Nothing is drawn on screen; the text is only recorded in Shown.
        /// </summary>
        public void Show() => Shown.Add(text);
    }

    static class ViewGroupExtensions
    {
        internal static View FindViewByType<T>(this ViewGroup g) where T : View =>
            Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt).Select(c => c as T ?? (c is ViewGroup cg ? cg.FindViewByType<T>() : null)).FirstOrDefault(v => v != null);
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagDecimal = 0x2000 }
    public interface IInputFilter { }
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter { public InputFilterLengthFilter(int max) { Max = max; } public int Max { get; } }
    public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }
}

namespace Xamarin.Controls
{
    /// <summary>The native signature pad (Android view of the SignaturePad package): each tap on it draws a stroke.</summary>
    public class SignaturePadView : Android.Widget.RelativeLayout
    {
        int strokes;
        public SignaturePadView(Android.Content.Context context) : base(context) { Click += (s, e) => { strokes++; StrokeCompleted?.Invoke(this, EventArgs.Empty); }; }
        public SignaturePadView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public event EventHandler StrokeCompleted;
        public Android.Graphics.Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public bool IsBlank => strokes == 0;
        /// <summary>
        /// Both arguments are ignored, and any drawn pad gives the same empty 100 by 40 bitmap,
        /// while the real view renders the strokes it holds.
        /// </summary>
        public Android.Graphics.Bitmap GetImage(bool shouldCrop = true, bool keepAspectRatio = true) => IsBlank ? null : Android.Graphics.Bitmap.CreateBitmap(100, 40, Android.Graphics.Bitmap.Config.Argb8888);
    }
}
