/*
 * Backs the details screen for the one Order passed to the constructor. Load fetches the full
 * record once through APIServices.GetOrder, guarded by ISLoad. It then fills bindable strings and
 * visibility flags: a localized status, the requested and delivered times, the discount and the
 * totals. Like and Rate send a rating through APIServices.RateOrder and hide the rating section on
 * success, while Dislike only stores the value that Rate later sends. CancelOrder asks for
 * confirmation, calls APIServices.CancelOrder and, when that succeeds, marks the order with status
 * "4" and leaves the page.
 */
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using Target.Models;
using System;
using WelnoLin.DependencyServices;
using WelnoLin.Popups.Views;
using System.Threading.Tasks;
using WelnoLin.Helpers;
using Xamarin.CommunityToolkit.Extensions;

namespace WelnoLin.ViewModel
{
    public class OrderDetailsViewModel : BaseVm
    {
        ObservableCollection<ProductCM> _Products;
        public ObservableCollection<ProductCM> Products {
            get { return _Products; }
            set
            {
                _Products = value;
                OnPropertyChanged("Products");
            }
        }
        string _Number;
        public string Number {
            get { return _Number; }
            set
            {
                _Number = value;
                OnPropertyChanged("Number");
            }
        }
        string _DayNumber;
        public string DayNumber {
            get { return _DayNumber; }
            set
            {
                _DayNumber = value;
                OnPropertyChanged("DayNumber");
            }
        }
        string _Date;
        public string Date {
            get { return _Date; }
            set
            {
                _Date = value;
                OnPropertyChanged("Date");
            }
        }
        string _ODate;
        public string ODate {
            get { return _ODate; }
            set
            {
                _ODate = value;
                OnPropertyChanged("ODate");
            }
        }
        string _DDate;
        public string DDate {
            get { return _DDate; }
            set
            {
                _DDate = value;
                OnPropertyChanged("DDate");
            }
        }
        string _TotalWithDiscount;
        public string TotalWithDiscount {
            get { return _TotalWithDiscount; }
            set
            {
                _TotalWithDiscount = value;
                OnPropertyChanged("TotalWithDiscount");
            }
        }
        string _DiscountAmount;
        public string DiscountAmount {
            get { return _DiscountAmount; }
            set
            {
                _DiscountAmount = value;
                OnPropertyChanged("DiscountAmount");
            }
        }
        string _Total;
        public string Total {
            get { return _Total; }
            set
            {
                _Total = value;
                OnPropertyChanged("Total");
            }
        }
        string _FinalTotal;
        public string FinalTotal {
            get { return _FinalTotal; }
            set
            {
                _FinalTotal = value;
                OnPropertyChanged("FinalTotal");
            }
        }
        string _AddressName;
        public string AddressName {
            get { return _AddressName; }
            set
            {
                _AddressName = value;
                OnPropertyChanged("AddressName");
            }
        }
        string _State;
        public string State {
            get { return _State; }
            set
            {
                _State = value;
                OnPropertyChanged("State");
            }
        }
        string _Note;
        public string Note {
            get { return _Note; }
            set
            {
                _Note = value;
                OnPropertyChanged("Note");
            }
        }
        string _RejectNote;
        public string RejectNote {
            get { return _RejectNote; }
            set
            {
                _RejectNote = value;
                OnPropertyChanged("RejectNote");
            }
        }
        string _OrderProblem;
        public string OrderProblem {
            get { return _OrderProblem; }
            set
            {
                _OrderProblem = value;
                OnPropertyChanged("OrderProblem");
            }
        }
        bool _RejectNoteIsVisible;
        public bool RejectNoteIsVisible {
            get { return _RejectNoteIsVisible; }
            set
            {
                _RejectNoteIsVisible = value;
                OnPropertyChanged("RejectNoteIsVisible");
            }
        }
        bool _ISHasDicount;
        public bool ISHasDicount {
            get { return _ISHasDicount; }
            set
            {
                _ISHasDicount = value;
                OnPropertyChanged("ISHasDicount");
            }
        }
        bool _IsDelivered;
        public bool IsDelivered {
            get { return _IsDelivered; }
            set
            {
                _IsDelivered = value;
                OnPropertyChanged("IsDelivered");
            }
        }
        bool _IsNotDelivered;
        public bool IsNotDelivered {
            get { return _IsNotDelivered; }
            set
            {
                _IsNotDelivered = value;
                OnPropertyChanged("IsNotDelivered");
            }
        }
        bool _OrderDeliveredTimeIsVisible;
        public bool OrderDeliveredTimeIsVisible {
            get { return _OrderDeliveredTimeIsVisible; }
            set
            {
                _OrderDeliveredTimeIsVisible = value;
                OnPropertyChanged("OrderDeliveredTimeIsVisible");
            }
        }
        bool _RateIsVisible;
        public bool RateIsVisible {
            get { return _RateIsVisible; }
            set
            {
                _RateIsVisible = value;
                OnPropertyChanged("RateIsVisible");
            }
        }
        /// <summary>
        /// Holds the full record from the last successful Load and stays null until then.
        /// </summary>
        public MyOrderModel MyOrder { get; set; }
        /// <summary>
        /// The order passed in; Like, Rate and CancelOrder change its RateP or Status in place.
        /// </summary>
        public Order Order { get; }

        public Command RateCommand { get; }
        public Command LikeCommand { get; }
        public Command DislikeCommand { get; }

        
        public OrderDetailsViewModel(Order order)
        {
            OrderProblem = "";
            ISCancel = false;
            Order = order;
            RateCommand = new Command(Rate);
            LikeCommand = new Command(Like);
            DislikeCommand = new Command(Dislike);
            Order.RateP = Order.RateP;
            // The rating section shows only for a delivered order, status "3", that has no rating
            // yet (RateP 0).
            RateIsVisible = Order.Status == "3"&&order.RateP==0;
            // Provisional total without any discount, shown until Load replaces it with the
            // discounted figure.
            FinalTotal = (order.Total + order.DeliveryCost).ToString() + " ";
        }

        /// <summary>
        /// Sets Order.RateP to 1 before the request, then sends 2 if the order has IsDisLike set
        /// and 1 otherwise. The rating section is hidden only when the server call returns true.
        /// </summary>
        public async void Like()
        {
            Order.RateP = 1;

            if(await APIServices.RateOrder(Order.ID,Convert.ToInt16(Order.IsDisLike?2:1)))
            {
                // Android shows the message through the Toast dependency service. Other platforms
                // use the toolkit toast for three seconds, right-to-left when the selected
                // language is "ar". The toast call is not awaited, so the flag below is cleared
                // straight away.
                if (Device.RuntimePlatform == "Android")
                    DependencyService.Get<Toast>().Show(Languages.AppResources.RateLikeMess);
                else
                    Application.Current.MainPage.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions()
                    {
                        IsRtl = Helpers.Settings.SelectLanguage == "ar",

                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions()
                        {
                            Message = Languages.AppResources.RateLikeMess
                        }
                    });
                RateIsVisible = false;
            }
            
        }
       /// <summary>
       /// Pending rating that Rate sends; it stays 0 until Dislike sets it to 2.
       /// </summary>
       public short RateP { get; set; } = 0;
        /// <summary>
        /// Only records the choice; nothing is sent until Rate runs.
        /// </summary>
        public async void Dislike()
        {
            RateP = 2;
        }
       /// <summary>
       /// Becomes true only in CancelOrder, after the server answers "3".
       /// </summary>
       public bool ISCancel { get; set; } = false;
        /// <summary>
        /// Sends RateP together with the OrderProblem text. Only on success is the value copied to
        /// Order.RateP, so a failed call leaves the order unrated and the section visible. Called
        /// without Dislike first, it sends 0.
        /// </summary>
        public async void Rate()
        {
            if (await APIServices.RateOrder(Order.ID,RateP,OrderProblem))
            {
                Order.RateP =RateP;

                DependencyService.Get<Toast>().Show(Languages.AppResources.RateDisMess);
                RateIsVisible = false;
            }
        }

        /// <summary>
        /// Returns true in every case: when the user declines, when the cancellation fails and when
        /// it succeeds. The outcome shows instead through popups, ISCancel and Order.Status.
        /// </summary>
        public async Task<bool> CancelOrder()
        {
            if (await Application.Current.MainPage.DisplayAlert(Languages.AppResources.Confirm, Languages.AppResources.CancelOrderConfirmMes, Languages.AppResources.Yes, Languages.AppResources.No))
            {
               var result = await APIServices.CancelOrder(Order.ID);
                // Dismisses the shared loading popup once the request returns, whatever the
                // result.
                PopupsHelper.Loading.Dismiss(null);
                // Result "2" shows a failure message box and result "3" means cancelled; any other
                // value does nothing visible.
                if (result == "2")
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(Languages.AppResources.CancelOrderFaildMes, "error.png"));

                }
                if(result=="3")
                {
                    ISCancel = true;
                    // Status "4" is the value that Load maps to CanceledByTheUser.
                    Order.Status = "4";
                    if (Device.RuntimePlatform == "Android")
                        DependencyService.Get<Toast>().Show(Languages.AppResources.TheRequestHasBeenCanceled);
                    else
                        Application.Current.MainPage.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions()
                        {
                            IsRtl = Helpers.Settings.SelectLanguage == "ar",

                            Duration = TimeSpan.FromSeconds(3),
                            MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions()
                            {
                                Message = Languages.AppResources.TheRequestHasBeenCanceled
                            }
                        });

                    // Leaves the details page after cancelling; the navigation is not awaited.
                    Application.Current.MainPage.Navigation.PopAsync();
  
                }

            }
            return true;
        }
        /// <summary>
        /// Returns true at once if already loaded. Otherwise it fetches the order by ID and returns
        /// whether that fetch succeeded; a null result leaves every bindable field untouched.
        /// </summary>
        public async Task<bool> Load()
        {
            if (ISLoad)
                return true;

            var res = await APIServices.GetOrder(Order.ID);
            if (res != null)
            {

                Products = new ObservableCollection<ProductCM>(res.Products);
                MyOrder = res;
                Number = res.Order.Number.ToString();
                DayNumber = res.Order.DayNumber.ToString();
                Date = res.Order.Date.ToString();
                // A zero requested time is shown with the SAP text instead of the time "00:00:00".
                ODate = res.Order.RequestedTime==TimeSpan.Zero?Languages.AppResources.SAP:res.Order.RequestedTime.ToString();
                DDate = res.Order.DelivredTime.ToString();
                // Maps status codes "0" to "5" to localized text. Only "5" also fills RejectNote,
                // and an unknown code leaves State at its previous value.
                switch (res.Order.Status)
                {
                    case "0":
                        State = Languages.AppResources.OnHold;
                        break;
                    case "1":
                        State = Languages.AppResources.PreparationInProgress;
                        break;
                    case "2":
                        State = Languages.AppResources.DeliveryInProgress;
                        break;
                    case "3":
                        State = Languages.AppResources.Delivered;
                        break;
                    case "4":
                        State = Languages.AppResources.CanceledByTheUser;
                        break;
                    case "5":

                        RejectNote = res.Order.RejectNote;
                        State = Languages.AppResources.Rejected;
                        break;
                    default:
                        break;
                }
                // These flags follow the same codes: the delivered time shows for "3",
                // IsNotDelivered is true only for "0", and the reject note shows for "5".
                OrderDeliveredTimeIsVisible = res.Order.Status == "3";
                ISHasDicount = res.Discount.ID != Guid.Empty;
                IsNotDelivered = res.Order.Status == "0";
                RejectNoteIsVisible = res.Order.Status == "5";
                // Discount type 1 is a percentage and anything else a fixed amount; both results
                // are rounded to a whole number. For example, a total of 200 with Val 10 gives 200
                // - 200 × 0.1 = 180 for type 1 and 200 - 10 = 190 otherwise.
                if (res.Discount.Type == 1)
                {
                    TotalWithDiscount = Math.Round(res.Order.Total - (res.Order.Total * (Convert.ToSingle(res.Discount.Val) / 100))).ToString();
                    DiscountAmount = res.Discount.Val+"%";
                }
                else
                {
                    TotalWithDiscount = Math.Round(res.Order.Total -res.Discount.Val).ToString();
                    DiscountAmount = res.Discount.Val+" "+ Languages.AppResources.SP;
                }
                // Parses the rounded discounted total back from its string and adds the
                // constructor order's delivery cost, so "180" plus 20 gives "200 ". Both
                // conversions use the current culture.
                FinalTotal = Math.Round(Convert.ToDouble(TotalWithDiscount) + Order.DeliveryCost).ToString() + " ";
                Total = res.Order.Total.ToString();
                AddressName = res.Order.UserAddress.Name;
                Note = res.Order.Note;
                ISLoad = true;
                
            }


            // The loading popup is dismissed on both the success and the failure path.
            PopupsHelper.Loading.Dismiss(null);
            
            return ISLoad;
            
        }
    }
}
