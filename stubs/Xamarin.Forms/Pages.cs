// Stand-in for Xamarin.Forms Application, Page, ContentPage, NavigationPage, TabbedPage and INavigation:
// navigation and modal stacks, Appearing/Disappearing when a page is shown or hidden, back button,
// and DisplayAlert answered by the host (Page.PendingAlerts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application _current;
        Page _mainPage;
        readonly List<Page> _modal = new List<Page>();

        public Application()
        {
            Current = this;
            SyncContext = SynchronizationContext.Current;
        }

        public static Application Current { get => _current; set => _current = value; }

        /// <summary>The UI SynchronizationContext current when the Application was created (null: run inline).</summary>
        public static SynchronizationContext SyncContext { get; set; }

        public bool IsStarted { get; private set; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                // This stub accepts null, which clears the main page and the modal stack.
                // Xamarin.Forms throws ArgumentNullException when MainPage is set to null.
                if (_mainPage == value)
                    return;
                var old = _mainPage;
                if (IsStarted)
                    TopPage?.SendDisappearing();
                if (old != null && old.Parent == this)
                    old.Parent = null;
                // A new main page replaces the whole screen: the modal pages of the old one go with it.
                foreach (var modal in _modal.Where(m => m.Parent == this))
                    modal.Parent = null;
                _modal.Clear();
                _mainPage = value;
                if (value != null)
                    value.Parent = this;
                OnPropertyChanged();
                if (IsStarted)
                    value?.SendAppearing();
            }
        }


        /// <summary>Pages pushed modally, bottom first.</summary>
        public IReadOnlyList<Page> ModalStack => _modal;

        /// <summary>The page on top: the last modal page, else MainPage.</summary>
        public Page TopPage => _modal.Count > 0 ? _modal[_modal.Count - 1] : _mainPage;

        public override IEnumerable<Element> LogicalChildren => new[] { TopPage }.Where(p => p != null).ToList();

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }

        /// <summary>Host hook: start the app (OnStart, then the main page appears).</summary>
        public void SendStart()
        {
            OnStart();
            IsStarted = true;
            TopPage?.SendAppearing();
        }

        internal Task PushModal(Page page)
        {
            if (IsStarted)
                TopPage?.SendDisappearing();
            _modal.Add(page);
            page.Parent = this;
            if (IsStarted)
                page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (_modal.Count == 0)
                return Task.FromResult<Page>(null);
            var page = _modal[_modal.Count - 1];
            if (IsStarted)
                page.SendDisappearing();
            _modal.RemoveAt(_modal.Count - 1);
            if (page.Parent == this)
                page.Parent = null;
            if (IsStarted)
                TopPage?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PopToRootAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    /// <summary>A page's Navigation: stack operations go to the nearest NavigationPage, modal ones to the Application.</summary>
    sealed class PageNavigation : INavigation
    {
        readonly Page _page;
        public PageNavigation(Page page) { _page = page; }

        NavigationPage Nav
        {
            get
            {
                for (Element e = _page; e != null; e = e.Parent)
                    if (e is NavigationPage n)
                        return n;
                return (Application.Current?.TopPage as NavigationPage);
            }
        }

        NavigationPage NavOrThrow => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        Application App => Application.Current;

        public Task PushAsync(Page page) => NavOrThrow.PushAsync(page);
        public Task<Page> PopAsync() => NavOrThrow.PopAsync();
        public Task PopToRootAsync() => NavOrThrow.PopToRootAsync();
        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task<Page> PopModalAsync() => App.PopModal();
    }

    /// <summary>A DisplayAlert waiting for the host's answer.</summary>
    public sealed class PendingAlert
    {
        internal readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>Null for a one-button alert.</summary>
        public string Accept { get; internal set; }
        public string Cancel { get; internal set; }

        /// <summary>Host hook: answer the alert (true = accept, false = cancel) and remove it from Page.PendingAlerts.</summary>
        public void Answer(bool accept)
        {
            lock (Page.PendingAlertsList)
                Page.PendingAlertsList.Remove(this);
            Done.TrySetResult(accept && Accept != null);
        }

        public override string ToString() => $"{Title}: {Message} [{(Accept != null ? Accept + " / " : "")}{Cancel}]";
    }

    public partial class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create("IconImageSource", typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));

        internal static readonly List<PendingAlert> PendingAlertsList = new List<PendingAlert>();

        /// <summary>Host hook: DisplayAlerts not yet answered, oldest first.</summary>
        public static IReadOnlyList<PendingAlert> PendingAlerts { get { lock (PendingAlertsList) return PendingAlertsList.ToList(); } }

        /// <summary>Host hook: raised when a DisplayAlert is shown.</summary>
        public static event Action<PendingAlert> AlertShown;

        INavigation _navigation;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public new INavigation Navigation => _navigation ?? (_navigation = new PageNavigation(this));

        /// <summary>True while the page is shown (between Appearing and Disappearing).</summary>
        public bool IsAppeared { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        internal virtual Page VisibleChild => null;

        public void SendAppearing()
        {
            if (IsAppeared)
                return;
            IsAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            VisibleChild?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!IsAppeared)
                return;
            VisibleChild?.SendDisappearing();
            IsAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Host hook: the back button; true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed()
        {
            if (Parent is Application app && app.MainPage != this && app.ModalStack.Contains(this))
            {
                app.PopModal();
                return true;
            }
            return false;
        }

        public Task DisplayAlert(string title, string message, string cancel) => ShowAlert(title, message, null, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => ShowAlert(title, message, accept, cancel);

        Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            // This stub accepts a null or empty cancel text and queues the alert anyway.
            // Xamarin.Forms throws ArgumentNullException in that case. Nothing is shown on screen:
            // the returned task completes only when the host calls Answer on the queued alert.
            var a = new PendingAlert { Page = this, Title = title, Message = message, Accept = accept, Cancel = cancel };
            lock (PendingAlertsList)
                PendingAlertsList.Add(a);
            AlertShown?.Invoke(a);
            return a.Done.Task;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class TemplatedPage : Page { }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushCore(root); }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        internal override Page VisibleChild => CurrentPage;
        public override IEnumerable<Element> LogicalChildren => new Element[] { CurrentPage }.Where(p => p != null).ToList();

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        void PushCore(Page page)
        {
            _stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated)
        {
            bool shown = IsAppeared;
            if (shown)
                CurrentPage?.SendDisappearing();
            PushCore(page);
            if (shown)
                page.SendAppearing();
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var page = RemoveTop();
            if (IsAppeared)
                CurrentPage.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        Page RemoveTop()
        {
            var page = CurrentPage;
            page.SendDisappearing();
            _stack.RemoveAt(_stack.Count - 1);
            if (page.Parent == this)
                page.Parent = null;
            OnPropertyChanged(nameof(CurrentPage));
            return page;
        }

        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1)
                return Task.CompletedTask;
            while (_stack.Count > 1)
                RemoveTop();
            if (IsAppeared)
                CurrentPage.SendAppearing();
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(CurrentPage));
            return Task.CompletedTask;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (_stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        T _current;

        protected MultiPage()
        {
            Children = new ElementCollection<T>(p =>
            {
                Adopt(p);
                if (_current == null)
                    CurrentPage = p;
            }, p =>
            {
                Disown(p);
                if (_current == p)
                    CurrentPage = Children.FirstOrDefault();
            });
        }

        public IList<T> Children { get; }

        public T CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value)
                    return;
                OnPropertyChanging();
                bool shown = IsAppeared;
                if (shown)
                    _current?.SendDisappearing();
                _current = value;
                OnPropertyChanged();
                if (shown)
                    _current?.SendAppearing();
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override Page VisibleChild => _current;
        public override IEnumerable<Element> LogicalChildren => new Element[] { _current }.Where(p => p != null).ToList();
        public event EventHandler CurrentPageChanged;
        protected virtual void OnCurrentPageChanged() { }

        protected override bool OnBackButtonPressed() => (_current?.SendBackButtonPressed() ?? false) || base.OnBackButtonPressed();
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create("SelectedTabColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create("UnselectedTabColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }
}
