/*
 * A shared base for view models. It raises PropertyChanged by property name and holds the busy,
 * loading, layout-state and title values that pages bind to.
 */
using System.ComponentModel;
using Xamarin.CommunityToolkit.UI.Views;

namespace WelnoLin.ViewModel
{
    public class BaseVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name must match the property exactly, or bindings will not refresh. With no
        /// subscribers, the call does nothing.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        bool _IsBusy;
        public bool IsBusy
        {
            get => _IsBusy;
            // Also raises IsNotBusy, which is computed and has no setter of its own to announce
            // changes. Every setter here raises its event even when the value is unchanged.
            set
            {
                _IsBusy = value;
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("IsNotBusy");
            }
        }
        public bool IsNotBusy { get => !IsBusy; }

        bool _ISLoad;
        public bool ISLoad
        {
            get => _ISLoad;
            set
            {
                _ISLoad = value;
                OnPropertyChanged("ISLoad");
            }
        }

        LayoutState _MainState;
        public LayoutState MainState
        {
            get => _MainState;
            set
            {
                _MainState = value;
                OnPropertyChanged("MainState");
            }
        }

        string _Title;
        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                OnPropertyChanged("Title");
            }
        }
    }
}
