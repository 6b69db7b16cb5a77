// Stand-in for Xamarin.Forms.Xaml's runtime loader (Extensions.LoadFromXaml): finds the embedded .xaml whose x:Class
// is the calling type and builds it onto the existing root: x: directives, property elements, content properties,
// attached properties, markup extensions (Binding, DynamicResource, StaticResource, x:Static, x:Reference, x:Type,
// OnPlatform, OnIdiom, custom IMarkupExtension), type conversion of attribute strings, events wired to the root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = XamlResources.Find(callingType) ?? throw new XamlParseException($"No embedded XAML with x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            new XamlLoader(view, callingType.Assembly).Load(xaml);
            return view;
        }
    }

    /// <summary>Embedded .xaml resources of an assembly, by their root x:Class.</summary>
    static class XamlResources
    {
        static readonly Dictionary<Assembly, Dictionary<string, string>> ByAssembly = new Dictionary<Assembly, Dictionary<string, string>>();

        /// <summary>
        /// The XAML is found here by parsing every embedded .xaml resource and matching its root
        /// x:Class, whereas Xamarin.Forms finds it through XamlResourceIdAttribute entries in the
        /// assembly.
        /// </summary>
        public static string Find(Type type)
        {
            Dictionary<string, string> map;
            lock (ByAssembly)
            {
                if (!ByAssembly.TryGetValue(type.Assembly, out map))
                {
                    map = new Dictionary<string, string>();
                    foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        string text;
                        using (var r = new StreamReader(type.Assembly.GetManifestResourceStream(name)))
                            text = r.ReadToEnd();
                        try
                        {
                            var cls = (string)XDocument.Parse(text).Root.Attribute(XamlLoader.X + "Class");
                            if (cls != null)
                                map[cls] = text;
                        }
                        catch (System.Xml.XmlException) { }
                    }
                    ByAssembly[type.Assembly] = map;
                }
            }
            return map.TryGetValue(type.FullName, out var xaml) ? xaml : null;
        }
    }

    sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string ToolkitNs = "http://xamarin.com/schemas/2020/toolkit";

        readonly object _root;
        readonly Assembly _assembly;
        readonly List<Action> _deferred = new List<Action>();
        readonly List<object> _building = new List<object>();
        readonly Stack<Type> _targetTypes = new Stack<Type>();
        INameScope _scope;
        readonly INameScope _rootScope;

        public XamlLoader(object root, Assembly assembly)
        {
            _root = root;
            _assembly = assembly;
            _scope = _rootScope = new NameScope();
            if (root is BindableObject b)
                NameScope.SetNameScope(b, _scope);
        }

        XamlLoader(XamlLoader parent, List<object> building)
        {
            _root = parent._root;
            _assembly = parent._assembly;
            _rootScope = parent._rootScope;
            _scope = new NameScope();
            _building.AddRange(building);
        }

        public void Load(string xaml)
        {
            var doc = XDocument.Parse(xaml);
            _building.Add(_root);
            Fill(_root, doc.Root);
            _building.Remove(_root);
            foreach (var d in _deferred)
                d();
        }

        // ---------------------------------------------------------------- types

        static readonly Dictionary<string, Type> TypeIndex = new Dictionary<string, Type>();
        static int _indexedAssemblies;

        static Type FindType(string fullName)
        {
            lock (TypeIndex)
            {
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                if (asms.Length != _indexedAssemblies)
                {
                    foreach (var a in asms)
                        LoadReferences(a);
                    asms = AppDomain.CurrentDomain.GetAssemblies();
                    TypeIndex.Clear();
                    foreach (var a in asms)
                    {
                        Type[] types;
                        try { types = a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        catch (Exception) { continue; }
                        foreach (var t in types)
                            if (t.IsPublic || t.IsNestedPublic)
                                TypeIndex[t.FullName.Replace('+', '.')] = t;
                    }
                    _indexedAssemblies = asms.Length;
                }
                return TypeIndex.TryGetValue(fullName, out var found) ? found : null;
            }
        }

        static readonly HashSet<string> Loaded = new HashSet<string>();
        static void LoadReferences(Assembly a)
        {
            foreach (var r in a.GetReferencedAssemblies())
            {
                if (!Loaded.Add(r.FullName))
                    continue;
                try { LoadReferences(Assembly.Load(r)); }
                catch (Exception) { }
            }
        }

        static IEnumerable<string> Namespaces(string xmlns)
        {
            if (xmlns == FormsNs)
                return new[] { "Xamarin.Forms", "Xamarin.Forms.Shapes" };
            if (xmlns == ToolkitNs)
                return new[] { "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Converters", "Xamarin.CommunityToolkit.Effects" };
            // The assembly= part after the first semicolon is dropped in this stub, so types are
            // looked up by namespace and name across all loaded assemblies, whereas Xamarin.Forms
            // resolves them in the named assembly.
            if (xmlns.StartsWith("clr-namespace:"))
                return new[] { xmlns.Substring(14).Split(';')[0].Trim() };
            if (xmlns.StartsWith("using:"))
                return new[] { xmlns.Substring(6).Trim() };
            return new string[0];
        }

        static Type ResolveType(string xmlns, string name, int generics = 0)
        {
            if (xmlns == X.NamespaceName)
            {
                // Only these five x: primitives are mapped here, and x:Array falls through to an
                // unresolved type; Xamarin.Forms also accepts x:Array and other primitives such as
                // x:Int64, x:Char and x:TimeSpan.
                switch (name)
                {
                    case "String": return typeof(string);
                    case "Double": return typeof(double);
                    case "Int32": return typeof(int);
                    case "Boolean": return typeof(bool);
                    case "Object": return typeof(object);
                }
            }
            var suffix = generics > 0 ? "`" + generics : "";
            foreach (var ns in Namespaces(xmlns))
            {
                var t = FindType(ns + "." + name + suffix) ?? FindType(ns + "." + name + "Extension" + suffix);
                if (t != null)
                    return t;
            }
            return null;
        }

        /// <summary>"prefix:Name" (or "Name" in the default xmlns) as seen from an element.</summary>
        Type ResolveTypeName(string qualified, XElement scope)
        {
            var parts = qualified.Trim().Split(':');
            var xmlns = parts.Length == 2 ? scope.GetNamespaceOfPrefix(parts[0])?.NamespaceName : scope.GetDefaultNamespace().NamespaceName;
            var t = xmlns == null ? null : ResolveType(xmlns, parts[parts.Length - 1]);
            return t ?? throw new XamlParseException($"Type {qualified} not found");
        }

        // ---------------------------------------------------------------- objects

        object Create(XElement el)
        {
            var typeArgs = (string)el.Attribute(X + "TypeArguments");
            var type = ResolveType(el.Name.NamespaceName, el.Name.LocalName, typeArgs == null ? 0 : typeArgs.Split(',').Length)
                ?? throw new XamlParseException($"Type {el.Name.LocalName} not found in xmlns {el.Name.NamespaceName}");
            if (typeArgs != null)
                type = type.MakeGenericType(typeArgs.Split(',').Select(a => ResolveTypeName(a, el)).ToArray());

            if (type == typeof(DataTemplate))
            {
                var content = el.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
                var loader = this;
                var building = _building.ToList();
                return new DataTemplate(() => content == null ? null : new XamlLoader(loader, building).CreateTemplateContent(content));
            }
            if (!el.HasElements && !el.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X) && !string.IsNullOrWhiteSpace(el.Value)
                && ContentPropertyName(type) == null)
                return Conv.FromString(el.Value.Trim(), type, null);

            object obj;
            var argsEl = el.Element(X + "Arguments");
            var consumed = new HashSet<string>();
            if (argsEl != null)
            {
                var args = argsEl.Elements().Select(CreateValue).ToArray();
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length
                    && c.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                    ?? throw new XamlParseException($"No constructor of {type.Name} takes these x:Arguments");
                obj = ctor.Invoke(args);
            }
            else if (type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType)
                obj = Activator.CreateInstance(type);
            else
            {
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => p.GetCustomAttribute<ParameterAttribute>() != null))
                    ?? throw new XamlParseException($"{type.Name} has no default constructor");
                var args = ctor.GetParameters().Select(p =>
                {
                    var name = p.GetCustomAttribute<ParameterAttribute>().Name;
                    consumed.Add(name);
                    var raw = (string)el.Attribute(name);
                    if (raw == null) return null;
                    if (IsMarkup(raw)) return Markup(raw, el, null, null);
                    return p.ParameterType == typeof(Type) ? ResolveTypeName(raw, el) : Conv.FromString(raw, p.ParameterType, null);
                }).ToArray();
                obj = ctor.Invoke(args);
            }
            Fill(obj, el, consumed);
            return obj;
        }

        /// <summary>An element as a value: markup extensions in element form give their value.</summary>
        object CreateValue(XElement el)
        {
            var o = Create(el);
            return o is IMarkupExtension me && !(o is BindableObject) ? me.ProvideValue(new ServiceProvider()) : o;
        }

        object CreateTemplateContent(XElement el)
        {
            var o = CreateValue(el);
            if (o is BindableObject b && NameScope.GetNameScope(b) == null)
                NameScope.SetNameScope(b, _scope);
            foreach (var d in _deferred)
                d();
            return o;
        }

        void Fill(object obj, XElement el, HashSet<string> consumed = null)
        {
            _building.Add(obj);
            bool pushed = false;
            if (obj is Style st) { _targetTypes.Push(st.TargetType); pushed = true; }
            else if (obj is TriggerBase tb) { _targetTypes.Push(tb.TargetType); pushed = true; }
            try
            {
                var name = (string)el.Attribute(X + "Name");
                if (name != null)
                {
                    _scope.RegisterName(name, obj);
                    if (obj is Element e && e.StyleId == null)
                        e.StyleId = name;
                }

                if (obj is Setter setter)
                {
                    FillSetter(setter, el);
                    return;
                }

                foreach (var a in el.Attributes())
                {
                    // Every x: attribute is skipped here, so x:FactoryMethod has no effect in this
                    // stub, while Xamarin.Forms builds the object through that factory method.
                    if (a.IsNamespaceDeclaration || a.Name.Namespace == X || (consumed != null && consumed.Contains(a.Name.LocalName)))
                        continue;
                    var ns = a.Name.Namespace.NamespaceName;
                    if (ns.StartsWith("http://") && ns != FormsNs && ns != ToolkitNs)
                        continue; // designer / markup-compatibility attributes
                    SetAttribute(obj, el, a);
                }

                var contentItems = new List<(object value, XElement el)>();
                foreach (var child in el.Elements())
                {
                    if (child.Name == X + "Arguments")
                        continue;
                    if (child.Name.LocalName.Contains("."))
                        SetPropertyElement(obj, el, child);
                    else
                        contentItems.Add((CreateValue(child), child));
                }
                if (contentItems.Count > 0)
                    SetContent(obj, contentItems);
                else if (!el.HasElements && !string.IsNullOrWhiteSpace(el.Value))
                {
                    var cp = ContentPropertyName(obj.GetType());
                    if (cp != null)
                        Assign(obj, Member.Of(obj.GetType(), cp) ?? throw Unknown(obj, cp), el.Value.Trim(), el);
                }
            }
            finally
            {
                if (pushed) _targetTypes.Pop();
                _building.Remove(obj);
            }
        }

        void FillSetter(Setter setter, XElement el)
        {
            var prop = (string)el.Attribute("Property");
            var target = _targetTypes.Count > 0 ? _targetTypes.Peek() : null;
            if (prop != null)
            {
                var m = prop.Contains(".") ? AttachedMember(el, prop, null) : Member.Of(target, prop);
                setter.Property = m?.Property ?? throw new XamlParseException($"Setter property {prop} not found on {target?.Name}");
            }
            setter.TargetName = (string)el.Attribute("TargetName");
            var raw = (string)el.Attribute("Value");
            object value = null;
            if (raw != null)
                value = IsMarkup(raw) ? Markup(raw, el, setter, null) : raw;
            var valueEl = el.Elements().FirstOrDefault();
            if (valueEl != null)
                value = CreateValue(valueEl.Name.LocalName.EndsWith(".Value") ? valueEl.Elements().First() : valueEl);
            if (value is DynamicResourceRef d)
                value = new DynamicResource(d.Key);
            else if (value is string s && setter.Property != null)
                value = Conv.FromString(s, setter.Property.ReturnType, null);
            setter.Value = value;
        }

        static string ContentPropertyName(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                var a = t.GetCustomAttributes(false).FirstOrDefault(x => x.GetType().Name == "ContentPropertyAttribute");
                if (a != null)
                    return (string)a.GetType().GetProperty("Name").GetValue(a);
            }
            return null;
        }

        void SetContent(object obj, List<(object value, XElement el)> items)
        {
            if (obj is ResourceDictionary rd)
            {
                foreach (var (v, e) in items)
                    AddToCollection(rd, v, e);
                return;
            }
            var cp = ContentPropertyName(obj.GetType());
            if (cp == null)
            {
                foreach (var (v, e) in items)
                    AddToCollection(obj, v, e);
                return;
            }
            var m = Member.Of(obj.GetType(), cp) ?? throw Unknown(obj, cp);
            SetValues(obj, m, items);
        }

        void SetValues(object obj, Member m, List<(object value, XElement el)> items)
        {
            if (items.Count == 1 && (items[0].value == null || m.Type.IsInstanceOfType(items[0].value) || !IsCollection(m.Type)))
            {
                Assign(obj, m, items[0].value, items[0].el);
                return;
            }
            var coll = m.Get(obj);
            if (coll == null)
            {
                coll = Activator.CreateInstance(m.Type);
                Assign(obj, m, coll, null);
            }
            foreach (var (v, e) in items)
                AddToCollection(coll, v, e);
        }

        static bool IsCollection(Type t) => typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string) || t == typeof(ResourceDictionary);

        void AddToCollection(object coll, object value, XElement el)
        {
            if (coll is ResourceDictionary rd)
            {
                var key = (string)el?.Attribute(X + "Key");
                if (key != null)
                    rd.Add(key, value);
                else if (value is Style s)
                    rd.Add(s);
                else if (value is ResourceDictionary merged)
                    rd.MergedDictionaries.Add(merged);
                else
                    throw new XamlParseException($"Resource {value?.GetType().Name} needs an x:Key");
                return;
            }
            var add = coll.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(mi => mi.Name == "Add" && mi.GetParameters().Length == 1 && (value == null || mi.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add != null)
                add.Invoke(coll, new[] { value });
            else if (coll is IList list)
                list.Add(value);
            else
                throw new XamlParseException($"Cannot add {value?.GetType().Name} to {coll.GetType().Name}");
        }

        void SetPropertyElement(object obj, XElement owner, XElement pe)
        {
            var dot = pe.Name.LocalName.LastIndexOf('.');
            var typeName = pe.Name.LocalName.Substring(0, dot);
            var propName = pe.Name.LocalName.Substring(dot + 1);
            var type = ResolveType(pe.Name.NamespaceName, typeName);
            Member m;
            if (type == null || type.IsInstanceOfType(obj))
                m = Member.Of(obj.GetType(), propName) ?? throw Unknown(obj, propName);
            else
                m = Member.Attached(type, propName);
            if (m == null)
                return; // unknown attached (platform-specific): ignored
            var items = pe.Elements().Select(c => (CreateValue(c), c)).ToList();
            if (items.Count > 0)
                SetValues(obj, m, items);
        }

        Member AttachedMember(XElement el, string qualified, XNamespace attrNs)
        {
            var dot = qualified.LastIndexOf('.');
            var typePart = qualified.Substring(0, dot);
            string xmlns;
            if (typePart.Contains(":"))
            {
                var p = typePart.Split(':');
                xmlns = el.GetNamespaceOfPrefix(p[0])?.NamespaceName;
                typePart = p[1];
            }
            else
                xmlns = attrNs == null || attrNs == XNamespace.None ? el.GetDefaultNamespace().NamespaceName : attrNs.NamespaceName;
            var type = xmlns == null ? null : ResolveType(xmlns, typePart);
            return type == null ? null : Member.Attached(type, qualified.Substring(dot + 1));
        }

        void SetAttribute(object obj, XElement el, XAttribute a)
        {
            var local = a.Name.LocalName;
            Member m;
            if (local.Contains("."))
            {
                m = AttachedMember(el, local, a.Name.Namespace);
                if (m == null)
                    return; // unknown attached / platform-specific property: no-op
                if (m.Type == null && m.Property == null)
                    return;
            }
            else
            {
                var ev = obj.GetType().GetEvents().FirstOrDefault(x => x.Name == local);
                if (ev != null)
                {
                    WireEvent(obj, ev, a.Value);
                    return;
                }
                m = Member.Of(obj.GetType(), local) ?? throw Unknown(obj, local);
            }
            var raw = a.Value;
            if (IsMarkup(raw))
                Assign(obj, m, Markup(raw, el, obj, m), el);
            else
                Assign(obj, m, raw.StartsWith("{}") ? raw.Substring(2) : raw, el);
        }

        void WireEvent(object obj, EventInfo ev, string methodName)
        {
            MethodInfo mi = null;
            for (var t = _root.GetType(); t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == methodName);
            if (mi == null)
                throw new XamlParseException($"No method {methodName} on {_root.GetType().Name} for event {ev.Name}");
            var d = Delegate.CreateDelegate(ev.EventHandlerType, _root, mi, false)
                ?? throw new XamlParseException($"Method {methodName} does not match event {ev.Name}");
            ev.AddEventHandler(obj, d);
        }

        static XamlParseException Unknown(object obj, string name) => new XamlParseException($"No property, bindable property or event named {name} on {obj.GetType().FullName}");

        void Assign(object obj, Member m, object value, XElement el)
        {
            var bo = obj as BindableObject;
            if (value is BindingBase binding && m.Property != null && bo != null)
            {
                bo.SetBinding(m.Property, binding);
                return;
            }
            if (value is DynamicResourceRef dr)
            {
                if (m.Property != null && obj is Element e)
                    e.SetDynamicResource(m.Property, dr.Key);
                else if (Lookup(dr.Key, out var v))
                    Assign(obj, m, v, el);
                return;
            }
            if (value is Unset)
                return;
            var type = m.Type;
            if (value is string s && type != typeof(string) && type != typeof(object))
                value = type == typeof(Type) ? ResolveTypeName(s, el) : Conv.FromString(s, type, m.Info);
            else if (value != null && !type.IsInstanceOfType(value))
                value = Conv.To(value, type);
            if (m.Property != null && bo != null)
                bo.SetValue(m.Property, value);
            else if (m.Info is PropertyInfo pi && pi.CanWrite)
                pi.SetValue(obj, value);
            else if (m.Info is PropertyInfo ro && value != null && !ReferenceEquals(ro.GetValue(obj), value) && IsCollection(ro.PropertyType))
            {
                var target = ro.GetValue(obj);
                foreach (var item in (IEnumerable)value)
                    AddToCollection(target, item, null);
            }
            else if (m.Setter != null)
                m.Setter.Invoke(null, new[] { obj, value });
            else if (!(m.Info is PropertyInfo p2 && ReferenceEquals(p2.GetValue(obj), value)))
                throw new XamlParseException($"Property {m.Name} of {obj.GetType().Name} cannot be set");
        }

        // ---------------------------------------------------------------- markup extensions

        static bool IsMarkup(string s) => s.StartsWith("{") && !s.StartsWith("{}");

        sealed class DynamicResourceRef { public string Key; }
        sealed class Unset { public static readonly Unset Value = new Unset(); }

        object Markup(string text, XElement el, object target, Member member)
        {
            text = text.Trim();
            if (!text.EndsWith("}"))
                throw new XamlParseException("Bad markup extension: " + text);
            var inner = text.Substring(1, text.Length - 2).Trim();
            int i = 0;
            while (i < inner.Length && !char.IsWhiteSpace(inner[i]) && inner[i] != ',')
                i++;
            var name = inner.Substring(0, i);
            var args = SplitArgs(inner.Substring(i));
            var positional = args.Where(a => a.key == null).Select(a => a.value).ToList();
            var named = args.Where(a => a.key != null).ToDictionary(a => a.key, a => a.value);
            string Arg(string key) => named.TryGetValue(key, out var v) ? v : null;
            string First(string key) => Arg(key) ?? positional.FirstOrDefault();

            var local = name.Contains(":") ? name.Substring(name.IndexOf(':') + 1) : name;
            var prefix = name.Contains(":") ? name.Substring(0, name.IndexOf(':')) : null;
            var prefixNs = prefix == null ? null : el.GetNamespaceOfPrefix(prefix)?.NamespaceName;
            bool builtin = prefix == null || prefixNs == X.NamespaceName;

            if (builtin)
            {
                switch (local)
                {
                    case "Binding":
                    {
                        var b = new Binding(Unquote(First("Path")) ?? ".");
                        if (Arg("Mode") != null) b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), Arg("Mode"), true);
                        if (Arg("StringFormat") != null) b.StringFormat = Unquote(Arg("StringFormat"));
                        if (Arg("Converter") != null) b.Converter = (IValueConverter)Value(Arg("Converter"), el);
                        if (Arg("ConverterParameter") != null) b.ConverterParameter = Value(Arg("ConverterParameter"), el);
                        if (Arg("Source") != null) b.Source = Value(Arg("Source"), el);
                        if (Arg("TargetNullValue") != null) b.TargetNullValue = Value(Arg("TargetNullValue"), el);
                        if (Arg("FallbackValue") != null) b.FallbackValue = Value(Arg("FallbackValue"), el);
                        return b;
                    }
                    case "DynamicResource":
                        return new DynamicResourceRef { Key = Unquote(First("Key")) };
                    case "StaticResource":
                    {
                        var key = Unquote(First("Key"));
                        if (Lookup(key, out var v))
                            return v;
                        throw new XamlParseException($"StaticResource not found for key {key}");
                    }
                    case "Static":
                        return StaticMember(Unquote(First("Member")), el);
                    case "Reference":
                    {
                        var refName = Unquote(First("Name"));
                        var found = _scope.FindByName(refName) ?? _rootScope.FindByName(refName);
                        if (found != null || target == null || member == null)
                            return found;
                        _deferred.Add(() => Assign(target, member, _scope.FindByName(refName) ?? _rootScope.FindByName(refName), el));
                        return Unset.Value;
                    }
                    case "Type":
                        return ResolveTypeName(Unquote(First("TypeName")), el);
                    case "Null":
                        return null;
                    case "OnPlatform":
                        return Arg(Device.RuntimePlatform) != null ? Value(Arg(Device.RuntimePlatform), el)
                            : Arg("Default") != null ? Value(Arg("Default"), el) : Unset.Value;
                    case "OnIdiom":
                        return Arg(Device.Idiom.ToString()) != null ? Value(Arg(Device.Idiom.ToString()), el)
                            : Arg("Default") != null ? Value(Arg("Default"), el) : Unset.Value;
                }
            }
            var type = (prefixNs != null ? ResolveType(prefixNs, local) : null) ?? ResolveType(el.GetDefaultNamespace().NamespaceName, local)
                ?? throw new XamlParseException("Unknown markup extension " + name);
            var ext = Activator.CreateInstance(type);
            foreach (var kv in named)
            {
                var m = Member.Of(type, kv.Key) ?? throw Unknown(ext, kv.Key);
                Assign(ext, m, Value(kv.Value, el), el);
            }
            if (positional.Count > 0)
            {
                var cp = ContentPropertyName(type);
                if (cp != null)
                    Assign(ext, Member.Of(type, cp), Value(positional[0], el), el);
            }
            var sp = new ServiceProvider();
            var bindingIface = type.GetInterfaces().FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IMarkupExtension<>));
            if (bindingIface != null)
                return bindingIface.GetMethod("ProvideValue").Invoke(ext, new object[] { sp });
            return ((IMarkupExtension)ext).ProvideValue(sp);
        }

        object Value(string raw, XElement el) => raw == null ? null : IsMarkup(raw.Trim()) ? Markup(raw.Trim(), el, null, null) : Unquote(raw);

        static string Unquote(string s)
        {
            if (s == null) return null;
            s = s.Trim();
            if (s.Length >= 2 && (s[0] == '\'' && s[s.Length - 1] == '\'' || s[0] == '"' && s[s.Length - 1] == '"'))
                s = s.Substring(1, s.Length - 2).Replace("\\'", "'");
            return s;
        }

        static List<(string key, string value)> SplitArgs(string s)
        {
            var result = new List<(string, string)>();
            var cur = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            string key = null;
            void Flush()
            {
                var v = cur.ToString().Trim();
                if (v.Length > 0 || key != null)
                    result.Add((key, v));
                cur.Clear();
                key = null;
            }
            foreach (var c in s)
            {
                if (quote != '\0')
                {
                    cur.Append(c);
                    if (c == quote) quote = '\0';
                    continue;
                }
                if ((c == '\'' || c == '"') && depth == 0) { quote = c; cur.Append(c); continue; }
                if (c == '{') depth++;
                if (c == '}') depth--;
                if (depth == 0 && c == ',') { Flush(); continue; }
                if (depth == 0 && c == '=' && key == null) { key = cur.ToString().Trim(); cur.Clear(); continue; }
                cur.Append(c);
            }
            Flush();
            return result;
        }

        object StaticMember(string qualified, XElement el)
        {
            var dot = qualified.LastIndexOf('.');
            var type = ResolveTypeName(qualified.Substring(0, dot), el);
            var name = qualified.Substring(dot + 1);
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var fi = type.GetField(name, f);
            if (fi != null) return fi.GetValue(null);
            var pi = type.GetProperty(name, f);
            if (pi != null) return pi.GetValue(null);
            throw new XamlParseException($"x:Static {qualified} not found");
        }

        /// <summary>StaticResource lookup: resources of the objects being built (innermost first), the root, the Application.</summary>
        bool Lookup(string key, out object value)
        {
            for (int i = _building.Count - 1; i >= 0; i--)
            {
                var o = _building[i];
                var rd = o as ResourceDictionary ?? (o as Element)?.ResourcesIfAny;
                if (rd != null && rd.TryGetValue(key, out value))
                    return true;
            }
            if (_root is Element e && e.TryFindResource(key, out value))
                return true;
            value = null;
            var app = Application.Current;
            return app?.ResourcesIfAny != null && app.Resources.TryGetValue(key, out value);
        }

        sealed class ServiceProvider : IServiceProvider
        {
            /// <summary>
            /// Markup extensions get only this provider itself in this stub, so a request for
            /// IProvideValueTarget, IXamlTypeResolver or IRootObjectProvider returns null, whereas
            /// Xamarin.Forms supplies those services.
            /// </summary>
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }
    }

    /// <summary>A settable member: bindable property (maybe attached, with its static setter) and/or CLR property.</summary>
    sealed class Member
    {
        public string Name;
        public BindableProperty Property;
        public MemberInfo Info;
        public MethodInfo Setter;
        public Type Type;

        public object Get(object obj)
            => Info is PropertyInfo pi ? pi.GetValue(obj) : Info is MethodInfo g ? g.Invoke(null, new[] { obj })
                : Property != null && obj is BindableObject b ? b.GetValue(Property) : null;

        static BindableProperty FindBp(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.GetValue(null) is BindableProperty bp)
                    return bp;
            }
            return null;
        }

        public static Member Of(Type t, string name)
        {
            if (t == null)
                return null;
            var bp = FindBp(t, name);
            var pi = BindingExpression.FindProperty(t, name);
            if (bp == null && pi == null)
                return null;
            return new Member { Name = name, Property = bp, Info = pi, Type = pi?.PropertyType ?? bp.ReturnType };
        }

        public static Member Attached(Type t, string name)
        {
            var bp = FindBp(t, name);
            var statics = t.GetMethods(BindingFlags.Public | BindingFlags.Static);
            var getter = statics.FirstOrDefault(m => m.Name == "Get" + name && m.GetParameters().Length == 1 && typeof(BindableObject).IsAssignableFrom(m.GetParameters()[0].ParameterType));
            var setter = statics.FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2 && typeof(BindableObject).IsAssignableFrom(m.GetParameters()[0].ParameterType));
            if (bp == null && setter == null && getter == null)
                return null;
            return new Member { Name = name, Property = bp, Setter = setter, Info = getter, Type = bp?.ReturnType ?? getter?.ReturnType ?? setter.GetParameters()[1].ParameterType };
        }
    }
}
