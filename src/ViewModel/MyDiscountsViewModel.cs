/*
 * Fetches the user's discounts through APIServices.GetDiscounts and turns each one into a display
 * row with a formatted date, value text, status text and background color. Load runs the fetch
 * once per view model, guarded by the ISLoad flag, and catches exceptions. Retry, bound to
 * RetryCommand, reruns the same fetch whatever ISLoad holds. Both set IsBusy around the call and
 * then pick MainState: Error on a null result, Empty for zero rows and None otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelnoLin.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace WelnoLin.ViewModel
{
    class MyDiscountsViewModel : BaseVm
    {
        /// <summary>
        /// The setter notifies the binding of a new collection; both fetch paths replace the
        /// collection rather than editing it.
        /// </summary>
        ObservableCollection<DiscountViewModel> _Discounts;
        public ObservableCollection<DiscountViewModel> Discounts {
            get { return _Discounts; }
            set
            {
                _Discounts = value;
                OnPropertyChanged("Discounts");
            }
        }
        public MyDiscountsViewModel()
        {
            RetryCommand = new Command(Retry);
        }

        public Command RetryCommand { get; set; }
        public async void Retry()
        {
            IsBusy = true;
            var res = await APIServices.GetDiscounts();
            if (res != null)
            {

                // Type 1 values show as a percentage, so Val 10 gives "10 %", and any other type
                // gives the value, a space and the SP resource text. A used discount takes the
                // used color and text even if it has expired. Otherwise ExpiryDate is compared
                // with the current date and time, so an expiry at 00:00 today already counts as
                // expired at 10:00.
                Discounts = new ObservableCollection<DiscountViewModel>(res.Select(a => new DiscountViewModel()
                {
                    Code = a.Code,
                    ExpiryDate = a.ExpiryDate.ToShortDateString(),
                    Value = a.Type == 1 ? a.Val + " %" : a.Val + " "+ Languages.AppResources.SP,
                    BGColor = a.Used ? Color.FromHex("d9534f") : (a.ExpiryDate < DateTime.Now ? Color.Black : Color.FromHex("5cb85c")),
                    StatusText = a.Used ? Languages.AppResources.Used : (a.ExpiryDate < DateTime.Now ? Languages.AppResources.Expired : Languages.AppResources.Available),
                }));
                ISLoad = true;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
            // The Empty/None choice runs only after a successful fetch, so an Error state set
            // above stays in place.
            if (res!=null)
            {
                if (Discounts.Count == 0)
                    MainState = LayoutState.Empty;
                else
                    MainState = LayoutState.None;
            }
            
           
        }


        /// <summary>
        /// Returns true once discounts are loaded, now or earlier. A null result or any exception
        /// returns false and leaves ISLoad false, so the next call fetches again.
        /// </summary>
        public async Task<bool> Load()
        {
            try
            {
                if (ISLoad)
                    return ISLoad;
                IsBusy = true;
                MainState = LayoutState.Loading;
                var res = await APIServices.GetDiscounts();
                if(res!=null)
                {
                    
                Discounts = new ObservableCollection<DiscountViewModel>(res.Select(a => new DiscountViewModel()
                {
                    Code = a.Code,
                    ExpiryDate = a.ExpiryDate.ToShortDateString(),
                    Value = a.Type == 1 ? a.Val + " %" : a.Val+" " + Languages.AppResources.SP,
                    BGColor = a.Used ? Color.FromHex("d9534f") : (a.ExpiryDate < DateTime.Now ? Color.Black : Color.FromHex("5cb85c")),
                    StatusText = a.Used ? Languages.AppResources.Used : (a.ExpiryDate < DateTime.Now ? Languages.AppResources.Expired : Languages.AppResources.Available),
                })); ISLoad = true;
            }
                else
                    MainState = LayoutState.Error;
            IsBusy = false;
            if (res!=null)
                if (Discounts.Count == 0)
                        MainState = LayoutState.Empty;
                    else
                        MainState = LayoutState.None;
            return ISLoad;
            }
            catch (Exception)
            {

                IsBusy = false; MainState = LayoutState.Error;
                return false;
            }
        }
    }
    public partial class DiscountViewModel
    {
        public string ExpiryDate { get; set; }

        public string Code { get; set; }

        public string StatusText { get; set; }

        public string Value { get; set; }

        public Color BGColor { get; set; }
    }

}
