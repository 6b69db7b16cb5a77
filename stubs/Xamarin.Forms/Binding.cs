// Stand-in for Xamarin.Forms Binding/BindingBase/IValueConverter and the binding engine (dotted paths, ".",
// OneWay/TwoWay, Converter, StringFormat, re-evaluation on INotifyPropertyChanged along the path).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// Resolves a binding's dotted path from its Source or the target's binding context by
    /// reflection. The value then passes through the converter, the null substitute, the format
    /// string and type conversion into the target property, and the binding re-runs when an object
    /// on the path raises a change for its segment. TwoWay and OneWayToSource bindings write the
    /// target's value back to the last path segment, and two flags stop the two directions from
    /// feeding each other.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>One applied binding: target property ⇐ source path.</summary>
    internal sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly Binding _binding;
        readonly string[] _parts;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _pushing, _applying;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
            var path = (binding.Path ?? "").Trim();
            // The path is split only on dots, so a segment such as Items[0] is looked up as a
            // plain property name, fails, and the fallback value is used. Xamarin.Forms bindings
            // accept indexer segments.
            _parts = path == "" || path == "." ? new string[0] : path.Split('.');
            Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        }

        public BindingMode Mode { get; }
        public bool UsesContext => _binding.Source == null;

        object Root => _binding.Source ?? (_property == BindableObject.BindingContextProperty
            ? (_target as Element)?.Parent?.BindingContext : _target.BindingContext);

        public void Detach()
        {
            foreach (var (o, h) in _subs)
                o.PropertyChanged -= h;
            _subs.Clear();
        }

        public void Apply()
        {
            Detach();
            object cur = Root;
            bool ok = cur != null;
            for (int i = 0; i < _parts.Length && ok; i++)
            {
                Subscribe(cur, _parts[i]);
                var pi = FindProperty(cur.GetType(), _parts[i]);
                if (pi == null) { ok = false; break; }
                cur = pi.GetValue(cur);
                if (cur == null && i < _parts.Length - 1) ok = false;
            }
            if (Mode == BindingMode.OneWayToSource)
            {
                PushBack();
                return;
            }
            object value;
            if (!ok)
                value = _binding.FallbackValue ?? _property.DefaultValue;
            else
            {
                value = cur;
                if (_binding.Converter != null)
                    value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == null && _binding.TargetNullValue != null)
                    value = _binding.TargetNullValue;
                if (_binding.StringFormat != null && value != null)
                {
                    try { value = string.Format(_binding.StringFormat, value); }
                    catch (FormatException) { value = value.ToString(); }
                }
                try { value = Conv.To(value, _property.ReturnType); }
                catch (Exception) { value = null; }
                if (value == null && _property.ReturnType.IsValueType)
                    value = _property.DefaultValue;
            }
            _applying = true;
            try
            {
                if (!_pushing)
                    _target.SetValueFromBinding(_property, value);
            }
            finally { _applying = false; }
        }

        void Subscribe(object obj, string name)
        {
            if (obj is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler h = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        Apply();
                };
                npc.PropertyChanged += h;
                _subs.Add((npc, h));
            }
        }

        /// <summary>Target changed: write the value back to the source (TwoWay / OneWayToSource).</summary>
        public void PushBack()
        {
            if (_applying || _pushing || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || _parts.Length == 0)
                return;
            object cur = Root;
            for (int i = 0; i < _parts.Length - 1 && cur != null; i++)
                cur = FindProperty(cur.GetType(), _parts[i])?.GetValue(cur);
            if (cur == null)
                return;
            var pi = FindProperty(cur.GetType(), _parts[_parts.Length - 1]);
            if (pi == null || !pi.CanWrite)
                return;
            object value = _target.GetValue(_property);
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, pi.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            try { value = Conv.To(value, pi.PropertyType); }
            catch (Exception) { return; }
            _pushing = true;
            try { pi.SetValue(cur, value); }
            finally { _pushing = false; }
        }

        internal static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetIndexParameters().Length == 0)
                    return pi;
            }
            return null;
        }
    }
}
