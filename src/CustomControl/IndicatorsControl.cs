/*
 * A horizontal row of Frame dots, centered and placed at the bottom of its parent. Show rebuilds
 * the whole row each time from the two style properties, so changing a style alone restyles
 * nothing until the next Show.
 */
using Xamarin.Forms;

namespace WelnoLin.CustomControl
{
    // One indicator per item of the parent CardsView, the selected one styled apart.
    public class IndicatorsControl : StackLayout
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null);
        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null);

        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
        }

        public Style SelectedIndicatorStyle
        {
            get => (Style)GetValue(SelectedIndicatorStyleProperty);
            set => SetValue(SelectedIndicatorStyleProperty, value);
        }

        public Style UnselectedIndicatorStyle
        {
            get => (Style)GetValue(UnselectedIndicatorStyleProperty);
            set => SetValue(UnselectedIndicatorStyleProperty, value);
        }

        /// <summary>
        /// Clears the row and re-adds count frames, e.g. Show(1, 3) gives three frames with the
        /// second one using the selected style. An index outside 0..count-1 leaves every frame
        /// unselected, and a count of 0 or less leaves the row empty.
        /// </summary>
        internal void Show(int selectedIndex, int count)
        {
            Children.Clear();
            for (int i = 0; i < count; i++)
                Children.Add(new Frame { Style = i == selectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle });
        }
    }
}
