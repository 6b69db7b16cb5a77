/*
 * Drives the checkout screen, from loading the server cart to placing the order. Load fetches the
 * cart, lets the user drop unavailable products, enforces the minimum and maximum order subtotal
 * and picks a delivery address. Choosing an address or applying a discount code re-runs
 * CalculateTotal, which sets the bound totals. Editing Code clears any applied discount and marks
 * the code as unchecked. PlaceOrder re-validates an unchecked code before sending the order, and
 * on success it empties and saves the basket and then navigates to the success page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Target.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Views.ModalPages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace WelnoLin.ViewModel
{
    class CheckoutPageViewModel : BaseVm
    {
        public Command CheckCodeCommand { get; }
        public Command PlaceOrderCommand { get; }
        public Command AddAddressCommand { get; }

        /// <summary>
        /// Builds Total from price times quantity over Products, then applies Discount. Type 1 is a
        /// percentage and any other type is a fixed amount. Shipping is added after the discount,
        /// so the discount never reduces shipping. Worked example: Total 200, shipping 15, percent
        /// 10 gives DiscountAmount 20, OldTotal 215 and FinalTotal 200 - 20 + 15 = 195. With no
        /// Discount, OldTotal and DiscountAmount are left as they were, and CodeTextChanged is what
        /// zeroes DiscountAmount.
        /// </summary>
        public void CalculateTotal()
        {
            Total = Products.Sum(a => (a.Price * a.Qty));
            if (Discount == null)
            {
                FinalTotal = Total + ShippingCost;
                return;
            }
            if (Discount.Type == 1)
            {
                OldTotal = Total + ShippingCost;
                FinalTotal = Total - (Total * (Convert.ToSingle(Discount.Val) / 100));
                DiscountAmount = Convert.ToSingle(Total * Discount.Val / 100);
            }
            else
            {
                OldTotal = Total + ShippingCost;
                FinalTotal = Total - Discount.Val;
                DiscountAmount = Discount.Val;
            }
            FinalTotal = FinalTotal + ShippingCost;
        }

        private double _FinalTotal;
        public double FinalTotal
        {
            get { return _FinalTotal; }
            set
            {
                _FinalTotal = value;
                OnPropertyChanged("FinalTotal");
                OnPropertyChanged("TotalPrice");
            }
        }


        private double _Total;
        public double Total
        {
            get { return _Total; }
            set
            {

                _Total = value;
                OnPropertyChanged("Total");
                OnPropertyChanged("TotalPrice");
            }
        }


        private double _OldTotal;
        public double OldTotal
        {
            get { return _OldTotal; }
            set
            {
                _OldTotal = value;
                OnPropertyChanged("OldTotal");
            }
        }

        /// <summary>
        /// Computed only from DiscountAmount, so the DiscountAmount setter raises this change.
        /// </summary>
        public bool HasDiscount
        {
            get
            {
                return DiscountAmount != 0;
            }
        }
        /// <summary>
        /// Has no backing field and is recomputed on every read; the Total, FinalTotal and
        /// DiscountAmount setters raise its change. With the numbers from CalculateTotal it gives
        /// 200 + 15 - 20 = 195, the same as FinalTotal.
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return Total + ShippingCost - DiscountAmount;
            }
        }


        private float _DiscountAmount;
        public float DiscountAmount
        {
            get { return _DiscountAmount; }
            set
            {
                _DiscountAmount = value;
                OnPropertyChanged("DiscountAmount");
                OnPropertyChanged("HasDiscount");
                OnPropertyChanged("TotalPrice");
            }
        }


        /// <summary>
        /// The selected address's Distance is used directly as the shipping cost, and the cost is 0
        /// while no address is selected. The SelectedAddres setter raises this change because there
        /// is no field to notify from.
        /// </summary>
        public double ShippingCost
        {
            get
            {
                if (SelectedAddres == null)
                    return 0;
                return SelectedAddres.Distance;
            }
        }

        private bool _CodeCheckedIsVisible = false;
        public bool CodeCheckedIsVisible
        {
            get { return _CodeCheckedIsVisible; }
            set
            {
                _CodeCheckedIsVisible = value;
                OnPropertyChanged("CodeCheckedIsVisible");
            }
        }

        private bool _CodeIsVisible = false;
        public bool CodeIsVisible
        {
            get { return _CodeIsVisible; }
            set
            {
                _CodeIsVisible = value;
                OnPropertyChanged("CodeIsVisible");
            }
        }



        private string _Code;
        /// <summary>
        /// The setter runs CodeTextChanged before notifying, so any assignment, even of the same
        /// text, drops the applied discount and forces the code to be checked again.
        /// </summary>
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                CodeTextChanged();

                OnPropertyChanged("Code");
            }
        }




        private ObservableCollection<ProductCM> _Products;
        public ObservableCollection<ProductCM> Products
        {
            get { return _Products; }
            set
            {
                _Products = value;
                OnPropertyChanged("Products");
            }
        }





        UserAddress _SelectedAddres;
        /// <summary>
        /// Shipping comes from the selected address, so every change recalculates the totals.
        /// </summary>
        public UserAddress SelectedAddres { get { return _SelectedAddres; }
            set
            {
                _SelectedAddres = value;
                OnPropertyChanged("SelectedAddres");
                OnPropertyChanged("ShippingCost");
                CalculateTotal();
            }
        }

        private ObservableCollection<UserAddress> _Addresses;
        /// <summary>
        /// The CollectionChanged handler is attached to each collection assigned here, so
        /// HasAddresses also refreshes when AAPage_Disappearing calls Add. The handler is attached
        /// after the first notification, so a null assignment would throw at the subscription.
        /// </summary>
        public ObservableCollection<UserAddress> Addresses
        {
            get { return _Addresses; }
            set
            {
                _Addresses = value;
                CalculateTotal();
                OnPropertyChanged("Addresses");
                _Addresses.CollectionChanged += _Addresses_CollectionChanged;
                OnPropertyChanged("HasAddresses");
      
            }
        }

        private void _Addresses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("HasAddresses");
        }

        public bool HasAddresses { get
            {
                if (Addresses == null) return false;
                return Addresses.Count > 0;
            } }


        private TimeSpan? _DeliveryTime;
        /// <summary>
        /// Clearing the time switches to as-soon-as-possible, and any set value turns that off.
        /// </summary>
        public TimeSpan? DeliveryTime
        {
            get { return _DeliveryTime; }
            set
            {
                _DeliveryTime = value;
                AsSoonAsPossible = value == null;
                OnPropertyChanged("DeliveryTime");
            }
        }


        private bool _AsSoonAsPossible;
        public bool AsSoonAsPossible
        {
            get { return _AsSoonAsPossible; }
            set
            {
                _AsSoonAsPossible = value;
                OnPropertyChanged("AsSoonAsPossible");
            }
        }



        private string _Note;
        public string Note
        {
            get { return _Note; }
            set
            {
                _Note = value;
                OnPropertyChanged("Note");
            }
        }



        /// <summary>
        /// ISCodeCheck is false once the code text has been edited and true again only after a
        /// successful CheckCode; PlaceOrder reads it to decide whether to validate first.
        /// DiscountID stays Guid.Empty unless a code passed CheckCode, and it is sent to the order
        /// API as is.
        /// </summary>
        private bool ISCodeCheck = true;
        private Guid DiscountID = Guid.Empty;
        /// <summary>
        /// Setting Code to "" runs CodeTextChanged and leaves ISCodeCheck false, but PlaceOrder
        /// still skips the check because the code is blank.
        /// </summary>
        public CheckoutPageViewModel()
        {
            Note = "";
            Products = new ObservableCollection<ProductCM>();
            Addresses = new ObservableCollection<UserAddress>();
            CheckCodeCommand = new Command(async () => await CheckCode());
            PlaceOrderCommand = new Command(PlaceOrder);
            AddAddressCommand = new Command(AddAddress);
            CodeCheckedIsVisible = false;
            Code = "";
            CodeIsVisible = true;
            AsSoonAsPossible = true;
        }

        /// <summary>
        /// Undoes any applied discount and shows the code entry again. Total and FinalTotal are not
        /// recalculated here.
        /// </summary>
        private void CodeTextChanged()
        {

            DiscountID = Guid.Empty;
            Discount = null;
            ISCodeCheck = false;
            CodeCheckedIsVisible = false;
            CodeIsVisible = true;
            DiscountAmount = 0;

        }

     

        public Discount Discount { get; set; }


        /// <summary>
        /// A blank code returns at once. A null result, a used code or an ExpiryDate earlier than
        /// the local clock each reject the code and clear DiscountID. None of these failure paths
        /// sets ISCodeCheck, so PlaceOrder will check again. Only a valid code stores Discount,
        /// recalculates the totals, records its ID and hides the entry field.
        /// </summary>
        private async Task CheckCode()
        {
            if (string.IsNullOrWhiteSpace(Code)) return;
            var Result = await Services.APIServices.CheckCode(Code);
            Helpers.PopupsHelper.Loading.Dismiss(null);
            if(Result != null)
            {
                if (Result.Used)
                {
                    DiscountID = Guid.Empty;

                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountCodeUsed, "error.png"));
                    CodeCheckedIsVisible = false;
                    CodeIsVisible = true;
                }
                else if (Result.ExpiryDate < DateTime.Now)
                {

                    DiscountID = Guid.Empty;
                   
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountCodeExpiryDate, "error.png"));
                    CodeCheckedIsVisible = false;
                    CodeIsVisible = true;
                }
                else
                {
                    Discount = Result;
                    CalculateTotal();
                    App.Current.MainPage.ShowPopup(new Popups.Views.DiscountCart(Result));
                    ISCodeCheck = true;
                    DiscountID = Result.ID;
                    CodeCheckedIsVisible = true;
                    CodeIsVisible = false;
                }

            }
            else
            {
                DiscountID = Guid.Empty;
                CodeCheckedIsVisible = false;
                CodeIsVisible = true;
                App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountCodeNotExsist, "error.png"));
            }
         
        }

        /// <summary>
        /// Runs as an async void command handler. If a code was typed but not verified, it checks
        /// the code first and stops when no valid discount resulted, because CheckCode has already
        /// shown its error. A delivery time of TimeSpan.Zero is sent when as-soon-as-possible is on
        /// or no time was chosen.
        /// </summary>
        private async void PlaceOrder()
        {
            if (!ISCodeCheck && !string.IsNullOrWhiteSpace(Code))
            {
                await CheckCode();
                if (DiscountID == Guid.Empty)
                    return;

            }
            if(SelectedAddres == null)
            {
                App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.PlzSelectAddress, "error.png"));
                return;
            }
            var Result = await Services.APIServices.PlaceOrder(SelectedAddres.ID, DiscountID, AsSoonAsPossible ? TimeSpan.Zero : DeliveryTime ?? TimeSpan.Zero, "0", Note);
            Helpers.PopupsHelper.Loading.Dismiss(null);
            // A null result falls to the default branch and shows nothing.
            switch (Result?.Code)
            {
                case OrderResultList.CartIsEmpty:
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.CartIsEmpty, "error.png"));

                    break;
                case OrderResultList.AddressNotFound:
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.AddressNotFound, "error.png"));

                    break;
                case OrderResultList.DiscountNotExsist:

                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountNotExist, "error.png"));
                    break;


                case OrderResultList.DiscountUsed:

                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountCodeUsed, "error.png"));
                    break;
                case OrderResultList.DiscountTimeExpired:
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.DiscountCodeExpiryDate, "error.png"));
                    break;
                case OrderResultList.MinOrder:
                     // The limit shown to the user comes from the home page's WebSetting, not from
                     // the cart limits used in Load.
                     App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.YouAreUnderTheLimit + " " + HomePageViewModel.Instance.WebSetting.MinOrder.ToString(), "error.png"));
                    break;
                case OrderResultList.HeightOrder:
                     App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.YouAreAboveTheLimit + " " + HomePageViewModel.Instance.WebSetting.HeightOrder.ToString(), "error.png"));
                    break;
                case OrderResultList.WorkTime:
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.WorkTime, "error.png"));
                    break;
                // Empties the shared basket, recomputes it and saves its serialized state under
                // the "CartViewModel" preference key, so a restart does not restore the ordered
                // items. The page is then popped before the success page is pushed as a modal.
                case OrderResultList.Success:
                    BasketPageViewModel.Instance.Products.Clear();
                    BasketPageViewModel.Instance.CalculateTotal();
                  
                    Xamarin.Essentials.Preferences.Set("CartViewModel", Newtonsoft.Json.JsonConvert.SerializeObject(BasketPageViewModel.Instance));


                    await App.Current.MainPage.Navigation.PopAsync();
                    await App.Current.MainPage.Navigation.PushModalAsync(new Views.Pages.SuccessPage());
                    break;

                default:
                    break;
            }
        }


       

        AddNewAddressPage AAPage;
        /// <summary>
        /// Fetches the map outline as a JSON list of positions and opens the new-address modal only
        /// if that list deserialized. The page is kept in AAPage so the Disappearing handler can
        /// read the address it produced.
        /// </summary>
        private async void AddAddress()
        {
            var MyList =  Newtonsoft.Json.JsonConvert.DeserializeObject<List<Xamarin.Forms.Maps.Position>>(await Services.APIServices.GetMap());
            if (MyList != null)
            {
                AAPage = new AddNewAddressPage(MyList);
                AAPage.Disappearing += AAPage_Disappearing;
                _ = App.Current.MainPage.Navigation.PushModalAsync(AAPage);
            }
        }

        /// <summary>
        /// Runs when the modal closes. A null Address means nothing was saved. The new address is
        /// added and then selected by ID, which also recalculates shipping; SingleOrDefault throws
        /// if two addresses share that ID.
        /// </summary>
        private void AAPage_Disappearing(object sender, EventArgs e)
        {
            if (AAPage.ViewModel.Address == null)
                return;
            Addresses.Add(AAPage.ViewModel.Address);
            SelectedAddres = Addresses.SingleOrDefault(a => a.ID == AAPage.ViewModel.Address.ID);
        }

        public double Limit { get; set; }
        /// <summary>
        /// Runs only once per instance because ISLoad is set only at the end of a full success, so
        /// any early return lets a later call try again. A null cart just leaves the page.
        /// </summary>
        public async Task Load()
        {
            if (ISLoad)
                return;
            var CartModel = await Services.APIServices.GetCart(true);
            Helpers.PopupsHelper.Loading.Dismiss(null);
            if (CartModel != null)
            {
                Products.Clear();
                Addresses.Clear();
                if (CartModel.Products != null)
                {
                    List<ProductCM> NotAvailable = CartModel.Products.Where(item => !item.IsAvailable).ToList();
                    // Unavailable products go to the EditCart popup, where CanContinue is true
                    // only if at least one product is still available. A false or null popup
                    // result leaves checkout.
                    if (NotAvailable.Count > 0)
                    {
                        var Values = new Popups.Model.EditCartModel()
                        {
                            CanContinue = CartModel.Products.Count > NotAvailable.Count,
                            Products = NotAvailable
                        };
                        if (!Convert.ToBoolean(await App.Current.MainPage.ShowPopupAsync(new Popups.Views.EditCart(Values))))
                        {
                            await App.Current.MainPage.Navigation.PopAsync();
                            return;
                        }
                    }
                    Products = new ObservableCollection<ProductCM>(CartModel.Products.Where(item => item.IsAvailable).ToList());
                }
                else
                    Products = new ObservableCollection<ProductCM>();
                if (Products.Count == 0)
                {
                    Helpers.PopupsHelper.Loading.Dismiss(null);
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.CartIsEmpty, "error.png"));
                    await App.Current.MainPage.Navigation.PopAsync();
                    return;
                }

                // The subtotal uses only available products and is checked against the cart's
                // Limit and LimitMax. For example, a subtotal of 40 with a Limit of 50 shows the
                // under-limit message and pops the page.
                float SubProductPrice = Products.Sum(item => item.Price * item.Qty);
                if (SubProductPrice < CartModel.Limit)
                {
                    Helpers.PopupsHelper.Loading.Dismiss(null);
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.YouAreUnderTheLimit + " " + CartModel.Limit.ToString(), "error.png"));
                    await App.Current.MainPage.Navigation.PopAsync();

                    return;
                }
                if (SubProductPrice > CartModel.LimitMax)
                {
                    Helpers.PopupsHelper.Loading.Dismiss(null);
                    App.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.YouAreAboveTheLimit + " " + CartModel.LimitMax.ToString(), "error.png"));
                    await App.Current.MainPage.Navigation.PopAsync();

                    return;
                }


                if (CartModel.Addresses != null)
                {
                    Addresses = new ObservableCollection<UserAddress>(CartModel.Addresses);
                }
                else
                    Addresses = new ObservableCollection<UserAddress>();
                if (Addresses.Count > 0)
                {

                    // The primary address wins and the first address is the fallback;
                    // SingleOrDefault throws if more than one address is marked primary.
                    SelectedAddres = Addresses.SingleOrDefault(item => item.Primary);
                    if (SelectedAddres == null)
                        SelectedAddres = Addresses[0];
                }
                CalculateTotal();
                ISLoad = true;
            }
            else
            {
                await App.Current.MainPage.Navigation.PopAsync();
            }


        }
    }
}
