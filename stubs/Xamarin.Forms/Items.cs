// Stand-in for the Xamarin.Forms item views (DataTemplate, Cell/ViewCell, ListView, CollectionView, CarouselView, BindableLayout,
// SwipeView/SwipeItems): one view per item built from the template, BindingContext = item, following
// INotifyCollectionChanged (Add/Insert/Remove/Replace/Move/Reset) of the ItemsSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        public Func<object> LoadTemplate { get; set; }
        /// <summary>
        /// With no LoadTemplate this stub returns null, and ItemsTracker.Create then shows a Label
        /// instead. Xamarin.Forms throws InvalidOperationException when LoadTemplate is null.
        /// </summary>
        public object CreateContent() => LoadTemplate?.Invoke();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        public event EventHandler Tapped;
        public void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set { Disown(_view); _view = value; Adopt(value); OnPropertyChanged(); }
        }
        public override IEnumerable<Element> LogicalChildren => _view == null ? new Element[0] : new Element[] { _view };
    }

    /// <summary>Keeps one element per item of an ItemsSource for an owner element, following collection changes.</summary>
    internal sealed class ItemsTracker
    {
        readonly Element _owner;
        readonly Func<DataTemplate> _template;
        readonly Action _changed;
        IEnumerable _source;
        public readonly List<Element> Views = new List<Element>();

        public ItemsTracker(Element owner, Func<DataTemplate> template, Action changed = null)
        {
            _owner = owner;
            _template = template;
            _changed = changed;
        }

        public void SetSource(IEnumerable source)
        {
            if (_source is INotifyCollectionChanged old)
                old.CollectionChanged -= OnChanged;
            _source = source;
            if (_source is INotifyCollectionChanged now)
                now.CollectionChanged += OnChanged;
            Rebuild();
        }

        public void Rebuild()
        {
            foreach (var v in Views)
                Remove(v);
            Views.Clear();
            if (_source != null)
                foreach (var item in _source)
                    Views.Add(Create(item));
            _changed?.Invoke();
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int at = e.NewStartingIndex < 0 ? Views.Count : e.NewStartingIndex;
                    foreach (var item in e.NewItems)
                        Views.Insert(at++, Create(item));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        Remove(Views[e.OldStartingIndex]);
                        Views.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Remove(Views[e.NewStartingIndex + i]);
                        Views[e.NewStartingIndex + i] = Create(e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    var moved = Views[e.OldStartingIndex];
                    Views.RemoveAt(e.OldStartingIndex);
                    Views.Insert(e.NewStartingIndex, moved);
                    break;
                default:
                    Rebuild();
                    return;
            }
            _changed?.Invoke();
        }

        Element Create(object item)
        {
            var t = _template();
            if (t is DataTemplateSelector sel)
                t = sel.SelectTemplate(item, _owner);
            // With no template, or a template yielding null, every item gets a Label showing
            // item.ToString(), and this also holds for ListView. A Xamarin.Forms ListView without
            // an ItemTemplate builds a TextCell for each item.
            var content = t?.CreateContent() ?? new Label { Text = item?.ToString() };
            var el = content as Element ?? new Label { Text = content.ToString() };
            el.BindingContext = item;
            el.Parent = _owner;
            return el;
        }

        void Remove(Element e)
        {
            if (e.Parent == _owner)
                e.Parent = null;
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Tracker.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Tracker.Rebuild());

        internal readonly ItemsTracker Tracker;
        protected ItemsView() { Tracker = new ItemsTracker(this, () => ItemTemplate); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        /// <summary>Host hook: the element built for each item (a Cell for ListView templates returning one), in item order.</summary>
        public IReadOnlyList<Element> ItemViews => Tracker.Views;
        public override IEnumerable<Element> LogicalChildren => Tracker.Views.ToList();

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class CollectionView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create("SelectionMode", typeof(SelectionMode), typeof(CollectionView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(CollectionView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CollectionView)b).SelectedItemChanged(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create("SelectionChangedCommand", typeof(ICommand), typeof(CollectionView), null);

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void SelectedItemChanged(object o, object n)
        {
            // The command always gets null and runs without a CanExecute check. Xamarin.Forms
            // passes SelectionChangedCommandParameter and runs the command only when CanExecute
            // allows it.
            SelectionChangedCommand?.Execute(null);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n }));
        }
    }

    /// <summary>Shows one item at a time: the view of CurrentItem (the first item's while none is current).</summary>
    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create("CurrentItem", typeof(object), typeof(CarouselView), null, BindingMode.TwoWay);

        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                var shown = Tracker.Views.FirstOrDefault(v => Equals(v.BindingContext, CurrentItem)) ?? Tracker.Views.FirstOrDefault();
                return shown == null ? new Element[0] : new[] { shown };
            }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : ItemsView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create("HasUnevenRows", typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create("RowHeight", typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create("SeparatorVisibility", typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create("Header", typeof(object), typeof(ListView), null);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create("Footer", typeof(object), typeof(ListView), null);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public new event EventHandler<ScrolledEventArgs> Scrolled;

        public ListView() { }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler Refreshing;

        public override IEnumerable<Element> LogicalChildren
            => new[] { Header as Element }.Concat(base.LogicalChildren).Concat(new[] { Footer as Element }).Where(e => e != null).ToList();

        int IndexOf(object item)
        {
            int i = 0;
            foreach (var o in ItemsSource ?? new object[0])
            {
                if (Equals(o, item)) return i;
                i++;
            }
            return -1;
        }

        /// <summary>Host hook: a tap on an item (selects it, then ItemTapped).</summary>
        public void SendItemTapped(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, IndexOf(item)));
        }

        /// <summary>Host hook: an item scrolled into view.</summary>
        public void SendItemAppearing(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, IndexOf(item)));
    }

    /// <summary>ItemsSource/ItemTemplate attached to any Layout&lt;View&gt;: children follow the source.</summary>
    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Tracker(b).SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Tracker(b).Rebuild());
        static readonly BindableProperty TrackerProperty = BindableProperty.CreateAttached("Tracker", typeof(object), typeof(BindableLayout), null);

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        static ItemsTracker Tracker(BindableObject b)
        {
            if (b.GetValue(TrackerProperty) is ItemsTracker t)
                return t;
            var layout = (Layout<View>)b;
            ItemsTracker tr = null;
            tr = new ItemsTracker(layout, () => GetItemTemplate(layout), () =>
            {
                // On every source change this stub clears all of the layout's Children and adds
                // them back. The Xamarin.Forms BindableLayout inserts, removes, replaces or moves
                // only the children the change touches.
                layout.Children.Clear();
                foreach (var v in tr.Views)
                    layout.Children.Add(v as View ?? (v as ViewCell)?.View);
            });
            b.SetValue(TrackerProperty, tr);
            return tr;
        }
    }

    public interface ISwipeItem { }

    public class SwipeItem : Element, ISwipeItem
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SwipeItem), null);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(SwipeItem), Color.Default);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(SwipeItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(SwipeItem), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler<EventArgs> Invoked;

        /// <summary>Host hook: the user invoked this swipe item (Command, then Invoked with sender = this item).</summary>
        public void SendInvoked()
        {
            // Command runs here even when CanExecute is false. In Xamarin.Forms a swipe item's
            // enabled state follows CanExecute, and a disabled item does not run its command.
            Command?.Execute(CommandParameter);
            Invoked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SwipeItemView : ContentView, ISwipeItem
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(SwipeItemView), null);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public event EventHandler<EventArgs> Invoked;

        /// <summary>Host hook: the user invoked this swipe item view.</summary>
        public void SendInvoked()
        {
            // The command always receives null and runs without a CanExecute check. The
            // Xamarin.Forms SwipeItemView has a CommandParameter, which it passes, and it runs the
            // command only when CanExecute allows it.
            Command?.Execute(null);
            Invoked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SwipeItems : Element, IList<ISwipeItem>
    {
        readonly ElementCollection<ISwipeItem> _items;
        public SwipeItems() { _items = new ElementCollection<ISwipeItem>(i => Adopt(i as Element), i => Disown(i as Element)); }
        public SwipeMode Mode { get; set; }
        public SwipeBehaviorOnInvoked SwipeBehaviorOnInvoked { get; set; }
        public ISwipeItem this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(ISwipeItem item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public bool Contains(ISwipeItem item) => _items.Contains(item);
        public void CopyTo(ISwipeItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<ISwipeItem> GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(ISwipeItem item) => _items.IndexOf(item);
        public void Insert(int index, ISwipeItem item) => _items.Insert(index, item);
        public bool Remove(ISwipeItem item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Content")]
    public class SwipeView : ContentView
    {
        public static readonly BindableProperty LeftItemsProperty = BindableProperty.Create("LeftItems", typeof(SwipeItems), typeof(SwipeView), null, defaultValueCreator: b => ((SwipeView)b).NewItems());
        public static readonly BindableProperty RightItemsProperty = BindableProperty.Create("RightItems", typeof(SwipeItems), typeof(SwipeView), null, defaultValueCreator: b => ((SwipeView)b).NewItems());
        public static readonly BindableProperty TopItemsProperty = BindableProperty.Create("TopItems", typeof(SwipeItems), typeof(SwipeView), null, defaultValueCreator: b => ((SwipeView)b).NewItems());
        public static readonly BindableProperty BottomItemsProperty = BindableProperty.Create("BottomItems", typeof(SwipeItems), typeof(SwipeView), null, defaultValueCreator: b => ((SwipeView)b).NewItems());

        SwipeItems NewItems()
        {
            var s = new SwipeItems();
            Adopt(s);
            return s;
        }

        public SwipeItems LeftItems { get => (SwipeItems)GetValue(LeftItemsProperty); set => SetValue(LeftItemsProperty, value); }
        public SwipeItems RightItems { get => (SwipeItems)GetValue(RightItemsProperty); set => SetValue(RightItemsProperty, value); }
        public SwipeItems TopItems { get => (SwipeItems)GetValue(TopItemsProperty); set => SetValue(TopItemsProperty, value); }
        public SwipeItems BottomItems { get => (SwipeItems)GetValue(BottomItemsProperty); set => SetValue(BottomItemsProperty, value); }
    }
}
