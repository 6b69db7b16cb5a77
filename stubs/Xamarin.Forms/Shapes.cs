// Stand-in for Xamarin.Forms.Shapes (Shape, Ellipse) and Brush/SolidColorBrush with the implicit Color → Brush.
namespace Xamarin.Forms
{
    /// <summary>
    /// Shape here has only Fill, while Xamarin.Forms Shape also carries Stroke, StrokeThickness and
    /// Aspect.
    /// </summary>
    public abstract class Brush : Element
    {
        public static implicit operator Brush(Color color) => new SolidColorBrush(color);
    }

    public class SolidColorBrush : Brush
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(SolidColorBrush), Color.Default);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public override bool Equals(object obj) => obj is SolidColorBrush b && b.Color == Color;
        public override int GetHashCode() => Color.GetHashCode();
    }
}

namespace Xamarin.Forms.Shapes
{
    public abstract class Shape : View
    {
        public static readonly BindableProperty FillProperty = BindableProperty.Create("Fill", typeof(Brush), typeof(Shape), null);
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    }

    public sealed class Ellipse : Shape { }
}
