// Stand-in for Xamarin.Forms Element / VisualElement / View, NameScope, ResourceDictionary, Style/Setter,
// DynamicResource resolution, DataTrigger/TriggerAction and the gesture recognizers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>List that tells its owner about items coming and going.</summary>
    public class ElementCollection<T> : Collection<T>
    {
        readonly Action<T> _added, _removed;
        internal ElementCollection(Action<T> added, Action<T> removed) { _added = added; _removed = removed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _added?.Invoke(item); }
        protected override void RemoveItem(int index) { var o = this[index]; base.RemoveItem(index); _removed?.Invoke(o); }
        protected override void SetItem(int index, T item) { var o = this[index]; base.SetItem(index, item); _removed?.Invoke(o); _added?.Invoke(item); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) _removed?.Invoke(o); }
    }

    public class Element : BindableObject
    {
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create("ClassId", typeof(string), typeof(Element), null);

        Element _parent;
        internal readonly List<Element> Owned = new List<Element>();

        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                    return;
                OnPropertyChanging();
                _parent?.Owned.Remove(this);
                _parent = value;
                _parent?.Owned.Add(this);
                SetInheritedBindingContext(_parent?.BindingContext);
                ReapplyResources();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        /// <summary>Children as a host walks them: views, pages and cells, in display order.</summary>
        public virtual IEnumerable<Element> LogicalChildren => Owned.Where(e => e is VisualElement || e is Cell).ToList();

        protected virtual void OnParentSet() { }

        protected override void OnBindingContextChanged()
        {
            var ctx = BindingContext;
            foreach (var c in Owned.ToList())
                c.SetInheritedBindingContext(ctx);
            base.OnBindingContextChanged();
        }

        internal override void OnValueChanged(BindableProperty property, object oldValue, object newValue)
        {
            if (property == BindingContextProperty)
                return;
            if (oldValue is Element o && o.Parent == this)
                o.Parent = null;
            if (newValue is Element n && !(n is Page && this is Page) && !(n is Application))
                n.Parent = this;
        }

        internal void Adopt(Element child) { if (child != null) child.Parent = this; }
        internal void Disown(Element child) { if (child != null && child.Parent == this) child.Parent = null; }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResourceCore(property, key, ValueSource.Local);

        internal void SetDynamicResourceCore(BindableProperty property, string key, ValueSource from)
        {
            var s = GetSlot(property, true);
            if (from < s.From && (s.HasValue || s.Binding != null || s.DynamicKey != null))
                return;
            s.Binding?.Detach();
            s.Binding = null;
            s.DynamicKey = key;
            s.From = from;
            if (TryFindResource(key, out var v))
                SetValueCore(property, v, from);
        }

        /// <summary>Looks a key up from this element through its parents to Application.Current.Resources.</summary>
        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var rd = e.ResourcesIfAny;
                if (rd != null && rd.TryGetValue(key, out value))
                    return true;
                if (e is Application)
                    break;
            }
            value = null;
            var app = Application.Current;
            return app?.ResourcesIfAny != null && app.Resources.TryGetValue(key, out value);
        }

        ResourceDictionary _resources;
        internal ResourceDictionary ResourcesIfAny => _resources;
        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null)
                {
                    _resources = new ResourceDictionary();
                    _resources.Changed += ReapplyResources;
                }
                return _resources;
            }
            set
            {
                if (_resources != null)
                    _resources.Changed -= ReapplyResources;
                _resources = value;
                if (value != null)
                    value.Changed += ReapplyResources;
                ReapplyResources();
            }
        }

        /// <summary>Re-resolves every DynamicResource of this element and all it owns.</summary>
        internal void ReapplyResources()
        {
            foreach (var kv in Slots.Where(k => k.Value.DynamicKey != null).ToList())
                if (TryFindResource(kv.Value.DynamicKey, out var v))
                    SetValueCore(kv.Key, v, kv.Value.From);
            foreach (var c in Owned.ToList())
                c.ReapplyResources();
        }

        /// <summary>Every element in this subtree (depth first, owned elements included).</summary>
        public IEnumerable<Element> Descendants()
        {
            foreach (var c in Owned.ToList())
            {
                yield return c;
                foreach (var d in c.Descendants())
                    yield return d;
            }
        }
    }

    public class VisualElement : Element, IAnimatable
    {
        /// <summary>
        /// BatchBegin and BatchCommit do nothing in this stub. In Xamarin.Forms they count nested
        /// batches and raise BatchCommitted when the outermost batch ends.
        /// </summary>
        void IAnimatable.BatchBegin() { }
        void IAnimatable.BatchCommit() { }

        /// <summary>A view's Navigation is that of the page holding it.</summary>
        public INavigation Navigation
        {
            get
            {
                Element e = this;
                while (e != null && !(e is Page))
                {
                    e = e.Parent;
                }
                return ((Page)e ?? Application.Current?.TopPage)?.Navigation;
            }
        }

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create("Rotation", typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create("TranslationX", typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create("TranslationY", typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create("MinimumWidthRequest", typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => { ((Style)o)?.Unapply(b); ((Style)n)?.Apply(b); });
        public static readonly BindableProperty VisualProperty = BindableProperty.Create("Visual", typeof(IVisual), typeof(VisualElement), VisualMarker.MatchParent);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create("FlowDirection", typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }


        IList<TriggerBase> _triggers;
        public IList<TriggerBase> Triggers => _triggers ?? (_triggers = new ElementCollection<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this)));

        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;
        /// <summary>
        /// In this stub, Focus sets IsFocused, raises Focused and returns true on every call, even
        /// when the view is already focused. In Xamarin.Forms the platform is asked to move focus,
        /// false comes back when it does not, and Focused is raised only when IsFocused actually
        /// changes.
        /// </summary>
        public bool Focus()
        {
            IsFocused = true;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        IList<IGestureRecognizer> _gestures;
        public IList<IGestureRecognizer> GestureRecognizers
            => _gestures ?? (_gestures = new ElementCollection<IGestureRecognizer>(g => Adopt(g as Element), g => Disown(g as Element)));
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer), null);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Tapped;

        /// <summary>Host hook: a tap on <paramref name="sender"/> (runs Command with CommandParameter, then Tapped).</summary>
        public void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter))
                cmd.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public class SwipedEventArgs : EventArgs { }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                var ns = NameScope.GetNameScope(e);
                if (ns != null)
                    return (T)ns.FindByName(name);
            }
            return default(T);
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style([Parameter("TargetType")] Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters)
                s.Apply(target, BindableObject.ValueSource.Style);
        }

        internal void Unapply(BindableObject target)
        {
            BasedOn?.Unapply(target);
            foreach (var s in Setters)
            {
                var slot = target.GetSlot(s.Property, false);
                if (slot != null && slot.From == BindableObject.ValueSource.Style)
                    target.ClearValue(s.Property);
            }
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        /// <summary>
        /// TargetName is never read here, so the value always lands on the target itself. In
        /// Xamarin.Forms a Setter with a TargetName sets the property on the element of that name
        /// instead.
        /// </summary>
        internal void Apply(BindableObject target, BindableObject.ValueSource from)
        {
            if (Value is Binding b)
                target.SetBindingCore(Property, b, from);
            else if (Value is DynamicResource d && target is Element e)
                e.SetDynamicResourceCore(Property, d.Key, from);
            else
                target.SetValueCore(Property, Value, from);
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        public IList<TriggerAction> EnterActions { get; } = new List<TriggerAction>();
        public IList<TriggerAction> ExitActions { get; } = new List<TriggerAction>();
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Type TargetType { get; protected set; }
        internal abstract void AttachTo(BindableObject target);
        internal abstract void DetachFrom(BindableObject target);
    }

    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindableProperty _value;
        readonly Dictionary<BindableObject, Dictionary<BindableProperty, object>> _saved = new Dictionary<BindableObject, Dictionary<BindableProperty, object>>();

        public DataTrigger([Parameter("TargetType")] Type targetType)
        {
            TargetType = targetType;
            _value = BindableProperty.CreateAttached("DataTriggerValue", typeof(object), typeof(DataTrigger), null, propertyChanged: (b, o, n) => Evaluate(b, n));
        }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void AttachTo(BindableObject target) => target.SetBinding(_value, Binding);
        internal override void DetachFrom(BindableObject target) => target.RemoveBinding(_value);

        void Evaluate(BindableObject target, object bound)
        {
            object want = Value;
            if (bound != null && want != null && want.GetType() != bound.GetType())
            {
                try { want = Conv.To(want, bound.GetType()); } catch (Exception) { }
            }
            bool match = Equals(bound, want);
            bool active = _saved.ContainsKey(target);
            if (match == active)
                return;
            if (match)
            {
                var saved = new Dictionary<BindableProperty, object>();
                foreach (var s in Setters)
                {
                    saved[s.Property] = target.GetValue(s.Property);
                    s.Apply(target, BindableObject.ValueSource.Local);
                }
                _saved[target] = saved;
                foreach (var a in EnterActions)
                    a.Invoke(target);
            }
            else
            {
                foreach (var kv in _saved[target])
                    target.SetValue(kv.Key, kv.Value);
                _saved.Remove(target);
                foreach (var a in ExitActions)
                    a.Invoke(target);
            }
        }
    }

    public abstract class TriggerAction
    {
        protected TriggerAction(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        protected internal abstract void Invoke(object sender);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : BindableObject
    {
        protected TriggerAction() : base(typeof(T)) { }
        protected internal override void Invoke(object sender) => Invoke((T)sender);
        protected abstract void Invoke(T sender);
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _own = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        internal event Action Changed;

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (ResourceDictionary d in e.OldItems)
                        d.Changed -= RaiseChanged;
                if (e.NewItems != null)
                    foreach (ResourceDictionary d in e.NewItems)
                        d.Changed += RaiseChanged;
                RaiseChanged();
            };
        }

        void RaiseChanged() => Changed?.Invoke();

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v))
                    return v;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set { _own[key] = value; RaiseChanged(); }
        }

        public void Add(string key, object value) { _own.Add(key, value); RaiseChanged(); }
        public void Add(Style implicitStyle) => Add(implicitStyle.TargetType.FullName, implicitStyle);

        public bool TryGetValue(string key, out object value)
        {
            if (_own.TryGetValue(key, out value))
                return true;
            foreach (var d in _merged.Reverse())
                if (d.TryGetValue(key, out value))
                    return true;
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _own.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    /// <summary>A {DynamicResource} given as a Setter value.</summary>
    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }
}
