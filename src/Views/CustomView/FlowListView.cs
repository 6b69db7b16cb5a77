/*
 * Lays out a flat list as a grid by grouping FlowItemsSource into rows of FlowColumnCount items
 * and handing those rows to the underlying ListView. Each cell of that ListView shows one row
 * horizontally through a RepeaterView and FlowColumnTemplate. BuildRows rebuilds every row when
 * the source, the column count or the template changes. When the source raises collection changes,
 * items appended at its end are added to the rows in place, and any other change rebuilds.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WelnoLin.CustomControl;
using Xamarin.Forms;

namespace WelnoLin.Views.CustomView
{
    public enum FlowColumnExpand
    {
        None
    }

    public class FlowListView : ListView
    {
        /// <summary>
        /// Only this property hooks the list's change events. FlowColumnExpand has no change
        /// callback, so setting it reorganizes nothing.
        /// </summary>
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null, propertyChanged: OnFlowItemsSourceChanged);
        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1, propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).BuildRows());
        public static readonly BindableProperty FlowColumnExpandProperty = BindableProperty.Create(nameof(FlowColumnExpand), typeof(FlowColumnExpand), typeof(FlowListView), FlowColumnExpand.None);
        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).BuildRows());

        // Each row of the list holds up to FlowColumnCount items; a row is shown as a horizontal RepeaterView.
        private readonly ObservableCollection<ObservableCollection<object>> Rows = new ObservableCollection<ObservableCollection<object>>();

        /// <summary>
        /// The inner ListView is bound to Rows with a row template, so callers set FlowItemsSource
        /// and FlowColumnTemplate. Assigning ItemsSource or ItemTemplate directly would replace
        /// this wiring.
        /// </summary>
        public FlowListView()
        {
            ItemTemplate = new DataTemplate(CreateRowCell);
            ItemsSource = Rows;
        }

        public static void Init()
        {
        }

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public FlowColumnExpand FlowColumnExpand
        {
            get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty);
            set => SetValue(FlowColumnExpandProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        static void OnFlowItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (FlowListView)bindable;
            // Unhooking the old list first keeps edits to a discarded list from rewriting the rows
            // of the new one.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= list.FlowItemsSource_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += list.FlowItemsSource_CollectionChanged;
            list.BuildRows();
        }

        void FlowItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A column count of 0 or less is treated as one column.
            var columns = System.Math.Max(1, FlowColumnCount);
            // This fast path is only for items appended at the end: they fill the last row, then
            // start new rows. With 3 columns and rows of 3, 3, 1, appending two items makes 3, 3,
            // 3.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex == FlowItemsSource.Count - e.NewItems.Count)
            {
                foreach (var item in e.NewItems)
                {
                    if (Rows.Count > 0 && Rows[Rows.Count - 1].Count < columns)
                        Rows[Rows.Count - 1].Add(item);
                    else
                        Rows.Add(new ObservableCollection<object> { item });
                }
            }
            else
            {
                // Removals, moves, replacements, resets and inserts before the end rebuild every
                // row.
                BuildRows();
            }
        }

        void BuildRows()
        {
            Rows.Clear();
            // With no source or no column template, the list stays empty.
            if (FlowItemsSource == null || FlowColumnTemplate == null)
                return;
            var columns = System.Math.Max(1, FlowColumnCount);
            // Seven items in 3 columns give rows [0,1,2], [3,4,5] and [6]; only the last row can
            // be short.
            for (int i = 0; i < FlowItemsSource.Count; i += columns)
            {
                var row = new ObservableCollection<object>();
                for (int j = i; j < i + columns && j < FlowItemsSource.Count; j++)
                    row.Add(FlowItemsSource[j]);
                Rows.Add(row);
            }
        }

        object CreateRowCell()
        {
            // FlowColumnTemplate is read when each row cell is created. The binding to "." gives
            // the RepeaterView the cell's binding context, which is that row's collection, as its
            // items.
            var row = new RepeaterView { Orientation = StackOrientation.Horizontal, ItemTemplate = FlowColumnTemplate };
            row.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("."));
            return new ViewCell { View = row };
        }
    }
}
