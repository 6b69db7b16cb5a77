/*
 * A row of four order-status labels. The first Step labels get a check mark and the MainColor
 * resource, and the rest get DescLabelColor. E.g. Step = 2 marks the first two; 0 or less marks
 * none, and 4 or more marks all.
 */
using WelnoLin.Languages;
using Xamarin.Forms;

namespace WelnoLin.CustomControl
{
    public class StepProgressBar : StackLayout
    {
        public static readonly BindableProperty StepProperty = BindableProperty.Create(nameof(Step), typeof(int), typeof(StepProgressBar), 0,
            propertyChanged: (bindable, oldValue, newValue) => ((StepProgressBar)bindable).ShowSteps());

        private readonly string[] Steps = { AppResources.OnHold, AppResources.PreparationInProgress, AppResources.DeliveryInProgress, AppResources.Delivered };

        public int Step
        {
            get => (int)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public StepProgressBar()
        {
            Orientation = StackOrientation.Horizontal;
            foreach (var step in Steps)
            {
                Children.Add(new Label { FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand });
            }
            // This call is needed because the default Step of 0 fires no change callback.
            ShowSteps();
        }

        private void ShowSteps()
        {
            for (int i = 0; i < Steps.Length; i++)
            {
                var label = (Label)Children[i];
                label.Text = (i < Step ? "✓ " : "") + Steps[i];
                label.SetDynamicResource(Label.TextColorProperty, i < Step ? "MainColor" : "DescLabelColor");
            }
        }
    }
}
