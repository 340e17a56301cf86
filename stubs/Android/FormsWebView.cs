// Stand-in for the Android platform: the native view of a Forms WebView, a small browser for HTML forms (fetch, show the form, post it, follow redirects).
//
// How it looks to the host: each Xamarin.Forms WebView of a page hosted in a fragment (CreateSupportFragment) gets a
// FormsWebView, a vertical LinearLayout added as a child of the fragment's PageView. When the page has appeared and the
// WebView's Source is set (a UrlWebViewSource, or an HtmlWebViewSource), it fetches the URL with HttpClient and shows
// the page as Android views: headings and paragraphs as TextViews, each visible input of each <form> (text, password,
// email, ...) as an EditText, each submit button (<button>, <input type=submit>) as a Button. A view's Tag is the HTML
// id (else its name), an EditText's Hint is its label (else placeholder, else name), a Button's Text is its caption:
// the host types by setting EditText.Text (FindViewWithTag("username")) and taps with PerformClick (Tag "signin" or
// text "Sign in"). Hidden inputs are kept and posted, not shown; checkboxes/radios are posted only when checked;
// select and textarea are not handled.
// Tapping a submit button sends the form (application/x-www-form-urlencoded for POST, the query for GET) to its action
// resolved against the page URL. Redirects are followed by hand: before each navigation (the first load, the post,
// each redirect) WebView.Navigating is raised, and a handler that sets Cancel stops it; a URL that is not http(s)
// (such as an app's redirect URI) is not loaded and ends with Navigated(Failure), as a browser's unknown-scheme error;
// a loaded page ends with Navigated(Success), a network error with Failure (Timeout on time-out). Work runs on the
// caller's thread (the one UI thread here), through the main loop, so the page is there when the tap returns.
// The view is Gone while the WebView (or a parent) is not visible. Cookies are kept for the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;
using Android.Widget;
using XF = Xamarin.Forms;
using AButton = Android.Widget.Button;
using AEditText = Android.Widget.EditText;
using ATextView = Android.Widget.TextView;
using InputTypes = Android.Text.InputTypes;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsWebView : LinearLayout
    {
        static readonly HttpClient Client = new(new SocketsHttpHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
            { Timeout = TimeSpan.FromSeconds(30) };
        static readonly ConditionalWeakTable<XF.Page, PageView> CurrentView = new();
        static readonly Regex Token = new(@"<(?<tag>form|/form|input|button|label|p|h[1-6]|title)\b(?<attrs>[^>]*)>", RegexOptions.IgnoreCase);
        static readonly Regex Attr = new(@"([^\s=/""'>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?");
        static readonly string[] NotTyped = { "hidden", "submit", "button", "image", "reset", "file", "checkbox", "radio" };

        readonly List<Form> forms = new();
        bool shown;
        int generation;
        string loadedKey;

        public FormsWebView(Context context, XF.WebView element) : base(context) { Element = element; Orientation = Orientation.Vertical; }
        public XF.WebView Element { get; }
        /// <summary>The address of the page shown (after redirects).</summary>
        public string Url { get; private set; }
        public string Title { get; private set; }
        XF.IWebViewController Controller => Element;

        /// <summary>Called by PageView: gives each WebView of the page its native view when the page appears.</summary>
        public static void Attach(PageView pageView)
        {
            var page = pageView.Page;
            if (page == null) return;
            CurrentView.AddOrUpdate(page, pageView);
            var natives = new Dictionary<XF.WebView, FormsWebView>();
            void Appearing(object s, EventArgs e)
            {
                if (!CurrentView.TryGetValue(page, out var current) || current != pageView) { page.Appearing -= Appearing; page.Disappearing -= Disappearing; return; }
                foreach (var webView in Descendants(page).OfType<XF.WebView>())
                {
                    if (!natives.TryGetValue(webView, out var native)) pageView.AddView(natives[webView] = native = new FormsWebView(pageView.Context, webView));
                    native.Show();
                }
            }
            void Disappearing(object s, EventArgs e) { foreach (var native in natives.Values) native.Hide(); }
            page.Appearing += Appearing;
            page.Disappearing += Disappearing;
        }

        static IEnumerable<XF.Element> Descendants(XF.Element e) =>
            ((XF.IElementController)e).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        void Show()
        {
            if (shown) return;
            shown = true;
            Element.PropertyChanged += OnElementPropertyChanged;
            UpdateVisibility();
            if (Key(Element.Source) != loadedKey) Load();
        }

        void Hide()
        {
            if (!shown) return;
            shown = false;
            Element.PropertyChanged -= OnElementPropertyChanged;
        }

        void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == XF.WebView.SourceProperty.PropertyName) Load();
            else if (e.PropertyName == XF.VisualElement.IsVisibleProperty.PropertyName) UpdateVisibility();
        }

        void UpdateVisibility()
        {
            var visible = true;
            for (XF.Element e = Element; e != null; e = e.Parent) if (e is XF.VisualElement v && !v.IsVisible) visible = false;
            Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        static string Key(XF.WebViewSource source) => source switch
        {
            XF.UrlWebViewSource u => "url:" + u.Url,
            XF.HtmlWebViewSource h => "html:" + h.BaseUrl + "\n" + h.Html,
            _ => null
        };

        void Load()
        {
            var source = Element.Source;
            loadedKey = Key(source);
            if (source is XF.UrlWebViewSource u && !string.IsNullOrEmpty(u.Url)) { Navigate(u.Url, HttpMethod.Get, null); return; }
            var gen = ++generation;
            global::Android.App.MainLoop.Post(() =>
            {
                if (gen != generation) return;
                if (source is XF.HtmlWebViewSource h)
                {
                    Url = h.BaseUrl;
                    Render(Uri.TryCreate(h.BaseUrl, UriKind.Absolute, out var b) ? b : null, h.Html ?? "");
                    Controller.SendNavigated(new XF.WebNavigatedEventArgs(XF.WebNavigationEvent.NewPage, source, h.BaseUrl ?? "about:blank", XF.WebNavigationResult.Success));
                }
                else { Url = null; Title = null; forms.Clear(); RemoveAllViews(); }
            });
        }

        /// <summary>Goes to the URL as a browser does: Navigating before each step, redirects by hand, Navigated at the end.</summary>
        void Navigate(string url, HttpMethod method, List<KeyValuePair<string, string>> body)
        {
            var gen = ++generation;
            global::Android.App.MainLoop.Post(() =>
            {
                var source = Element.Source;
                for (var hop = 0; hop < 20; hop++)
                {
                    if (gen != generation) return;
                    var navigating = new XF.WebNavigatingEventArgs(XF.WebNavigationEvent.NewPage, source, url);
                    Controller.SendNavigating(navigating);
                    if (navigating.Cancel || gen != generation) return;
                    if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        Fail(source, url, "net::ERR_UNKNOWN_URL_SCHEME", XF.WebNavigationResult.Failure);
                        return;
                    }
                    HttpResponseMessage response;
                    string html;
                    try
                    {
                        using var request = new HttpRequestMessage(method, uri) { Content = body == null ? null : new FormUrlEncodedContent(body) };
                        response = Client.Send(request);
                        using var reader = new StreamReader(response.Content.ReadAsStream());
                        html = reader.ReadToEnd();
                    }
                    catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException)
                    {
                        if (gen == generation) Fail(source, url, e.Message, e is OperationCanceledException ? XF.WebNavigationResult.Timeout : XF.WebNavigationResult.Failure);
                        return;
                    }
                    if (gen != generation) return;
                    var status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location is Uri location)
                    {
                        url = location.IsAbsoluteUri ? location.OriginalString : new Uri(uri, location).AbsoluteUri;
                        if (status != 307 && status != 308) { method = HttpMethod.Get; body = null; }
                        continue;
                    }
                    Url = uri.AbsoluteUri;
                    Render(uri, html);
                    Controller.SendNavigated(new XF.WebNavigatedEventArgs(XF.WebNavigationEvent.NewPage, source, Url, XF.WebNavigationResult.Success));
                    return;
                }
                Fail(source, url, "net::ERR_TOO_MANY_REDIRECTS", XF.WebNavigationResult.Failure);
            });
        }

        /// <summary>The browser's error page: the message as text, then Navigated with the result.</summary>
        void Fail(XF.WebViewSource source, string url, string message, XF.WebNavigationResult result)
        {
            Url = url;
            Title = "Webpage not available";
            forms.Clear();
            RemoveAllViews();
            AddView(new ATextView(Context) { Text = $"Webpage not available: {url} ({message})" });
            Controller.SendNavigated(new XF.WebNavigatedEventArgs(XF.WebNavigationEvent.NewPage, source, url, result));
        }

        /// <summary>Shows the page: text blocks as TextViews, each form's visible inputs as EditTexts and its submit buttons as Buttons.</summary>
        void Render(Uri baseUri, string html)
        {
            forms.Clear();
            RemoveAllViews();
            Title = null;
            Form form = null;
            var labels = new Dictionary<string, string>();
            foreach (Match label in Regex.Matches(html, @"<label\b([^>]*)>(.*?)</label>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                if (Attrs(label.Groups[1].Value).TryGetValue("for", out var target)) labels[target] = Text(label.Groups[2].Value);
            (int End, string Text) openLabel = (-1, null);
            foreach (Match m in Token.Matches(html))
            {
                var tag = m.Groups["tag"].Value.ToLowerInvariant();
                var a = Attrs(m.Groups["attrs"].Value);
                var inner = tag is "form" or "/form" or "input" ? null : Inner(html, m, tag);
                a.TryGetValue("id", out var id);
                a.TryGetValue("name", out var name);
                a.TryGetValue("type", out var type);
                type = type?.ToLowerInvariant();
                switch (tag)
                {
                    case "title": Title = Text(inner); break;
                    case "form":
                        forms.Add(form = new Form(baseUri, a.GetValueOrDefault("action"), a.GetValueOrDefault("method")));
                        break;
                    case "/form": form = null; break;
                    case "label":
                        if (!a.ContainsKey("for")) openLabel = (m.Index + m.Length + inner.Length, Text(inner));
                        break;
                    case "p" or "h1" or "h2" or "h3" or "h4" or "h5" or "h6":
                        if (Text(inner) is { Length: > 0 } text) AddView(new ATextView(Context) { Text = text, Tag = id });
                        break;
                    case "input" when form != null && type is "submit" or "image":
                    case "button" when form != null && type is null or "submit":
                        var f = form;
                        var caption = tag == "button" ? Text(inner) : a.GetValueOrDefault("value") ?? "Submit";
                        var button = new AButton(Context) { Text = caption, Tag = id ?? name };
                        button.Click += (s, e) => Submit(f, name, a.GetValueOrDefault("value") ?? (tag == "button" ? "" : caption));
                        AddView(button);
                        break;
                    case "input" when form != null:
                        var field = new Field(name, type ?? "text", a.GetValueOrDefault("value") ?? "", a.ContainsKey("checked"));
                        form.Fields.Add(field);
                        if (NotTyped.Contains(field.Type)) break;
                        var hint = (id != null ? labels.GetValueOrDefault(id) : null) ?? (m.Index < openLabel.End ? openLabel.Text : null);
                        field.View = new AEditText(Context)
                        {
                            Tag = id ?? name,
                            Text = field.Value,
                            Hint = string.IsNullOrEmpty(hint) ? a.GetValueOrDefault("placeholder") ?? name : hint,
                            // Android's ClassText | TextVariationPassword (0x81) for a password field.
                            InputType = field.Type == "password" ? (InputTypes)0x81 : InputTypes.ClassText,
                        };
                        AddView(field.View);
                        break;
                }
            }
        }

        void Submit(Form form, string buttonName, string buttonValue)
        {
            var data = form.Fields.Where(f => !string.IsNullOrEmpty(f.Name) && f.Type is not ("submit" or "button" or "image" or "reset" or "file")
                                              && (f.Type is not ("checkbox" or "radio") || f.Checked))
                .Select(f => new KeyValuePair<string, string>(f.Name, f.View?.Text ?? f.Value)).ToList();
            if (!string.IsNullOrEmpty(buttonName)) data.Add(new(buttonName, buttonValue));
            var action = form.Action(Url);
            if (form.Method == "post") { Navigate(action, HttpMethod.Post, data); return; }
            var query = string.Join("&", data.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            Navigate(action.Split('#')[0].Split('?')[0] + "?" + query, HttpMethod.Get, null);
        }

        static Dictionary<string, string> Attrs(string s)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Attr.Matches(s))
                d.TryAdd(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value));
            return d;
        }

        static string Inner(string html, Match m, string tag)
        {
            var start = m.Index + m.Length;
            var end = html.IndexOf("</" + tag, start, StringComparison.OrdinalIgnoreCase);
            return end < 0 ? "" : html.Substring(start, end - start);
        }

        static string Text(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html ?? "", "<[^>]*>", " ")), @"\s+", " ").Trim();

        sealed class Form
        {
            readonly Uri baseUri;
            readonly string action;
            public Form(Uri baseUri, string action, string method) { this.baseUri = baseUri; this.action = action; Method = (method ?? "get").ToLowerInvariant(); }
            public string Method { get; }
            public List<Field> Fields { get; } = new();
            /// <summary>The action resolved against the page's URL; no action means the page itself.</summary>
            public string Action(string pageUrl)
            {
                var page = Uri.TryCreate(pageUrl, UriKind.Absolute, out var p) ? p : baseUri;
                return string.IsNullOrEmpty(action) ? page?.AbsoluteUri : page == null ? action : new Uri(page, action).AbsoluteUri;
            }
        }

        sealed class Field
        {
            public Field(string name, string type, string value, bool isChecked) { Name = name; Type = type; Value = value; Checked = isChecked; }
            public string Name { get; }
            public string Type { get; }
            public string Value { get; }
            public bool Checked { get; }
            public AEditText View { get; set; }
        }
    }
}
