// Stand-in for the Android device, the host example: starts the app as Android would (the [Application] class's
// OnCreate, then the MainLauncher activity), prints the current screen and reads lines from standard input that act
// as the user: tap <id or text>, type <id or text> <text>, fling <id or text> [two], back, wait [seconds] (or an empty line), network off|on, quit. Options: --tablet, --server URL, --data DIR.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using XF = Xamarin.Forms;

namespace Host
{
    static class Program
    {
        static readonly List<(string label, Action<string> type, Func<bool> tap, object owner)> Targets = new();
        static readonly HashSet<Func<bool>> Buttons = new();
        static int toastsSeen, intentsSeen;

        static int Main(string[] args)
        {
            string Option(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
            var home = Path.GetFullPath(Option("--data", Path.Combine(Environment.CurrentDirectory, "device-data")));
            // The Realm stand-in keeps its objects in memory, so each run starts as a freshly installed app.
            if (Directory.Exists(home)) Directory.Delete(home, true);
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Xamarin.Essentials.DeviceInfo.Idiom = args.Contains("--tablet") ? Xamarin.Essentials.DeviceIdiom.Tablet : Xamarin.Essentials.DeviceIdiom.Phone;
            Xamarin.Essentials.SecureStorage.SetAsync("ServerAddress", Option("--server", "http://127.0.0.1:5080")).Wait();

            var app = typeof(QuadeVio.Catalyst.Mobile.Droid.Resource).Assembly;
            var types = app.GetTypes();
            var application = (Application)Create(types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null));
            application.OnCreate();
            var launcher = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ActivityStack.Start(new Intent(application, launcher), null);

            while (true)
            {
                Settle();
                Print();
                // Toasts shown since the last line.
                var toasts = Toast.Shown.ToList();
                foreach (var toast in toasts.Skip(toastsSeen)) Console.WriteLine("== toast \"" + toast + "\"");
                toastsSeen = toasts.Count;
                // Intents handed to other apps since the last line (a document opened in a viewer).
                foreach (var intent in ActivityStack.External.Skip(intentsSeen)) Console.WriteLine($"== intent {intent.Action} {intent.Data} {intent.Type}");
                intentsSeen = ActivityStack.External.Count;
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit") return 0;
                try { Act(line.Trim()); }
                catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            }
        }

        static object Create(Type type) => type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type)
            : Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);

        /// <summary>Lets work the app started in the background (sign-in, sync, navigation) run: waits until the screen
        /// has stayed the same for a moment, at most ten seconds (a minute while an activity indicator runs).</summary>
        static void Settle()
        {
            string last = null;
            for (int still = 0, waited = 0; still < 3 && waited < 240; waited++)
            {
                System.Threading.Thread.Sleep(250);
                var now = Render();
                // A running activity indicator (sign-in, sync) means the app is still at work: wait for it, at most a minute.
                var busy = now.Contains("ActivityIndicator \"running\"");
                if (!busy && waited >= 40) break;
                still = now == last && !busy ? still + 1 : 0;
                last = now;
            }
        }

        static string Render()
        {
            var console = Console.Out;
            var screen = new StringWriter();
            Console.SetOut(screen);
            try { Print(); } catch (Exception) { } finally { Console.SetOut(console); }
            return screen.ToString();
        }

        static void Act(string line)
        {
            var verb = line.Split(' ')[0];
            var rest = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
            switch (verb)
            {
                case "":
                case "wait":
                    System.Threading.Thread.Sleep(int.TryParse(rest, out var seconds) ? seconds * 1000 : 2000);
                    return;
                case "back":
                    // Back from another app's screen returns to the app's activity under it.
                    if (ActivityStack.Top is { IsResumed: false } under) MainLoop.Send(() => { under.Restart(); under.Resume(); return true; });
                    else ActivityStack.Top?.OnBackPressed();
                    return;
                case "network":
                    // The device's connection: "network off" takes it away, "network on" gives it back.
                    Xamarin.Essentials.Connectivity.NetworkAccess = rest == "off" ? Xamarin.Essentials.NetworkAccess.None : Xamarin.Essentials.NetworkAccess.Internet;
                    return;
                case "tap":
                    // A view that takes no tap (a title showing the same text) passes it to the next one showing that text.
                    if (!(Find(rest)?.tap() ?? false) && !Targets.Where(t => t.tap != null && string.Equals(t.label, rest, StringComparison.OrdinalIgnoreCase)).ToList().Any(t => t.tap()))
                        Console.WriteLine("! nothing to tap: " + rest);
                    return;
                case "type":
                    var target = Targets.Where(t => t.type != null).FirstOrDefault(t => rest.StartsWith(t.label + " ", StringComparison.OrdinalIgnoreCase));
                    // "X in Y text": the X nearest to a Y, as a tap finds it.
                    foreach (var anchor in Targets.Where(t => rest.Contains(" in " + t.label + " ", StringComparison.OrdinalIgnoreCase)).ToList())
                    {
                        var at = rest.IndexOf(" in " + anchor.label + " ", StringComparison.OrdinalIgnoreCase) + anchor.label.Length + 5;
                        if (Find(rest.Substring(0, at - 1), typing: true) is { } near) { (target, rest) = (near, near.label + " " + rest.Substring(at)); break; }
                    }
                    if (target.type == null) { Console.WriteLine("! nothing to type into: " + rest); return; }
                    target.type(rest.Substring(target.label.Length + 1));
                    return;
                case "fling":
                    // A swipe to the right that starts on the view ("... two": with two fingers); the views around it get it until one takes it.
                    var two = rest.EndsWith(" two");
                    if (two) rest = rest[..^4];
                    if (Find(rest)?.owner is not View start) { Console.WriteLine("! nothing to fling: " + rest); return; }
                    void Send(MotionEvent e) { for (var v = start; v != null && !v.DispatchTouchEvent(e); v = v.Parent as View) { } }
                    Send(new MotionEvent(MotionEventActions.Down, 0, 0));
                    if (two) Send(new MotionEvent(MotionEventActions.Pointer2Down, 0, 0));
                    Send(new MotionEvent(MotionEventActions.Up, 300, 0));
                    return;
                default:
                    Console.WriteLine("! commands: tap <id or text>, type <id or text> <text>, fling <id or text> [two], back, wait [seconds], network off|on, quit");
                    return;
            }
        }

        static (string label, Action<string> type, Func<bool> tap, object owner)? Find(string label, bool typing = false)
        {
            // A button wins over other things that show the same text.
            var matches = Targets.Where(t => (typing ? t.type != null : t.tap != null) && string.Equals(t.label, label, StringComparison.OrdinalIgnoreCase)).ToList();
            var found = matches.Where(t => Buttons.Contains(t.tap)).Concat(matches).Cast<(string, Action<string>, Func<bool>, object)?>().FirstOrDefault();
            // "X in Y": the X nearest to a Y, in the smallest part of the screen that holds both (a card, a row).
            var split = label.LastIndexOf(" in ", StringComparison.OrdinalIgnoreCase);
            if (found != null || split < 0) return found;
            var (x, y) = (label.Substring(0, split), label.Substring(split + 4));
            static IEnumerable<object> Up(object o) { for (; o != null; o = o is XF.Element e ? e.Parent : (o as View)?.Parent) yield return o; }
            foreach (var anchor in Targets.Where(t => string.Equals(t.label, y, StringComparison.OrdinalIgnoreCase)))
                foreach (var scope in Up(anchor.owner))
                {
                    var inside = Targets.Where(t => (typing ? t.type != null : t.tap != null) && string.Equals(t.label, x, StringComparison.OrdinalIgnoreCase) && Up(t.owner).Contains(scope)).ToList();
                    if (inside.Count > 0) return inside.Where(t => Buttons.Contains(t.tap)).Concat(inside).First();
                }
            return null;
        }

        static void Print()
        {
            Targets.Clear();
            Buttons.Clear();
            var activity = ActivityStack.Top;
            Console.WriteLine();
            Console.WriteLine("== " + (activity?.GetType().Name ?? "(no activity)"));
            if (activity != null) Print(activity.Window.DecorView, 1);
            foreach (var dialog in Dialog.Showing.ToList())
            {
                Console.WriteLine("== dialog");
                Print(dialog.Window.DecorView, 1);
            }
        }

        static void Print(View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var id = view.Id > 0 ? Android.Content.R.Name("Id", view.Id) : null;
            var text = (view as TextView)?.Text;
            // A tag shows on text, pictures, sliders and signature pads (form fields are found by it).
            var tag = view.Tag is Java.Lang.Object o && (view is TextView || view is ImageView || view is SeekBar || view is Xamarin.Controls.SignaturePadView) ? o.ToString() : null;
            // A picture shows its drawable's name, or its size when drawn or decoded.
            var picture = (view as ImageView)?.Drawable switch
            {
                Android.Graphics.Drawables.BitmapDrawable { Bitmap: { } b } => $" <picture {b.Width}x{b.Height}>",
                { } d when d.GetType() == typeof(Android.Graphics.Drawables.Drawable) => $" <{d}>",
                _ => "",
            };
            var pad = new string(' ', depth * 2);
            if (id != null || tag != null || !string.IsNullOrEmpty(text) || view is ListView)
                Console.WriteLine($"{pad}{view.GetType().Name}{(id != null ? " @" + id : "")}{(tag != null ? " [" + tag + "]" : "")}"
                    + $"{(string.IsNullOrEmpty(text) ? "" : " \"" + (((int)(view as TextView).InputType & 0x80) != 0 ? new string('*', text.Length) : text) + "\"")}{(view is EditText e && string.IsNullOrEmpty(text) ? " (" + e.Hint + ")" : "")}{picture}");
            Func<bool> tap = () => view.PerformClick();
            if (view is Button) Buttons.Add(tap);
            Action<string> type = view is EditText edit ? s => edit.Text = s : view is SeekBar bar ? s => bar.Progress = int.Parse(s) : null;
            if (id != null) Targets.Add((id, type, tap, view));
            if (tag != null) Targets.Add((tag, type, tap, view));
            if (!string.IsNullOrEmpty(text)) Targets.Add((text, type, tap, view));
            if (view is PageView page) Print(page.Page, depth + 1);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++) Print(group.GetChildAt(i), depth + 1);
        }

        static void Print(XF.Element element, int depth)
        {
            if (element is XF.VisualElement visual && (!visual.IsVisible || visual.Opacity == 0)) return;
            var pad = new string(' ', depth * 2);
            var name = element.StyleId ?? element.AutomationId;
            string text = element switch
            {
                XF.Label l => l.Text ?? string.Join("", l.FormattedText?.Spans.Select(s => s.Text) ?? Enumerable.Empty<string>()),
                XF.Button b => b.Text,
                XF.Entry e => e.Text ?? e.Placeholder,
                XF.Editor e => e.Text ?? e.Placeholder,
                XF.Page p => p.Title,
                XF.Switch s => s.IsToggled ? "on" : "off",
                XF.CheckBox c => c.IsChecked ? "checked" : "unchecked",
                XF.Picker p => (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : p.Title)
                    + (p.Items.Count > 0 ? " [" + string.Join(" | ", p.Items) + "]" : ""),
                XF.WebView w => (w.Source as XF.UrlWebViewSource)?.Url,
                XF.ActivityIndicator a => a.IsRunning ? "running" : null,
                XF.DatePicker d => d.Date.ToString("yyyy-MM-dd"),
                XF.TimePicker t => t.Time.ToString(@"hh\:mm"),
                XF.Slider l => l.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
                _ => null
            };
            // An image shows its file, <file>, and can be tapped by it.
            var image = (element as XF.Image)?.Source is XF.FileImageSource f && !string.IsNullOrEmpty(f.File) ? f.File : null;
            var shown = element is XF.Page || element is XF.Button || element is XF.Entry || element is XF.Editor || element is XF.Switch
                || element is XF.CheckBox || !string.IsNullOrEmpty(text) || name != null || image != null;
            if (shown) Console.WriteLine($"{pad}{element.GetType().Name}{(name != null ? " #" + name : "")}{(string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"")}{(image != null ? " <" + image + ">" : "")}");
            Action<string> type = element switch
            {
                XF.Entry e => s => { e.Text = s; e.SendCompleted(); },
                XF.Editor e => s => { e.Text = s; e.SendCompleted(); },
                // A picker is typed into by its title: the choice shown as the text.
                XF.Picker p => s =>
                {
                    var i = p.Items.ToList().FindIndex(x => string.Equals(x, s, StringComparison.OrdinalIgnoreCase));
                    if (i < 0) Console.WriteLine("! no such choice: " + s); else p.SelectedIndex = i;
                },
                // A date (2024-03-05), a time (13:30) or a slider's value is typed as text.
                XF.DatePicker d => s => d.Date = DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture),
                XF.TimePicker t => s => t.Time = TimeSpan.Parse(s, System.Globalization.CultureInfo.InvariantCulture),
                XF.Slider l => s => l.Value = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture),
                _ => null
            };
            Func<bool> tap = element switch
            {
                XF.Button b => () => { ((XF.IButtonController)b).SendClicked(); return true; },
                XF.Switch s => () => { s.IsToggled = !s.IsToggled; return true; },
                XF.CheckBox c => () => { c.IsChecked = !c.IsChecked; return true; },
                XF.View v when v.GestureRecognizers.OfType<XF.TapGestureRecognizer>().Any() => () =>
                {
                    foreach (var g in v.GestureRecognizers.OfType<XF.TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    return true;
                },
                _ => null
            };
            // As on a device, a tap on something that takes none goes to the nearest enclosing view that does.
            for (var up = element.Parent; tap == null && type == null && up is XF.View v; up = up.Parent)
                if (v.GestureRecognizers.OfType<XF.TapGestureRecognizer>().Any())
                    tap = () => { foreach (var g in v.GestureRecognizers.OfType<XF.TapGestureRecognizer>().ToList()) g.SendTapped(v); return true; };
            // A label just after a check box, with no tap of its own, is its caption: a tap on it ticks the box.
            if (tap == null && element is XF.Label && element.Parent is XF.Layout<XF.View> box && box.Children.IndexOf((XF.View)element) is var at && at > 0
                && box.Children[at - 1] is XF.CheckBox check)
                tap = () => { check.IsChecked = !check.IsChecked; return true; };
            // A tap on a signature pad signs it: one stroke, as a finger would draw.
            if (element is SignaturePad.Forms.SignaturePadView signature)
                tap = () => { signature.Strokes = signature.Strokes.Append(new[] { new XF.Point(10, 40), new XF.Point(60, 10), new XF.Point(110, 40) }).ToList(); return true; };
            if (element is XF.Button) Buttons.Add(tap);
            // What takes typing also answers to its kind (BorderlessEntry), for "type BorderlessEntry in Subjective ...".
            foreach (var label in new[] { name, text, image, (element as XF.Picker)?.Title, (element as XF.Entry)?.Placeholder, type != null ? element.GetType().Name : null }.Where(l => !string.IsNullOrEmpty(l))) Targets.Add((label, type, tap, element));
            if (element is XF.ListView list) PrintItems(list, depth + 1);
            // A list's header and footer views show around its rows.
            if (element is XF.ListView withEnds)
                foreach (var end in new[] { withEnds.Header, withEnds.Footer }.OfType<XF.View>().Where(v => v.Parent == null || !((XF.IElementController)element).LogicalChildren.Contains(v)))
                    Print(end, depth + 1);
            else if (element is XF.ItemsView items) PrintItems(items, depth + 1);
            foreach (var child in ((XF.IElementController)element).LogicalChildren.ToList()) Print(child, depth + 1);
            if (element is XF.ContentView content && content.Content != null && !((XF.IElementController)element).LogicalChildren.Contains(content.Content))
                Print(content.Content, depth + 1);
        }

        /// <summary>A list's rows, each built from its item template with the item bound; a tap on a row's text taps the row.</summary>
        static void PrintItems(XF.BindableObject list, int depth)
        {
            var source = (list as XF.ListView)?.ItemsSource ?? (list as XF.ItemsView)?.ItemsSource;
            var template = (list as XF.ListView)?.ItemTemplate ?? (list as XF.ItemsView)?.ItemTemplate;
            if (source == null) return;
            var index = 0;
            foreach (var item in source.Cast<object>().ToList())
            {
                var chosen = template is XF.DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template;
                var made = chosen?.CreateContent();
                var row = made is XF.ViewCell cell ? cell.View : made as XF.View;
                var rowIndex = index;
                Func<bool> tapRow = () =>
                {
                    if (list is XF.ListView lv) lv.NotifyRowTapped(rowIndex, made as XF.Cell);
                    else if (list is XF.SelectableItemsView sv) sv.SelectedItem = item;
                    return true;
                };
                if (row != null)
                {
                    ((XF.BindableObject)made).BindingContext = item;
                    (made as XF.Cell)?.SendAppearing();
                    var before = Targets.Count;
                    Console.WriteLine($"{new string(' ', depth * 2)}row {index}");
                    Print(row, depth + 1);
                    for (var i = before; i < Targets.Count; i++) if (Targets[i].tap == null) Targets[i] = (Targets[i].label, Targets[i].type, tapRow, Targets[i].owner);
                    Targets.Add(("row " + index, null, tapRow, row));
                }
                else
                {
                    Console.WriteLine($"{new string(' ', depth * 2)}row {index} \"{item}\"");
                    Targets.Add((item.ToString(), null, tapRow, list));
                    Targets.Add(("row " + index, null, tapRow, list));
                }
                index++;
            }
        }
    }
}
