// Stand-in for Xamarin.Forms BindableObject / BindableProperty: property store with defaults, change callbacks,
// precedence (default < style < local), bindings and dynamic resources, written from the app's and host's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms also has a OneTime mode; this stub has no such value, so code cannot ask for a
    /// binding that reads its source only once.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;
        internal bool IsAttached;

        /// <summary>
        /// The validateValue argument is accepted but never called or stored, so any value is kept;
        /// Xamarin.Forms calls it on each set and throws ArgumentException when it returns false.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            // A default value of another type is converted to the return type here; Xamarin.Forms
            // instead throws ArgumentException when the default does not match the return type. A
            // null default for a non-nullable value type becomes that type's zero value, as in
            // Xamarin.Forms.
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue))
                defaultValue = Conv.To(defaultValue, returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var p = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            p.IsAttached = true;
            return p;
        }

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal enum ValueSource { Default, Style, Local }

        internal sealed class Slot
        {
            public object Value;
            public bool HasValue;
            public ValueSource From;
            public BindingExpression Binding;
            public string DynamicKey;
        }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextDidChange());

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal Slot GetSlot(BindableProperty p, bool create)
        {
            if (!_slots.TryGetValue(p, out var s) && create)
                _slots[p] = s = new Slot();
            return s;
        }

        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots => _slots;

        public object GetValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s != null && s.HasValue)
                return s.Value;
            if (property == BindingContextProperty)
                return _inheritedContext;
            if (property.DefaultCreator != null)
            {
                s = GetSlot(property, true);
                s.Value = property.DefaultCreator(this);
                s.HasValue = true;
                return s.Value;
            }
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => GetSlot(property, false)?.HasValue == true;

        public void SetValue(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            s.DynamicKey = null;
            if (s.Binding != null && s.Binding.Mode != BindingMode.TwoWay && s.Binding.Mode != BindingMode.OneWayToSource)
            {
                s.Binding.Detach();
                s.Binding = null;
            }
            SetValueCore(property, value, ValueSource.Local);
            GetSlot(property, false)?.Binding?.PushBack();
        }

        public void ClearValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null)
                return;
            s.Binding?.Detach();
            var old = GetValue(property);
            _slots.Remove(property);
            var now = GetValue(property);
            if (!Equals(old, now))
                Changed(property, old, now);
        }

        internal void SetValueCore(BindableProperty property, object value, ValueSource from)
        {
            var s = GetSlot(property, true);
            if (from < s.From && s.HasValue)
                return;
            value = value == null && property.ReturnType.IsValueType ? property.DefaultValue : Conv.To(value, property.ReturnType);
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            var old = GetValue(property);
            s.From = from;
            bool same = s.HasValue ? ReferenceEquals(old, value) || Equals(old, value) : Equals(old, value);
            if (same && s.HasValue)
                return;
            if (!same)
            {
                property.Changing?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
            }
            s.Value = value;
            s.HasValue = true;
            if (!same)
                Changed(property, old, value);
        }

        void Changed(BindableProperty property, object old, object now)
        {
            OnValueChanged(property, old, now);
            property.Changed?.Invoke(this, old, now);
            OnPropertyChanged(property.PropertyName);
        }

        /// <summary>Hook for subclasses (parenting of Element values).</summary>
        internal virtual void OnValueChanged(BindableProperty property, object oldValue, object newValue) { }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBindingCore(targetProperty, binding, ValueSource.Local);

        internal void SetBindingCore(BindableProperty targetProperty, BindingBase binding, ValueSource from)
        {
            var s = GetSlot(targetProperty, true);
            if (from < s.From && (s.HasValue || s.Binding != null || s.DynamicKey != null))
                return;
            s.Binding?.Detach();
            s.DynamicKey = null;
            s.From = from;
            s.Binding = null;
            if (binding == null)
                return;
            s.Binding = new BindingExpression(this, targetProperty, (Binding)binding);
            s.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null)
                return;
            s.Binding.Detach();
            s.Binding = null;
        }

        internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, GetSlot(property, true).From);

        internal void SetInheritedBindingContext(object context)
        {
            if (ReferenceEquals(_inheritedContext, context))
                return;
            var old = BindingContext;
            _inheritedContext = context;
            if (IsSet(BindingContextProperty))
                return;
            if (!ReferenceEquals(old, context))
            {
                OnPropertyChanging("BindingContext");
                BindingContextDidChange();
                OnPropertyChanged("BindingContext");
            }
        }

        void BindingContextDidChange()
        {
            foreach (var s in new List<Slot>(_slots.Values))
                if (s.Binding != null && s.Binding.UsesContext)
                    s.Binding.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
    }
}
