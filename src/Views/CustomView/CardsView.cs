/*
 * Displays one item of a list at a time: the item at SelectedIndex is turned into a view through
 * ItemTemplate, and every IndicatorsControl among the grid's children is told the position and the
 * count. Changing ItemsSource, ItemTemplate or SelectedIndex runs ShowCurrent. ShowCurrent throws
 * away the previous item view and builds a new one, after CurrentIndex has mapped SelectedIndex
 * into range. Only an index change raises ItemAppeared.
 */
using System.Collections;
using System.Linq;
using WelnoLin.CustomControl;
using WelnoLin.CustomEventArgs;
using WelnoLin.Delegate;
using WelnoLin.Processors;
using Xamarin.Forms;

namespace WelnoLin.Views.CustomView
{
    // Shows the view of the item at SelectedIndex; IndicatorsControl children show the position.
    public class CardsView : Grid
    {
        /// <summary>
        /// Replacing the list or the template redraws without raising ItemAppeared. Adding or
        /// removing items inside the same list triggers nothing, since only these property changes
        /// call ShowCurrent.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CardsView), null, propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCurrent(false));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null, propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCurrent(false));
        /// <summary>
        /// The stored value may lie outside the list. CurrentIndex wraps or clamps it only for
        /// display, and the property keeps the value as set.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCurrent(true));
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty SlideShowDurationProperty = BindableProperty.Create(nameof(SlideShowDuration), typeof(int), typeof(CardsView), 0);
        public static readonly BindableProperty IsRightToLeftFlowDirectionEnabledProperty = BindableProperty.Create(nameof(IsRightToLeftFlowDirectionEnabled), typeof(bool), typeof(CardsView), false);

        /// <summary>
        /// The single item view this control added, kept so the next redraw removes just it and
        /// leaves other children, such as indicators, in place.
        /// </summary>
        private View CurrentView;

        // the swipe processors shape a finger's drag, which nothing here plays: they are taken and not kept
        public CardsView(BaseCarouselFrontViewProcessor frontViewProcessor, BaseCarouselBackViewProcessor backViewProcessor)
        {
        }

        public event CardsViewItemAppearedHandler ItemAppeared;

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        public int SlideShowDuration
        {
            get => (int)GetValue(SlideShowDurationProperty);
            set => SetValue(SlideShowDurationProperty, value);
        }

        public bool IsRightToLeftFlowDirectionEnabled
        {
            get => (bool)GetValue(IsRightToLeftFlowDirectionEnabledProperty);
            set => SetValue(IsRightToLeftFlowDirectionEnabledProperty, value);
        }

        public int ItemsCount => ItemsSource?.Count ?? 0;

        void ShowCurrent(bool raiseAppeared)
        {
            if (CurrentView != null)
                Children.Remove(CurrentView);
            CurrentView = null;
            var index = CurrentIndex();
            if (index >= 0 && ItemTemplate != null)
            {
                // A fresh view is built on every redraw. A template whose root is a ViewCell is
                // unwrapped to its View; any other root is cast to View.
                var content = ItemTemplate.CreateContent();
                CurrentView = content is ViewCell cell ? cell.View : (View)content;
                CurrentView.BindingContext = ItemsSource[index];
                // Index 0 puts the card first among the grid's children, so views declared with
                // the control, such as indicators, come after it and are drawn on top.
                Children.Insert(0, CurrentView);
            }
            // With an empty list the index is -1, so indicators receive (-1, 0) and no card is
            // shown.
            foreach (var indicators in Children.OfType<IndicatorsControl>())
                indicators.Show(index, ItemsCount);
            if (raiseAppeared && index >= 0)
                ItemAppeared?.Invoke(this, new ItemAppearedEventArgs(index));
        }

        int CurrentIndex()
        {
            var count = ItemsCount;
            if (count == 0)
                return -1;
            // Wraps any integer into range: with 3 items, SelectedIndex -1 gives ((-1 % 3) + 3) %
            // 3 = 2, and 4 gives 1.
            if (IsCyclical)
                return ((SelectedIndex % count) + count) % count;
            // Otherwise it clamps: with 3 items, 5 shows item 2 and -2 shows item 0.
            return System.Math.Max(0, System.Math.Min(SelectedIndex, count - 1));
        }
    }

    public class CarouselView : CardsView
    {
        public CarouselView(BaseCarouselFrontViewProcessor frontViewProcessor, BaseCarouselBackViewProcessor backViewProcessor) : base(frontViewProcessor, backViewProcessor)
        {
        }
    }
}
