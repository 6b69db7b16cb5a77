// Stand-in for the phone's screen and touch: walks the visible elements of the page on top and of the open
// popups, prints them numbered, finds one by #n, x:Name or text, and plays taps, typing and picks on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using dotMorten.Xamarin.Forms;
using Plugin.FirebasePushNotification;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Host
{
    public sealed partial class Phone
    {
        sealed class Node
        {
            public Element Element;
            public int Depth;
        }

        sealed class Section
        {
            public string Header;
            public List<Node> Nodes;
        }

        List<Node> _shown = new List<Node>();

        /// <summary>The screen as a numbered, indented tree of visible elements: open popups (topmost first), the page on
        /// top, the tabs of its TabbedPage, then the pending alerts.</summary>
        public string Show()
        {
            return _ui.Invoke(() =>
            {
                var sb = new StringBuilder();
                _shown = new List<Node>();
                foreach (var section in Sections())
                {
                    sb.AppendLine(section.Header);
                    foreach (var n in section.Nodes)
                    {
                        _shown.Add(n);
                        sb.Append(' ', 2 * n.Depth).Append('#').Append(_shown.Count).Append(' ').AppendLine(Describe(n.Element));
                    }
                }
                foreach (var a in Page.PendingAlerts)
                    sb.AppendLine("[alert] " + a);
                return sb.Length > 0 ? sb.ToString() : "[page] none\n";
            });
        }

        /// <summary>What a person sees, in the order taps look for a match: popups (topmost first), the page on top, its tabs.</summary>
        List<Section> Sections()
        {
            var sections = new List<Section>();
            foreach (var popup in Popup.OpenPopups.Reverse())
                sections.Add(new Section { Header = "[popup] " + popup.GetType().Name, Nodes = Walk(popup).ToList() });
            var top = Application.Current?.TopPage;
            var page = Current(top);
            if (page != null)
                sections.Add(new Section { Header = $"[page] {page.GetType().Name} \"{page.Title}\"", Nodes = Walk(page).ToList() });
            for (Element e = page; e != null && !(e is Application); e = e.Parent)
                if (e is TabbedPage tabs)
                    sections.Add(new Section { Header = "[tabs]", Nodes = tabs.Children.Select(t => new Node { Element = t, Depth = 1 }).ToList() });
            return sections;
        }

        static Page Current(Page p)
        {
            while (true)
            {
                if (p is NavigationPage nav && nav.CurrentPage != null)
                    p = nav.CurrentPage;
                else if (p is TabbedPage tab && tab.CurrentPage != null)
                    p = tab.CurrentPage;
                else
                    return p;
            }
        }

        static IEnumerable<Node> Walk(Element root)
        {
            var stack = new Stack<Node>();
            stack.Push(new Node { Element = root, Depth = 0 });
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                if (n.Element is VisualElement v && !v.IsVisible)
                    continue;
                yield return n;
                var kids = Children(n.Element).ToList();
                for (int i = kids.Count - 1; i >= 0; i--)
                    stack.Push(new Node { Element = kids[i], Depth = n.Depth + 1 });
            }
        }

        /// <summary>Logical children (item views of lists included, a StateLayout's current state view in place of its
        /// children), plus the spans of formatted text and the actions of a swipe view.</summary>
        static IEnumerable<Element> Children(Element e)
        {
            var kids = e.LogicalChildren.ToList();
            if (e is Label l && l.FormattedText != null)
                kids.AddRange(l.FormattedText.Spans);
            if (e is SwipeView sv)
                foreach (var items in new[] { sv.LeftItems, sv.RightItems })
                    kids.AddRange((items ?? Enumerable.Empty<ISwipeItem>()).OfType<Element>());
            return kids;
        }

        static string Name(Element e) => e.StyleId;

        /// <summary>The texts a person can read on the element (used for show and for finding it).</summary>
        static IEnumerable<string> Texts(Element e)
        {
            switch (e)
            {
                case Label l:
                    yield return l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                    break;
                case Span s:
                    yield return s.Text;
                    break;
                case Button b:
                    yield return b.Text;
                    break;
                case InputView input:
                    yield return input.Text;
                    yield return input.Placeholder;
                    break;
                case AutoSuggestBox box:
                    yield return box.Text;
                    yield return box.PlaceholderText;
                    break;
                case Picker p:
                    yield return Selected(p);
                    yield return p.Title;
                    break;
                case SwipeItem si:
                    yield return si.Text;
                    break;
                case Page pg:
                    yield return pg.Title;
                    break;
            }
        }

        static string Describe(Element e)
        {
            var sb = new StringBuilder(e.GetType().Name);
            if (!string.IsNullOrEmpty(Name(e)))
                sb.Append(' ').Append(Name(e));
            switch (e)
            {
                case InputView _:
                case AutoSuggestBox _:
                    var t2 = Texts(e).ToList();
                    sb.Append(" text=\"").Append(t2[0]).Append("\" placeholder=\"").Append(t2[1]).Append('"');
                    if (e is Entry en && en.IsPassword)
                        sb.Append(" (password)");
                    if (e is AutoSuggestBox asb && asb.ItemsSource != null && asb.ItemsSource.Count > 0)
                        sb.Append(" suggestions=[").Append(string.Join(", ", asb.ItemsSource.Cast<object>())).Append(']');
                    break;
                case Picker p:
                    var items = p.ItemsSource != null ? p.ItemsSource.Cast<object>().Select(p.GetDisplayText) : p.Items;
                    sb.Append(" selected=\"").Append(Selected(p)).Append("\" title=\"").Append(p.Title)
                        .Append("\" items=[").Append(string.Join(", ", items)).Append(']');
                    break;
                case Image img:
                    sb.Append(" image=").Append(ImageName(img.Source));
                    break;
                default:
                    var t = Texts(e).FirstOrDefault();
                    if (!string.IsNullOrEmpty(t))
                        sb.Append(" \"").Append(t.Replace("\n", "\\n")).Append('"');
                    break;
            }
            if (e is ActivityIndicator ai && ai.IsRunning)
                sb.Append(" (running)");
            if (e is VisualElement v && !v.IsEnabled)
                sb.Append(" (disabled)");
            return sb.ToString();
        }

        static string Selected(Picker p) =>
            p.ItemsSource != null ? p.GetDisplayText(p.SelectedItem) : p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null;

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null: return "none";
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.Segments.LastOrDefault();
                default: return source.ToString();
            }
        }

        /// <summary>Finds an element on the screen by #n (numbering of the last show), exact x:Name, exact text,
        /// then text contained (case-insensitive); topmost popup first, then the page, then its tabs; first in tree order.</summary>
        Element Find(string target)
        {
            target = (target ?? "").Trim();
            if (target.Length == 0)
                throw new PhoneException("which element? give #n, an x:Name or a text");
            var sections = Sections();
            if (target.StartsWith("#") && int.TryParse(target.Substring(1), out var n))
            {
                if (n < 1 || n > _shown.Count)
                    throw new PhoneException($"no {target} in the last show");
                var e = _shown[n - 1].Element;
                if (!sections.Any(s => s.Nodes.Any(x => x.Element == e)))
                    throw new PhoneException($"{target} is no longer on the screen; show again");
                return e;
            }
            foreach (var section in sections)
            {
                // a page's title is read on its tab only (a button "Login" wins over a page titled "Login")
                var nodes = section.Nodes.Select(x => x.Element).Where(e => !(e is Page) || section.Header == "[tabs]").ToList();
                var hit = nodes.FirstOrDefault(e => Name(e) == target)
                    ?? nodes.FirstOrDefault(e => Texts(e).Any(t => t == target))
                    ?? nodes.FirstOrDefault(e => Texts(e).Any(t => t != null && t.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0));
                if (hit != null)
                    return hit;
            }
            throw new PhoneException($"nothing on the screen matches '{target}'");
        }

        /// <summary>Runs a command against the screen on the UI thread, lets the app settle, then reports popups that came or went.</summary>
        void Act(Action action)
        {
            _ui.Invoke(action);
            Settle();
            _ui.Invoke(ReportPopups);
        }

        List<Popup> _popups = new List<Popup>();

        void ReportPopups()
        {
            var now = Popup.OpenPopups.ToList();
            foreach (var p in _popups.Except(now))
                Console.WriteLine("[popup] closed " + p.GetType().Name);
            foreach (var p in now.Except(_popups))
                Console.WriteLine("[popup] " + p.GetType().Name + string.Concat(Walk(p).SelectMany(x => Texts(x.Element))
                    .Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => " \"" + t.Replace("\n", "\\n") + "\"")));
            _popups = now;
        }

        public void Tap(string target) => Act(() => TapOn(Find(target)));

        void TapOn(Element e)
        {
            if (e is VisualElement ve && !ve.IsEnabled)
            {
                Console.WriteLine($"[tap] {Describe(e)} is disabled");
                return;
            }
            switch (e)
            {
                case Button b:
                    b.SendClicked();
                    return;
                case SwipeItem si:
                    si.SendInvoked();
                    return;
                case SwipeItemView siv:
                    siv.SendInvoked();
                    return;
                case Page p when p.Parent is TabbedPage tabs:
                    tabs.CurrentPage = p;
                    return;
            }
            Element child = null;
            for (var x = e; x != null; child = x, x = x.Parent)
            {
                var taps = (x is View v ? v.GestureRecognizers : x is GestureElement g ? g.GestureRecognizers : new List<IGestureRecognizer>())
                    .OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    foreach (var t in taps)
                        t.SendTapped(x as View);
                    return;
                }
                if (x is ListView lv && child != null)
                {
                    (child as Cell)?.SendTapped();
                    lv.SendItemTapped(child.BindingContext);
                    return;
                }
            }
            throw new PhoneException($"nothing happens on a tap at {Describe(e)}");
        }

        public void Type(string target, string text) => Act(() =>
        {
            switch (Find(target))
            {
                case InputView input: input.Text = text; break;
                case AutoSuggestBox box: box.Text = text; break;
                case XFPINView.PINView pin: pin.PINValue = text; break;
                case var e: throw new PhoneException($"cannot type into {Describe(e)}");
            }
        });

        public void Enter(string target) => Act(() =>
        {
            switch (Find(target))
            {
                case InputView input: input.SendCompleted(); break;
                case AutoSuggestBox box: box.SubmitQuery(); break;
                case var e: throw new PhoneException($"no Completed on {Describe(e)}");
            }
        });

        /// <summary>Chooses an item by its display text: in a Picker (SelectedIndex) or a ListView (item tap).</summary>
        public void Pick(string target, string item) => Act(() =>
        {
            var e = Find(target);
            switch (e)
            {
                case Picker p:
                    p.SelectedIndex = p.ItemsSource != null
                        ? Match(p.ItemsSource.Cast<object>().ToList(), p.GetDisplayText, item)
                        : Match(p.Items.Cast<object>().ToList(), x => (string)x, item);
                    return;
                case ListView lv:
                    var views = lv.ItemViews.ToList();
                    var chosen = views[Match(views.Cast<object>().ToList(), v => string.Join(" ", Walk((Element)v).SelectMany(x => Texts(x.Element)).Where(t => t != null)), item)];
                    (chosen as Cell)?.SendTapped();
                    lv.SendItemTapped(chosen.BindingContext);
                    return;
            }
            throw new PhoneException($"cannot pick in {Describe(e)}");
        });

        /// <summary>Index of the item whose display text equals <paramref name="text"/>, else the first containing it.</summary>
        static int Match(IList<object> items, Func<object, string> display, string text)
        {
            var texts = items.Select(display).ToList();
            int i = texts.FindIndex(t => t == text);
            if (i < 0)
                i = texts.FindIndex(t => t != null && t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (i < 0)
                throw new PhoneException($"no item '{text}' among [{string.Join(", ", texts)}]");
            return i;
        }

        /// <summary>The hardware back button as Xamarin.Forms on Android handles it: the top page's back handling (a modal
        /// page pops itself when nothing handles it); unhandled on the main page, the phone leaves the app.</summary>
        public void Back() => Act(() =>
        {
            var app = Application.Current ?? throw new PhoneException("no app");
            var top = app.TopPage ?? throw new PhoneException("no page");
            if (top.SendBackButtonPressed())
                return;
            if (app.ModalStack.Contains(top))
                top.Navigation.PopModalAsync();
            else
                Console.WriteLine("[back] nothing handled it: the phone leaves the app");
        });

        /// <summary>Scrolls a list to its end: each of its items appears in turn (ListView.ItemAppearing).</summary>
        public void Scroll(string target) => Act(() =>
        {
            if (!(Find(target) is ListView lv))
                throw new PhoneException($"{target} is not a list");
            foreach (var item in (lv.ItemsSource ?? new object[0]).Cast<object>().ToList())
                lv.SendItemAppearing(item);
        });

        /// <summary>Answers the oldest pending DisplayAlert (yes = accept).</summary>
        public void Alert(bool yes) => Act(() =>
        {
            var alert = Page.PendingAlerts.FirstOrDefault() ?? throw new PhoneException("no alert is open");
            alert.Answer(yes);
        });

        /// <summary>A click on the visible map at the given position.</summary>
        public void Map(double latitude, double longitude) => Act(() =>
        {
            var map = Sections().SelectMany(s => s.Nodes).Select(n => n.Element).OfType<Map>().FirstOrDefault()
                ?? throw new PhoneException("no map on the screen");
            map.SendMapClicked(new Position(latitude, longitude));
        });

        /// <summary>An incoming push notification with Data title/body.</summary>
        public void Push(string title, string body) => Act(() => CrossFirebasePushNotification.Current.Receive(title, body));
    }
}
