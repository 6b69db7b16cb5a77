/*
 * Loads the user's orders from APIServices.GetOrders into Orders and sets MainState to Empty, None
 * or Error from the result; a separate small view model exposes a single notifying OpenDetailOrder
 * flag.
 */
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using WelnoLin.Services;
using WelnoLin.Popups.Views;
using System.Threading.Tasks;
using System;
using Target.Models;

namespace WelnoLin.ViewModel
{
    class MyOrderPageViewModel : BaseVm
    {
        ObservableCollection<Order> _Orders;
        public ObservableCollection<Order> Orders {
            get { return _Orders; }
            set
            {
                _Orders = value;
                OnPropertyChanged("Orders");
            }
        }
        public MyOrderPageViewModel()
        {
            RetryCommand = new Command(Retry);
        }

        public Command RetryCommand { get; set; }

        /// <summary>
        /// Refetches whatever ISLoad holds and is meant for RetryCommand; unlike Load, it does not
        /// show the Loading state first.
        /// </summary>
        public async void Retry()
        {
            IsBusy = true;
            var res = await APIServices.GetOrders();

            if(res!=null)
            {
                // Copies the returned sequence into a new collection and chooses Empty for zero
                // orders, None otherwise.
                Orders = new ObservableCollection<Order>(res);
                if (Orders.Count == 0)
                    MainState = LayoutState.Empty;
                else
                    MainState = LayoutState.None;
                ISLoad = true;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
        }

        /// <summary>
        /// Skips the request once ISLoad is set. A null result sets Error and leaves ISLoad false,
        /// so the call returns false and a later call fetches again.
        /// </summary>
        public async Task<bool> Load()
        {
            if (ISLoad)
                return ISLoad;
            IsBusy = true;
            MainState = LayoutState.Loading;
            var res = await APIServices.GetOrders();

            if (res != null)
            {
                Orders = new ObservableCollection<Order>(res);

                if (Orders.Count == 0)
                    MainState = LayoutState.Empty;
                else
                    MainState = LayoutState.None;
                ISLoad = true;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
            return ISLoad;
        }
    }

    public class MyOrderVM : BaseVm
    {
        bool _openDetailOrder;
        public bool OpenDetailOrder {
            get { return _openDetailOrder; }
            set
            {
                _openDetailOrder = value;
                OnPropertyChanged("OpenDetailOrder");
            }
        }
    }
}
