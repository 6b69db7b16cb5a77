/*
 * A stack layout that builds one child view per item of ItemsSource from ItemTemplate. When the
 * source raises collection events, adds and removes with a known index are applied to Children in
 * place, and any other event rebuilds the whole list. Setting either property also rebuilds it.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace WelnoLin.CustomControl
{
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).Populate());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Moves the collection subscription from the old source to the new one, so a replaced list
        /// stops updating this view, then rebuilds. A plain enumerable gets one build and no later
        /// updates.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= repeater.ItemsSource_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += repeater.ItemsSource_CollectionChanged;
            repeater.Populate();
        }

        void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemTemplate == null)
                return;
            // Each new item is inserted at its index, e.g. two items added at 3 become Children 3
            // and 4.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                    Children.Insert(e.NewStartingIndex + i, CreateItemView(e.NewItems[i]));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                // Removing at the same index each time works because every removal shifts the next
                // child down, e.g. removing two items at 3 calls RemoveAt(3) twice.
                for (int i = 0; i < e.OldItems.Count; i++)
                    Children.RemoveAt(e.OldStartingIndex);
            }
            else
            {
                // Reset, Replace, Move, and adds or removes that carry no index all rebuild
                // everything.
                Populate();
            }
        }

        void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
                Children.Add(CreateItemView(item));
        }

        /// <summary>
        /// A template may yield a View or a ViewCell, and for a ViewCell its View is used. Any
        /// other content makes the cast throw. The item becomes the binding context of both the
        /// cell and the view.
        /// </summary>
        View CreateItemView(object item)
        {
            var content = ItemTemplate.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = item;
                content = cell.View;
            }
            var view = (View)content;
            view.BindingContext = item;
            return view;
        }
    }
}
