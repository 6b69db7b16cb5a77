/*
 * The signature for handlers told which item of a CardsView has appeared.
 */
using WelnoLin.CustomEventArgs;
using WelnoLin.Views.CustomView;

namespace WelnoLin.Delegate
{
    public delegate void CardsViewItemAppearedHandler(CardsView view, ItemAppearedEventArgs args);
}
