/*
 * An order as bound to the screen, plus OrderBase, a plain record of the same stored fields. Order
 * keeps Status as a code string from "0" to "5" and turns it into localized text and a color. Rate
 * holds 0, 1 or 2, and several read-only properties derive a rotation, a flag and colors from it.
 * Because those derived properties have no setters, the Status and RateP setters raise their
 * change notices for them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Target.Models
{
    public class Order : WelnoLin.ViewModel.BaseVm
    {
        public Guid ID { get; set; }
        public int DayNumber { get; set; }
        public long Number { get; set; }
        public string UserID { get; set; }
        public TimeSpan ExpectedTime { get; set; }
        public TimeSpan RequestedTime { get; set; }
        public DateTime DelivredTime { get; set; }
        public DateTime Date { get; set; }
        public string Date2 { get => Date.ToLongDateString(); }
        string _Status;
        /// <summary>
        /// The setter also notifies StatusText and BGColor, because both are computed from Status
        /// and would otherwise not refresh in bindings.
        /// </summary>
        public string Status
        {
            get => _Status;
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
                OnPropertyChanged("StatusText");
                OnPropertyChanged("BGColor");
            }
        }
        public string Type { get; set; }
        public Guid UserAddressID { get; set; }
        public float DeliveryCost { get; set; }
        public float Total { get; set; }
        public Guid DiscountID { get; set; }
        public string DeilveryID { get; set; }
        public string Note { get; set; }
        public string RejectNote { get; set; }
        public UserAddress UserAddress { get; set; }
        /// <summary>
        /// A plain auto-property: writing Rate directly raises no notice, so only changes made
        /// through RateP reach the derived properties.
        /// </summary>
        public short Rate { get; set; }
        /// <summary>
        /// Reads and writes Rate with no field of its own. Its setter notifies each property
        /// computed from Rate.
        /// </summary>
        public short RateP
        {
            get => this.Rate;
            set
            {
                this.Rate = value;
                OnPropertyChanged("RateP");
                OnPropertyChanged("RotLike");
                OnPropertyChanged("IsRate");
                OnPropertyChanged("LikeColor");
                OnPropertyChanged("DisLikeColor");
                OnPropertyChanged("IsDisLike");
            }
        }
        /// <summary>
        /// Returns 0 when Rate is 1 and 180 for any other value, including 0 when the order has no
        /// rating.
        /// </summary>
        public int RotLike { get =>this.Rate==1? 0 : 180; }
        /// <summary>
        /// True for any nonzero Rate, so both 1 and 2 count as rated.
        /// </summary>
        public bool IsRate { get => this.Rate != 0; }
        public bool IsDisLike { get => this.Rate == 2; }

        public ICollection<Order_Detail> Details { get; set; }
        public ICollection<Order_Offer> Offers { get; set; }

        /// <summary>
        /// Backing field for BC6; changes made through the property notify bindings.
        /// </summary>
        Color _BC6;
        public Color BC6
        {
            get => _BC6;
            set
            {
                _BC6 = value;
                OnPropertyChanged("BC6");
            }
        }


        /// <summary>
        /// Gives BC6 its starting color; without this it would hold default(Color).
        /// </summary>
        public Order()
        {
            BC6 = Color.FromHex("FDDB28");
        }

        /// <summary>
        /// Only Rate 1 gets the highlight hex, the same one BC6 starts with. DisLikeColor mirrors
        /// this for Rate 2.
        /// </summary>
        public Color LikeColor
        {
            get => this.Rate==1? Color.FromHex("FDDB28"):Color.Gray;
        }
        public Color DisLikeColor
        {
            get => this.Rate==2? Color.FromHex("FDDB28"):Color.Gray;
        }

        //Service param

        public string _FinalTotal { get; set; }
        /// <summary>
        /// Adds Total and DeliveryCost as floats and appends SP with no space, e.g. 50 and 10 give
        /// "60" followed by SP. It raises no notice, so it reflects changes only when read again.
        /// </summary>
        public string FinalTotal { get => (Total+DeliveryCost).ToString()+WelnoLin.Languages.AppResources.SP; }


        //Disgin
        public string StatusText
        {
            // Maps the status code to a localized label; a null status or any code outside "0" to
            // "5" gives an empty string.
            get 
            {
                switch (Status)
                {
                    case "0":
                        return WelnoLin.Languages.AppResources.OnHold;
                    case "1":
                        return WelnoLin.Languages.AppResources.PreparationInProgress;
                    case "2":
                        return WelnoLin.Languages.AppResources.DeliveryInProgress;
                    case "3":
                        return WelnoLin.Languages.AppResources.Delivered;
                    case "4":
                        return WelnoLin.Languages.AppResources.CanceledByTheUser;
                    case "5":
                        return WelnoLin.Languages.AppResources.Rejected;
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Uses the same codes as StatusText. Codes 4 and 5 share one color, and a null or unknown
        /// status falls back to the color used for code 2.
        /// </summary>
        public Color BGColor
        {
            get
            {
                switch (Status)
                {
                    case "0":
                        return Color.FromHex("f0ad4e");
                    case "1":
                        return Color.FromHex("5bc0de");
                    case "2":
                        return Color.FromHex("0275d8");
                    case "3":
                        return Color.FromHex("5cb85c");
                    case "4":
                        return Color.FromHex("d9534f");
                    case "5":
                        return Color.FromHex("d9534f");
                    default:
                        return Color.FromHex("0275d8");
                }
            }
        }
    }
    /// <summary>
    /// A non-notifying copy of Order's stored fields, with an extra BadNote and none of the display
    /// properties.
    /// </summary>
    public class OrderBase
    {
        public Guid ID { get; set; }
        public int DayNumber { get; set; }
        public long Number { get; set; }
        public string UserID { get; set; }
        public TimeSpan ExpectedTime { get; set; }
        public TimeSpan RequestedTime { get; set; }
        public DateTime DelivredTime { get; set; }
        public DateTime Date { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public Guid UserAddressID { get; set; }
        public float DeliveryCost { get; set; }
        public float Total { get; set; }
        public Guid DiscountID { get; set; }
        public string DeilveryID { get; set; }
        public string Note { get; set; }
        public string RejectNote { get; set; }
        public short Rate { get; set; }
        public string BadNote { get; set; }
        public UserAddress UserAddress { get; set; }


    }
}
