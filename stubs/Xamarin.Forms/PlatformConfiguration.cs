// Stand-in for Xamarin.Forms.PlatformConfiguration (iOS/Android specifics): values are stored, nothing else happens.
using Xamarin.Forms.PlatformConfiguration;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only setters exist here for most iOS specifics, while Xamarin.Forms also offers matching
    /// getters such as GetPrefersHomeIndicatorAutoHidden, and its UIStatusBarAnimation also has
    /// Slide.
    /// </summary>
    public interface IConfigPlatform { }
    public interface IConfigElement<out T> where T : Element { T Element { get; } }
    public interface IPlatformElementConfiguration<out TConsumer, out TElement> : IConfigElement<TElement>
        where TConsumer : IConfigPlatform where TElement : Element { }
    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    sealed class PlatformConfig<TConsumer, TElement> : IPlatformElementConfiguration<TConsumer, TElement>
        where TConsumer : IConfigPlatform where TElement : Element
    {
        public PlatformConfig(TElement element) { Element = element; }
        public TElement Element { get; }
    }

    public partial class Page : IElementConfiguration<Page>
    {
        /// <summary>
        /// Builds a new wrapper on every call, whereas Xamarin.Forms hands back one cached
        /// configuration per platform type.
        /// </summary>
        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Page>(this);
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.VisualElement;
    using FormsPage = Xamarin.Forms.Page;

    public enum UIStatusBarAnimation { None, Fade }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PrefersHomeIndicatorAutoHiddenProperty = BindableProperty.CreateAttached("PrefersHomeIndicatorAutoHidden", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PreferredStatusBarUpdateAnimationProperty = BindableProperty.CreateAttached("PreferredStatusBarUpdateAnimation", typeof(UIStatusBarAnimation), typeof(Page), UIStatusBarAnimation.None);

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, FormsPage> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsPage> config, bool value)
        {
            config.Element.SetValue(UseSafeAreaProperty, value);
            return config;
        }
        public static IPlatformElementConfiguration<iOS, FormsPage> SetPrefersHomeIndicatorAutoHidden(this IPlatformElementConfiguration<iOS, FormsPage> config, bool value)
        {
            config.Element.SetValue(PrefersHomeIndicatorAutoHiddenProperty, value);
            return config;
        }
        public static IPlatformElementConfiguration<iOS, FormsPage> SetPreferredStatusBarUpdateAnimation(this IPlatformElementConfiguration<iOS, FormsPage> config, UIStatusBarAnimation value)
        {
            config.Element.SetValue(PreferredStatusBarUpdateAnimationProperty, value);
            return config;
        }
    }

    public static class VisualElement
    {
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.CreateAttached("ShadowColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static IPlatformElementConfiguration<iOS, FormsElement> SetShadowColor(this IPlatformElementConfiguration<iOS, FormsElement> config, Color value)
        {
            config.Element.SetValue(ShadowColorProperty, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static void SetIsSwipePagingEnabled(BindableObject element, bool value) => element.SetValue(IsSwipePagingEnabledProperty, value);
        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.SetValue(ToolbarPlacementProperty, value);
    }
}
