// Stand-in for the Android device, the host example: starts the app as Android would (the [Application] class's
// OnCreate, then the MainLauncher activity), prints the current screen and reads lines from standard input that act
// as the user: tap <id or text>, type <id or text> <text>, back, wait (or an empty line), quit. Options: --tablet, --server URL, --data DIR.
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
        static readonly List<(string label, Action<string> type, Func<bool> tap)> Targets = new();
        static readonly HashSet<Func<bool>> Buttons = new();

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
        /// has stayed the same for a moment, at most ten seconds.</summary>
        static void Settle()
        {
            string last = null;
            for (int still = 0, waited = 0; still < 3 && waited < 40; waited++)
            {
                System.Threading.Thread.Sleep(250);
                var now = Render();
                still = now == last ? still + 1 : 0;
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
                    System.Threading.Thread.Sleep(2000);
                    return;
                case "back":
                    ActivityStack.Top?.OnBackPressed();
                    return;
                case "tap":
                    if (!(Find(rest)?.tap() ?? false)) Console.WriteLine("! nothing to tap: " + rest);
                    return;
                case "type":
                    var target = Targets.Where(t => t.type != null).FirstOrDefault(t => rest.StartsWith(t.label + " ", StringComparison.OrdinalIgnoreCase));
                    if (target.type == null) { Console.WriteLine("! nothing to type into: " + rest); return; }
                    target.type(rest.Substring(target.label.Length + 1));
                    return;
                default:
                    Console.WriteLine("! commands: tap <id or text>, type <id or text> <text>, back, wait, quit");
                    return;
            }
        }

        static (string label, Action<string> type, Func<bool> tap)? Find(string label)
        {
            // A button wins over other things that show the same text.
            var matches = Targets.Where(t => t.tap != null && string.Equals(t.label, label, StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.Where(t => Buttons.Contains(t.tap)).Concat(matches).Cast<(string, Action<string>, Func<bool>)?>().FirstOrDefault();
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
            var tag = view.Tag is Java.Lang.Object o && view is TextView ? o.ToString() : null;
            var pad = new string(' ', depth * 2);
            if (id != null || tag != null || !string.IsNullOrEmpty(text) || view is ListView)
                Console.WriteLine($"{pad}{view.GetType().Name}{(id != null ? " @" + id : "")}{(tag != null ? " [" + tag + "]" : "")}"
                    + $"{(string.IsNullOrEmpty(text) ? "" : " \"" + (((int)(view as TextView).InputType & 0x80) != 0 ? new string('*', text.Length) : text) + "\"")}{(view is EditText e && string.IsNullOrEmpty(text) ? " (" + e.Hint + ")" : "")}");
            Func<bool> tap = () => view.PerformClick();
            if (view is Button) Buttons.Add(tap);
            Action<string> type = view is EditText edit ? s => edit.Text = s : null;
            if (id != null) Targets.Add((id, type, tap));
            if (tag != null) Targets.Add((tag, type, tap));
            if (!string.IsNullOrEmpty(text)) Targets.Add((text, type, tap));
            if (view is PageView page) Print(page.Page, depth + 1);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++) Print(group.GetChildAt(i), depth + 1);
        }

        static void Print(XF.Element element, int depth)
        {
            if (element is XF.VisualElement visual && !visual.IsVisible) return;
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
                XF.Picker p => p.SelectedItem?.ToString() ?? p.Title,
                XF.WebView w => (w.Source as XF.UrlWebViewSource)?.Url,
                _ => null
            };
            var shown = element is XF.Page || element is XF.Button || element is XF.Entry || element is XF.Editor || element is XF.Switch
                || element is XF.CheckBox || !string.IsNullOrEmpty(text) || name != null;
            if (shown) Console.WriteLine($"{pad}{element.GetType().Name}{(name != null ? " #" + name : "")}{(string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"")}");
            Action<string> type = element switch
            {
                XF.Entry e => s => { e.Text = s; e.SendCompleted(); },
                XF.Editor e => s => { e.Text = s; e.SendCompleted(); },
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
            if (element is XF.Button) Buttons.Add(tap);
            foreach (var label in new[] { name, text }.Where(l => !string.IsNullOrEmpty(l))) Targets.Add((label, type, tap));
            if (element is XF.ListView list) PrintItems(list, depth + 1);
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
                    var before = Targets.Count;
                    Console.WriteLine($"{new string(' ', depth * 2)}row {index}");
                    Print(row, depth + 1);
                    for (var i = before; i < Targets.Count; i++) if (Targets[i].tap == null) Targets[i] = (Targets[i].label, Targets[i].type, tapRow);
                    Targets.Add(("row " + index, null, tapRow));
                }
                else
                {
                    Console.WriteLine($"{new string(' ', depth * 2)}row {index} \"{item}\"");
                    Targets.Add((item.ToString(), null, tapRow));
                    Targets.Add(("row " + index, null, tapRow));
                }
                index++;
            }
        }
    }
}
