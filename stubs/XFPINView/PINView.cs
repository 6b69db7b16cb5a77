// Stands in for XFPINView: a PIN entry view whose PINValue (two-way) the user types through the PINValue setter, which
// raises PINEntryCompleted once the value (already pushed to its binding source) has PINLength characters.
// The box look settings are kept only.
using System;
using Xamarin.Forms;
using XFPINView.Helpers;

namespace XFPINView
{
    /// <summary>
    /// Nothing is drawn in this stub: IsPassword, Color, the Box settings and AutoDismissKeyboard
    /// are only stored, whereas XFPINView builds a visible box for each of the PINLength digits
    /// from them.
    /// </summary>
    public class PINView : ContentView
    {
        public static readonly BindableProperty PINValueProperty = BindableProperty.Create("PINValue", typeof(string), typeof(PINView), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PINLengthProperty = BindableProperty.Create("PINLength", typeof(int), typeof(PINView), 4);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(PINView), false);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty BoxBorderColorProperty = BindableProperty.Create("BoxBorderColor", typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty BoxBackgroundColorProperty = BindableProperty.Create("BoxBackgroundColor", typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty BoxFocusColorProperty = BindableProperty.Create("BoxFocusColor", typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty BoxFocusAnimationProperty = BindableProperty.Create("BoxFocusAnimation", typeof(FocusAnimationType), typeof(PINView), FocusAnimationType.ZoomInOut);
        public static readonly BindableProperty BoxShapeProperty = BindableProperty.Create("BoxShape", typeof(BoxShapeType), typeof(PINView), BoxShapeType.RoundCorner);
        public static readonly BindableProperty AutoDismissKeyboardProperty = BindableProperty.Create("AutoDismissKeyboard", typeof(bool), typeof(PINView), false);

        public string PINValue
        {
            get => (string)GetValue(PINValueProperty);
            set
            {
                SetValue(PINValueProperty, value);
                if ((value ?? "").Length == PINLength)
                    PINEntryCompleted?.Invoke(this, new PINCompletedEventArgs());
            }
        }
        public int PINLength { get => (int)GetValue(PINLengthProperty); set => SetValue(PINLengthProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color BoxBorderColor { get => (Color)GetValue(BoxBorderColorProperty); set => SetValue(BoxBorderColorProperty, value); }
        public Color BoxBackgroundColor { get => (Color)GetValue(BoxBackgroundColorProperty); set => SetValue(BoxBackgroundColorProperty, value); }
        public Color BoxFocusColor { get => (Color)GetValue(BoxFocusColorProperty); set => SetValue(BoxFocusColorProperty, value); }
        public FocusAnimationType BoxFocusAnimation { get => (FocusAnimationType)GetValue(BoxFocusAnimationProperty); set => SetValue(BoxFocusAnimationProperty, value); }
        public BoxShapeType BoxShape { get => (BoxShapeType)GetValue(BoxShapeProperty); set => SetValue(BoxShapeProperty, value); }
        public bool AutoDismissKeyboard { get => (bool)GetValue(AutoDismissKeyboardProperty); set => SetValue(AutoDismissKeyboardProperty, value); }

        public event EventHandler<PINCompletedEventArgs> PINEntryCompleted;
    }
}

namespace XFPINView.Helpers
{
    public class PINCompletedEventArgs : EventArgs
    {
    }

    public enum BoxShapeType { RoundCorner }

    public enum FocusAnimationType { ZoomInOut }
}
