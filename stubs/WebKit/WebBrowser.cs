/*
 * Stand-in rendering engine for Mono's WebBrowser control: Mono has none on these machines, so no page
 * would ever complete. Mono loads it as mono-webkit.dll (beside the exe) when MONO_BROWSER_ENGINE=webkit.
 * It renders nothing: it loads a page (the HTML given to DocumentText, or an HTTP GET for Navigate) on a
 * worker, then raises LoadStarted, LoadCommited, ProgressChanged and LoadFinished on the UI thread, and
 * gives the page's <title> and its <a href> links. A page that can't be fetched becomes the error page of
 * Internet Explorer. Members that the program never reaches throw NotImplementedException.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;
using Host = System.Windows.Forms.WebBrowser;

#pragma warning disable 67 // events that this engine never raises

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Control control;
        private Page page;
        private int loads;
        private int shown;
        private LoadFinishedEventHandler loadFinished;

        public bool Load(IntPtr handle, int width, int height)
        {
            control = Control.FromHandle(handle);
            page = new Page(this, "about:blank", string.Empty);
            /* DocumentTitle reads the HtmlDocument that WebBrowser.Document makes: make it before the program's handlers run */
            ((Host)control).DocumentCompleted += (sender, e) => _ = ((Host)sender).Document;
            return true;
        }

        /// <summary>
        /// Loads a page on a worker and shows it on the UI thread, unless a newer load came first.
        /// </summary>
        internal void Start(string url, Func<string> fetch)
        {
            int load = ++loads;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Page next;
                try
                {
                    next = new Page(this, url, fetch());
                }
                catch (System.Exception)
                {
                    next = new Page(this, url, "<html><head><title>Internet Explorer cannot display the webpage</title></head><body>"
                        + "<h1>Internet Explorer cannot display the webpage</h1></body></html>");
                }

                try
                {
                    control.BeginInvoke((MethodInvoker)(() => Show(next, load)));
                }
                catch (InvalidOperationException) { } // the control is gone
            });
        }

        private void Show(Page next, int load)
        {
            if (load != loads)
            {
                return;
            }

            LoadStarted?.Invoke(this, new LoadStartedEventArgs(next.Url, string.Empty));
            page = next;
            shown = load;
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(next.Url));
            // Progress goes straight from nothing to done (1 of 1), where a real engine reports it
            // in steps while the page loads.
            ProgressChanged?.Invoke(this, new Mono.WebBrowser.ProgressChangedEventArgs(1, 1));
            loadFinished?.Invoke(this, new LoadFinishedEventArgs(next.Url));
        }

        public IDocument Document => page;
        public INavigation Navigation => this;
        /// <summary>
        /// Always online: setting Offline throws here, where a real engine would honor it.
        /// </summary>
        public bool Offline { get => false; set => throw new NotImplementedException(); }
        public bool Initialized => true;
        public IWindow Window => throw new NotImplementedException();

        public void Activate() { }
        public void Deactivate() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        /// <summary>
        /// Nothing is drawn, so sizing, focus and activation calls are ignored, where a real engine
        /// would lay out and paint the page.
        /// </summary>
        public void Resize(int width, int height) { }
        public void Shutdown() { }
        public void ExecuteScript(string script) => throw new NotImplementedException();
        public void Render(byte[] data) => throw new NotImplementedException();
        public void Render(string html) => throw new NotImplementedException();
        public void Render(string html, string uri, string contentType) => throw new NotImplementedException();

        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event Mono.WebBrowser.ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// WebBrowserBase subscribes this last of the load events; the control starts with a blank page that
        /// has completed (it is not busy), so that page is announced to it then.
        /// </summary>
        public event LoadFinishedEventHandler LoadFinished
        {
            add
            {
                bool first = loadFinished == null;
                loadFinished += value;
                if (first)
                {
                    Show(page, loads);
                }
            }
            remove { loadFinished -= value; }
        }

        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;

        void INavigation.Go(string url)
        {
            Start(url, () =>
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // Only the page's own text is fetched. Images, styles and scripts that it
                    // refers to are never loaded or run, where a real engine would load them.
                    return client.DownloadString(url);
                }
            });
        }

        /// <summary>
        /// No history is kept, so going back and forward is never offered, where a real engine
        /// allows it once a second page has loaded.
        /// </summary>
        bool INavigation.CanGoBack => false;
        bool INavigation.CanGoForward => false;
        int INavigation.HistoryCount => throw new NotImplementedException();
        bool INavigation.Back() => throw new NotImplementedException();
        bool INavigation.Forward() => throw new NotImplementedException();
        void INavigation.Go(int index) => throw new NotImplementedException();
        void INavigation.Go(int index, bool relative) => throw new NotImplementedException();
        void INavigation.Go(string url, LoadFlags flags) => throw new NotImplementedException();
        void INavigation.Home() => throw new NotImplementedException();
        void INavigation.Reload() => throw new NotImplementedException();

        /// <summary>
        /// WebBrowser.Refresh(), which Mono's Windows Forms also calls when the form is disabled or enabled
        /// (a message box): a load under way is the page last asked for, and its end makes the control ready;
        /// otherwise the page on show completes again, at once, as the program may wait for the control
        /// without letting the UI thread run right after the message box.
        /// </summary>
        void INavigation.Reload(ReloadOption option)
        {
            if (shown == loads)
            {
                Show(page, loads);
            }
        }
        void INavigation.Stop() => throw new NotImplementedException();
    }

    /// <summary>
    /// A loaded page: its title, its links (kept for the life of the page) and its html element.
    /// </summary>
    internal sealed class Page : Node, IDocument
    {
        private static readonly Regex TitlePattern = new Regex("<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex AnchorPattern = new Regex(@"<a\s[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex AttributePattern = new Regex(@"([\w-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
        private readonly ElementList links = new ElementList();

        internal Page(WebBrowser engine, string url, string html)
        {
            Url = url;
            Match title = TitlePattern.Match(html);
            Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : string.Empty;
            DocumentElement = new Element("html", html, engine);
            foreach (Match anchor in AnchorPattern.Matches(html))
            {
                var link = new Element("a", anchor.Value, null);
                foreach (Match attribute in AttributePattern.Matches(anchor.Value.Substring(2)))
                {
                    string value = WebUtility.HtmlDecode(attribute.Groups[2].Value + attribute.Groups[3].Value + attribute.Groups[4].Value);
                    link.SetAttribute(attribute.Groups[1].Value.ToLowerInvariant(), value);
                }

                if (link.HasAttribute("href"))
                {
                    /* Internet Explorer gives href as the absolute URL */
                    if (Uri.TryCreate(url, UriKind.Absolute, out Uri baseUri) && Uri.TryCreate(baseUri, link.GetAttribute("href"), out Uri absolute))
                    {
                        link.SetAttribute("href", absolute.AbsoluteUri);
                    }

                    links.Add(link);
                }
            }
        }

        public string Url { get; }
        public string Title { get; set; }
        public IElement DocumentElement { get; }
        public IElementCollection Links => links;

        public IAttribute CreateAttribute(string name) => throw new NotImplementedException();
        public IElement CreateElement(string tagName) => throw new NotImplementedException();
        public IElement GetElement(int x, int y) => throw new NotImplementedException();
        public IElement GetElementById(string id) => throw new NotImplementedException();
        public IElementCollection GetElementsByTagName(string id) => throw new NotImplementedException();
        public string InvokeScript(string script) => throw new NotImplementedException();
        public void Write(string text) => throw new NotImplementedException();
        public IElement Active => throw new NotImplementedException();
        public string ActiveLinkColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IElementCollection Anchors => throw new NotImplementedException();
        public IElementCollection Applets => throw new NotImplementedException();
        public string BackColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string Background { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IElement Body => throw new NotImplementedException();
        public string Charset { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string Cookie { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IDocumentType DocType => null;
        public string Domain => throw new NotImplementedException();
        public string ForeColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IElementCollection Forms => throw new NotImplementedException();
        public IElementCollection Images => throw new NotImplementedException();
        public IDOMImplementation Implementation => throw new NotImplementedException();
        public string LinkColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IStylesheetList Stylesheets => throw new NotImplementedException();
        public string VisitedLinkColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IWindow Window => throw new NotImplementedException();
        public event EventHandler LoadStopped;
    }

    /// <summary>
    /// An element with its attributes; setting the html element's OuterHTML loads that HTML as a new page.
    /// </summary>
    internal sealed class Element : Node, IElement
    {
        private readonly Hashtable attributes = new Hashtable();
        private readonly WebBrowser engine;
        private readonly string html;

        internal Element(string tagName, string html, WebBrowser engine)
        {
            TagName = tagName;
            this.html = html;
            this.engine = engine;
        }

        public string TagName { get; }
        public string GetAttribute(string name) => attributes[name] as string ?? string.Empty;
        public bool HasAttribute(string name) => attributes.ContainsKey(name);
        public void SetAttribute(string name, string value) => attributes[name] = value;

        public string OuterHTML
        {
            get => html;
            set => engine.Start("about:blank", () => value);
        }

        public IElement AppendChild(IElement child) => throw new NotImplementedException();
        public void Blur() => throw new NotImplementedException();
        public void Focus() => throw new NotImplementedException();
        public IElementCollection GetElementsByTagName(string id) => throw new NotImplementedException();
        public void ScrollIntoView(bool alignWithTop) => throw new NotImplementedException();
        public IElementCollection All => throw new NotImplementedException();
        public IElementCollection Children => throw new NotImplementedException();
        public int ClientHeight => throw new NotImplementedException();
        public int ClientWidth => throw new NotImplementedException();
        public Stream ContentStream => throw new NotImplementedException();
        public bool Disabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string InnerHTML { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string InnerText { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int OffsetHeight => throw new NotImplementedException();
        public int OffsetLeft => throw new NotImplementedException();
        public IElement OffsetParent => throw new NotImplementedException();
        public int OffsetTop => throw new NotImplementedException();
        public int OffsetWidth => throw new NotImplementedException();
        public string OuterText { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ScrollHeight => throw new NotImplementedException();
        public int ScrollLeft { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ScrollTop { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ScrollWidth => throw new NotImplementedException();
        public string Style { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int TabIndex { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    internal sealed class ElementList : ArrayList, IElementCollection
    {
        public new IElement this[int index] { get => (IElement)base[index]; set => base[index] = value; }
        INode INodeList.this[int index] { get => this[index]; set => base[index] = value; }
    }

    /// <summary>
    /// The node members that the program never reaches.
    /// </summary>
    internal abstract class Node : INode
    {
        public INode AppendChild(INode child) => throw new NotImplementedException();
        public void AttachEventHandler(string eventName, Delegate handler) => throw new NotImplementedException();
        public void AttachEventHandler(string eventName, EventHandler handler) => throw new NotImplementedException();
        public void DetachEventHandler(string eventName, Delegate handler) => throw new NotImplementedException();
        public void DetachEventHandler(string eventName, EventHandler handler) => throw new NotImplementedException();
        public void FireEvent(string eventName) => throw new NotImplementedException();
        public INode InsertBefore(INode newChild, INode refChild) => throw new NotImplementedException();
        public INode RemoveChild(INode child) => throw new NotImplementedException();
        public INode ReplaceChild(INode newChild, INode oldChild) => throw new NotImplementedException();
        public IntPtr AccessibleObject => throw new NotImplementedException();
        public IAttributeCollection Attributes => throw new NotImplementedException();
        public INodeList ChildNodes => throw new NotImplementedException();
        public INode FirstChild => throw new NotImplementedException();
        public INode LastChild => throw new NotImplementedException();
        public string LocalName => throw new NotImplementedException();
        public INode Next => throw new NotImplementedException();
        public IDocument Owner => throw new NotImplementedException();
        public INode Parent => throw new NotImplementedException();
        public INode Previous => throw new NotImplementedException();
        public NodeType Type => throw new NotImplementedException();
        public string Value { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public event NodeEventHandler Click;
        public event NodeEventHandler DoubleClick;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseOver;
        public event NodeEventHandler MouseUp;
        public event NodeEventHandler OnBlur;
        public event NodeEventHandler OnFocus;
    }
}
