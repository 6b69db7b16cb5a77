// Stand-in for Xamarin.Forms: the public host hooks (what the phone host and tests call to play the user and the OS),
// plus the event-args types the app's handlers name.
//
// Host hooks:
//   Application.SendStart()                                   start the app (OnStart, then the top page appears) ...
//   Application.TopPage, Application.ModalStack               page on top (last modal, else MainPage); modal pages
//   Application.SyncContext                                   UI SynchronizationContext captured by new Application()
//   Element.LogicalChildren, Element.Descendants()            visible tree walk (NavigationPage/TabbedPage give
//                                                             their CurrentPage; ItemsView gives its item views)
//   ItemsView.ItemViews                                       element built per item (Cell or View), in item order
//   Button.SendClicked()                                      Command(CommandParameter), then Clicked
//   TapGestureRecognizer.SendTapped(View sender)              Command(CommandParameter), then Tapped(sender)
//   InputView (Entry/Editor).Text = "..."                     raises TextChanged, pushes TwoWay bindings
//   InputView.SendCompleted()                                 Completed
//   Picker.SelectedItem / SelectedIndex, Picker.GetDisplayText(item)
//   CollectionView.SelectedItem = item                        raises SelectionChanged
//   ListView.SendItemTapped(item), SendItemAppearing(item)
//   SwipeItem.SendInvoked(), SwipeItemView.SendInvoked(), Cell.SendTapped()
//   Page.SendBackButtonPressed()                              false = not handled (host may close the app)
//   Page.SendAppearing()/SendDisappearing(), Page.IsAppeared
//   Page.PendingAlerts, Page.AlertShown, PendingAlert.Answer(bool)   DisplayAlert waits for the host's answer
//   Device.RuntimePlatform / Device.Idiom                     settable ("Android", Phone by default)
using System;

namespace Xamarin.Forms
{
    public class ElementEventArgs : EventArgs { }

    public class DragStartingEventArgs : EventArgs { }

    public class DropEventArgs : EventArgs { }

    public class DropCompletedEventArgs : EventArgs { }
}
