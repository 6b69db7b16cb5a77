// Stand-in for the Xamarin.Forms value types, enums and type converters (Color, Thickness, CornerRadius, LayoutOptions,
// GridLength, Size, Keyboard, Visual ...) and the string/implicit conversions XAML and bindings need.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Xamarin.Forms
{
    /// <summary>
    /// Several enums hold only some Xamarin.Forms members, so numbers can differ:
    /// LineBreakMode.WordWrap is 0 here but 1 in Xamarin.Forms, where NoWrap comes first, and
    /// FontAttributes lacks Italic.
    /// </summary>
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum LineBreakMode { WordWrap, CharacterWrap, TailTruncation }
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Default, Never }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum SeparatorVisibility { Default, None }
    public enum ScrollToPosition { Center, End }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum SelectionMode { None }
    public enum TargetIdiom { Phone, Tablet, Desktop, TV, Watch }
    public enum SwipeMode { Execute }
    public enum SwipeBehaviorOnInvoked { Auto, RemainOpen }
    public enum LayoutAlignment { Start, Center, End, Fill }

    [JsonObject(MemberSerialization.OptIn)]
    public struct Color
    {
        [JsonProperty] public double R { get; }
        [JsonProperty] public double G { get; }
        [JsonProperty] public double B { get; }
        [JsonProperty] public double A { get; }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        /// <summary>
        /// Channels are stored unclamped, unlike Xamarin.Forms, which clamps each to 0..1;
        /// FromRgb(510, 0, 0) gives R = 2 here.
        /// </summary>
        [JsonConstructor]
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }

        /// <summary>
        /// Any negative red counts as default here, while Xamarin.Forms keeps a separate mode, so
        /// new Color(-0.5, 0, 0) reads as default here but as black there.
        /// </summary>
        public bool IsDefault => R < 0;
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        public static Color FromHex(string hex)
        {
            hex = (hex ?? "").Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length != 6 && hex.Length != 8)
                return Default;
            uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            double a = hex.Length == 8 ? (v >> 24) / 255.0 : 1;
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, a);
        }

        public string ToHex() => string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(A * 255), (int)(R * 255), (int)(G * 255), (int)(B * 255));

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color LightGray = FromHex("#D3D3D3");
        public static readonly Color DarkGray = FromHex("#A9A9A9");

        public override bool Equals(object obj) => obj is Color c && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R, G, B, A).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => IsDefault ? "Default" : ToHex();

        /// <summary>
        /// Accepts hex and the names of static fields only; the Xamarin.Forms converter also reads
        /// rgb(), rgba(), hsl() and hsla() forms.
        /// </summary>
        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
                return FromHex(s);
            if (s.StartsWith("Color.", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(6);
            var f = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null)
                return (Color)f.GetValue(null);
            throw new FormatException("Cannot convert \"" + s + "\" into Color");
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public struct Thickness
    {
        [JsonProperty] public double Left { get; set; }
        [JsonProperty] public double Top { get; set; }
        [JsonProperty] public double Right { get; set; }
        [JsonProperty] public double Bottom { get; set; }
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        [JsonConstructor]
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        /// <summary>
        /// Only the double conversion exists; Xamarin.Forms also converts a Size into a Thickness.
        /// </summary>
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";

        internal static Thickness Parse(string s)
        {
            var d = Conv.Doubles(s);
            switch (d.Length)
            {
                case 1: return new Thickness(d[0]);
                case 2: return new Thickness(d[0], d[1]);
                case 4: return new Thickness(d[0], d[1], d[2], d[3]);
            }
            throw new FormatException("Cannot convert \"" + s + "\" into Thickness");
        }
    }

    public struct CornerRadius
    {
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        [JsonConstructor]
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        {
            TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight;
        }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);

        internal static CornerRadius Parse(string s)
        {
            var d = Conv.Doubles(s);
            // Any count other than four uses the first number, so "5,10" gives a uniform 5 and an
            // empty string throws IndexOutOfRangeException; Xamarin.Forms rejects counts other
            // than one or four.
            return d.Length == 4 ? new CornerRadius(d[0], d[1], d[2], d[3]) : new CornerRadius(d[0]);
        }
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        internal static LayoutOptions Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("LayoutOptions.", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(14);
            var f = typeof(LayoutOptions).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f == null)
                throw new FormatException("Cannot convert \"" + s + "\" into LayoutOptions");
            return (LayoutOptions)f.GetValue(null);
        }
    }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        /// <summary>
        /// Negative or NaN values are accepted here; Xamarin.Forms throws ArgumentException for
        /// them.
        /// </summary>
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);

        internal static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase))
                return Auto;
            if (s.EndsWith("*"))
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }

        internal static Size Parse(string s)
        {
            var d = Conv.Doubles(s);
            return new Size(d[0], d.Length > 1 ? d[1] : d[0]);
        }
    }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public override string ToString() => _name;

        internal static Keyboard Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("Keyboard.", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(9);
            var p = typeof(Keyboard).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            // Unknown names fall back to Default here, whereas Xamarin.Forms throws; Chat, Email,
            // Plain and Url are also absent.
            return (Keyboard)p?.GetValue(null) ?? Default;
        }
    }

    public interface IVisual { }
    public static class VisualMarker
    {
        sealed class Marker : IVisual { public string Name; public override string ToString() => Name; }
        public static IVisual MatchParent { get; } = new Marker { Name = "MatchParent" };
        public static IVisual Default { get; } = new Marker { Name = "Default" };
        public static IVisual Material { get; } = new Marker { Name = "Material" };
        internal static IVisual Named(string name) => new Marker { Name = name };
    }

    /// <summary>Base of the string converters XAML applies (ConvertFromInvariantString).</summary>
    public abstract class TypeConverter
    {
        /// <summary>
        /// Only this member exists and it is abstract; in Xamarin.Forms it is virtual, beside
        /// CanConvertFrom and ConvertFrom.
        /// </summary>
        public abstract object ConvertFromInvariantString(string value);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
        public string ConverterTypeName { get; }
    }

    public class VisualTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "material": return VisualMarker.Material;
                case "default": return VisualMarker.Default;
                case "matchparent": return VisualMarker.MatchParent;
                default: return VisualMarker.Named(value);
            }
        }
    }

    /// <summary>Conversions used by SetValue, bindings and the XAML loader.</summary>
    internal static class Conv
    {
        internal static double[] Doubles(string s)
            => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>Converts a value to the given type, as XAML and bindings do; throws when it cannot.</summary>
        public static object To(object value, Type type)
        {
            if (value == null || type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null)
                return To(value, under);
            if (value is string s)
                return FromString(s, type, null);
            if (type == typeof(string))
                return value.ToString();
            var op = FindImplicit(type, value.GetType(), type) ?? FindImplicit(value.GetType(), value.GetType(), type);
            if (op != null)
                return op.Invoke(null, new[] { value });
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new InvalidCastException($"Cannot convert {value.GetType().Name} into {type.Name}");
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to)
            => on.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to
                && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        /// <summary>String form (XAML attribute) → value of the type; member is the target property (for its converter), may be null.</summary>
        public static object FromString(string s, Type type, MemberInfo member)
        {
            if (type == typeof(string) || type == typeof(object))
                return s;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null)
                return string.IsNullOrEmpty(s) ? null : FromString(s, under, member);
            var conv = ConverterOf(member) ?? ConverterOf(type);
            if (conv != null)
                return conv(s);
            if (type.IsEnum)
                return Enum.Parse(type, s.Replace('|', ','), true);
            if (type == typeof(bool))
                return bool.Parse(s.Trim());
            if (type == typeof(Color)) return Color.Parse(s);
            if (type == typeof(Thickness)) return Thickness.Parse(s);
            if (type == typeof(CornerRadius)) return CornerRadius.Parse(s);
            if (type == typeof(LayoutOptions)) return LayoutOptions.Parse(s);
            if (type == typeof(GridLength)) return GridLength.Parse(s);
            if (type == typeof(Size)) return Size.Parse(s);
            if (type == typeof(Keyboard)) return Keyboard.Parse(s);
            if (type == typeof(IVisual)) return new VisualTypeConverter().ConvertFromInvariantString(s);
            if (type == typeof(Brush)) return (Brush)Color.Parse(s);
            if (type == typeof(RowDefinitionCollection)) return RowDefinitionCollection.Parse(s);
            if (type == typeof(ColumnDefinitionCollection)) return ColumnDefinitionCollection.Parse(s);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(Type)) return Type.GetType(s);
            if (typeof(IConvertible).IsAssignableFrom(type))
                return System.Convert.ChangeType(s.Trim(), type, CultureInfo.InvariantCulture);
            var op = FindImplicit(type, typeof(string), type);
            if (op != null)
                return op.Invoke(null, new object[] { s });
            throw new FormatException($"Cannot convert \"{s}\" into {type.Name}");
        }

        static Func<string, object> ConverterOf(MemberInfo m)
        {
            if (m == null)
                return null;
            foreach (var a in m.GetCustomAttributes(true))
            {
                string name = a is TypeConverterAttribute x ? x.ConverterTypeName
                    : a is System.ComponentModel.TypeConverterAttribute y ? y.ConverterTypeName : null;
                var t = name == null ? null : Type.GetType(name);
                if (t == null)
                    continue;
                var c = Activator.CreateInstance(t);
                if (c is TypeConverter tc)
                    return tc.ConvertFromInvariantString;
                if (c is System.ComponentModel.TypeConverter sc)
                    return sc.ConvertFromInvariantString;
            }
            return null;
        }
    }
}
