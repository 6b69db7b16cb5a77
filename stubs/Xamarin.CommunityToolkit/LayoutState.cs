// Stands in for Xamarin.CommunityToolkit's LayoutState (the StateLayout states the app sets and binds).
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState
    {
        None,
        Loading,
        Empty,
        Error
    }
}
