/*
 * Holds the shopping cart shown on the basket page: its lines, their total and two visibility
 * flags that depend on whether any line exists. The constructor can restore an earlier state from
 * the "CartViewModel" preference, and Load replaces it with the server's cart, recomputes the
 * total and saves the whole view model back to that preference. CalculateTotal also syncs
 * quantities: it compares each line with the quantity recorded in ServerQty and sends differences
 * through SendQty, which records a quantity only once the server accepts it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using Xamarin.Essentials;

namespace WelnoLin.ViewModel
{
    public class BasketPageViewModel : BaseVm
    {
        public static BasketPageViewModel Instance;

        // quantities the server holds, per cart line: an edit that differs is sent with UpdateQty
        private Dictionary<Guid, float> ServerQty = new Dictionary<Guid, float>();

        public BasketPageViewModel(bool Restore)
        {
            Products = new ObservableCollection<ProductCM>();
            if (Restore)
            {
                try
                {
                    // Json.NET fills the public settable properties from the saved JSON; a missing
                    // preference gives "{}", which changes nothing, and a parse error is
                    // swallowed, leaving the cart empty.
                    JsonConvert.PopulateObject(Preferences.Get("CartViewModel", "{}"), this);
                }
                catch (Exception)
                {
                }
                // ServerQty is private and so not restored; with it empty, this records every
                // restored quantity as the server's and sends none.
                CalculateTotal();
            }
        }

        private ObservableCollection<ProductCM> _Products;
        public ObservableCollection<ProductCM> Products
        {
            get
            {
                return _Products;
            }
            set
            {
                _Products = value;
                OnPropertyChanged("Products");
                OnPropertyChanged("ProductIsVisible");
                OnPropertyChanged("CartISEmpty");
            }
        }

        private float _Total;
        public float Total
        {
            get
            {
                return _Total;
            }
            set
            {
                _Total = value;
                OnPropertyChanged("Total");
            }
        }

        public bool ProductIsVisible
        {
            get
            {
                return Products != null && Products.Count > 0;
            }
        }

        public bool CartISEmpty
        {
            get
            {
                return !ProductIsVisible;
            }
        }

        public async Task<bool> Load()
        {
            var Cart = await APIServices.GetCart(false);
            if (Cart == null)
            {
                return false;
            }
            // Cleared first so CalculateTotal takes the server's quantities as the new baseline
            // and sends nothing back for them.
            ServerQty.Clear();
            Products = new ObservableCollection<ProductCM>(Cart.Products ?? new List<ProductCM>());
            CalculateTotal();
            Preferences.Set("CartViewModel", JsonConvert.SerializeObject(this));
            return true;
        }

        public void CalculateTotal()
        {
            foreach (var item in Products)
            {
                // Example: ServerQty holds 2 for a line the user raised to 3, so 3 is sent while
                // the entry stays 2 until the server accepts, and a failed send is tried again on
                // the next call; a line not yet recorded is simply recorded.
                if (ServerQty.TryGetValue(item.DetailsID, out float Qty) && Qty != item.Qty)
                {
                    _ = SendQty(item.DetailsID, item.Qty);
                }
                else
                {
                    ServerQty[item.DetailsID] = item.Qty;
                }
            }
            // Unavailable lines are left out: 2 × 750 available plus 1 × 300 unavailable gives
            // 1500.
            Total = Products.Where(item => item.IsAvailable).Sum(item => item.Price * item.Qty);
            OnPropertyChanged("ProductIsVisible");
            OnPropertyChanged("CartISEmpty");
        }

        // the quantity counts as the server's only once UpdateQty took it, so a failed edit is sent again
        private async Task SendQty(Guid DetailsID, float Qty)
        {
            if (await APIServices.UpdateQty(DetailsID, Qty))
            {
                ServerQty[DetailsID] = Qty;
            }
        }
    }
}
