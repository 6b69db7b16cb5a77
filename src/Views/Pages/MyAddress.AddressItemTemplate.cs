/*
 * Builds, in code, the visual tree for one row of the address list: a ViewCell holding a bordered
 * PancakeView that wraps a SwipeView, whose content is a tappable horizontal stack with two
 * side-by-side detail grids of caption and value labels. LoadDataTemplate assembles the pieces and
 * wires swipe and tap events to handlers on Root, so Root must be set before it runs.
 * CreateDetailGrid and CreateLabel supply the repeated grid shape and label styling, and each
 * label places itself by row and column. Values come from bindings against the cell's item, and
 * colours, fonts and styles come from dynamic resources.
 */
using WelnoLin.Languages;
using WelnoLin.Views.CustomView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelnoLin.Views.Pages
{
    public partial class MyAddress : Base.BasePage
    {
        private sealed partial class AddressItemTemplate
        {
            internal object[] ParentValues;
            /// <summary>
            /// Owning page whose handlers receive the swipe and tap events; if it is null, the
            /// event subscriptions in LoadDataTemplate throw a NullReferenceException.
            /// </summary>
            internal MyAddress Root;

            /// <summary>
            /// Returns a fresh cell on each call, so every row gets its own controls and event
            /// subscriptions; the list sets each cell's BindingContext to its item, which the
            /// string-path bindings below read.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Gives each cell its own name scope, so element names inside one row do not clash
                // with those in other rows.
                NameScope.SetNameScope(cell, new NameScope());

                var frame = new PancakeView();
                frame.SetValue(Layout.PaddingProperty, new Thickness(0d));
                frame.SetDynamicResource(PancakeView.BorderColorProperty, "MainColor");
                // Border thickness follows the item's BC property, so it can change per row
                // without rebuilding the cell.
                frame.SetBinding(PancakeView.BorderThicknessProperty, "BC");
                frame.HeightRequest = 100d;
                frame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");

                var swipeView = new SwipeView();

                var deleteItem = new SwipeItem
                {
                    Text = AppResources.Delete,
                    BackgroundColor = Color.FromRgb(243, 71, 112)
                };
                // Binding ClassId to the item's ID lets the invoked handler tell which address the
                // swipe came from, since the sender is the SwipeItem, not the row.
                deleteItem.SetBinding(Element.ClassIdProperty, "ID");
                deleteItem.Invoked += Root.SwipeItem_Invoked;
                // Execute mode runs the item as soon as the swipe completes, without first
                // revealing a button to tap.
                var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
                leftItems.Add(deleteItem);
                swipeView.LeftItems = leftItems;

                var primaryItem = new SwipeItem
                {
                    Text = AppResources.SetPrimary
                };
                primaryItem.SetBinding(Element.ClassIdProperty, "ID");
                primaryItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "MainColor");
                primaryItem.Invoked += Root.SwipeItem_Invoked_1;
                var rightItems = new SwipeItems { Mode = SwipeMode.Execute };
                rightItems.Add(primaryItem);
                swipeView.RightItems = rightItems;

                var outerStack = new StackLayout();

                var itemStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                itemStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                var tap = new TapGestureRecognizer();
                // The tap recognizer sits on the inner stack, so taps on the labels reach
                // Root.ProductDetailClick, while swipes are handled by the surrounding SwipeView.
                tap.Tapped += Root.ProductDetailClick;
                itemStack.GestureRecognizers.Add(tap);

                var mainGrid = new Grid();
                // Two star columns of weight 1 each split the row width evenly, for example 180
                // and 180 on a 360-wide row.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

                var leftGrid = CreateDetailGrid();
                leftGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

                var titleCaption = CreateLabel("VerdanaProBold", LayoutOptions.StartAndExpand, 0, 0);
                titleCaption.Text = AppResources.AddressTitle;
                leftGrid.Children.Add(titleCaption);

                var titleValue = CreateLabel("VerdanaProLight", LayoutOptions.CenterAndExpand, 0, 1);
                titleValue.SetBinding(Label.TextProperty, "Name");
                leftGrid.Children.Add(titleValue);

                var areaCaption = CreateLabel("VerdanaProBold", LayoutOptions.StartAndExpand, 1, 0);
                areaCaption.Text = AppResources.Area;
                leftGrid.Children.Add(areaCaption);

                var areaValue = CreateLabel("VerdanaProLight", LayoutOptions.CenterAndExpand, 1, 1);
                areaValue.SetBinding(Label.TextProperty, "Area");
                leftGrid.Children.Add(areaValue);

                var streetCaption = CreateLabel("VerdanaProBold", LayoutOptions.StartAndExpand, 2, 0);
                streetCaption.Text = AppResources.Street;
                leftGrid.Children.Add(streetCaption);

                var streetValue = CreateLabel("VerdanaProLight", LayoutOptions.Center, 2, 1);
                streetValue.SetBinding(Label.TextProperty, "Street");
                leftGrid.Children.Add(streetValue);

                // The left grid has no column set, so it defaults to column 0.
                mainGrid.Children.Add(leftGrid);

                var rightGrid = CreateDetailGrid();
                // The column must be set before the grid is added so it lands in the right half
                // instead of overlapping the left one.
                Grid.SetColumn(rightGrid, 1);

                var buildingCaption = CreateLabel("VerdanaProBold", LayoutOptions.StartAndExpand, 0, 0);
                buildingCaption.Text = AppResources.BuildingName;
                rightGrid.Children.Add(buildingCaption);

                var buildingValue = CreateLabel("VerdanaProLight", LayoutOptions.Center, 0, 1);
                buildingValue.SetBinding(Label.TextProperty, "BuildingName");
                rightGrid.Children.Add(buildingValue);

                var floorCaption = CreateLabel("VerdanaProBold", LayoutOptions.StartAndExpand, 1, 0);
                floorCaption.Text = AppResources.Floor;
                rightGrid.Children.Add(floorCaption);

                var floorValue = CreateLabel("VerdanaProLight", LayoutOptions.Center, 1, 1);
                floorValue.SetBinding(Label.TextProperty, "Floor");
                rightGrid.Children.Add(floorValue);

                // The right grid fills only rows 0 and 1; its third Auto row stays empty and takes
                // no height.
                mainGrid.Children.Add(rightGrid);

                itemStack.Children.Add(mainGrid);
                outerStack.Children.Add(itemStack);
                // Views are attached from the innermost outwards, and the frame becomes the cell's
                // only view.
                swipeView.Content = outerStack;
                frame.Content = swipeView;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// Shared shape for both detail grids: an Auto caption column, an Auto value column and
            /// three Auto rows, so each size fits its labels.
            /// </summary>
            private static Grid CreateDetailGrid()
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(10d)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                return grid;
            }

            /// <summary>
            /// Builds one styled label and sets its Grid row and column as attached properties;
            /// they take effect only once the caller adds it to a Grid's Children.
            /// </summary>
            private static Label CreateLabel(string fontKey, LayoutOptions horizontalOptions, int row, int column)
            {
                var label = new Label
                {
                    FontSize = 15d,
                    HorizontalOptions = horizontalOptions,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Font and text colour are dynamic resources, so they update if the app's resource
                // dictionary changes, such as on a theme switch.
                label.SetDynamicResource(Label.FontFamilyProperty, fontKey);
                label.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                return label;
            }
        }
    }
}
