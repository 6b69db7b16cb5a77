/*
 * A user discount code that also works out its display status, value label and background color
 * from Used, ExpiryDate and Type.
 */
using System;
using Xamarin.Forms;

namespace Target.Models
{
    public class Discount : WelnoLin.ViewModel.BaseVm
    {
        public Guid ID { get; set; }
        public string UserID { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreatorID { get; set; }
        public string Note { get; set; }
        public short Type { get; set; }
        public int Val { get; set; }
        public bool Used { get; set; }
        public string Code { get; set; }
        //UI
        public string StatusText { get => Used ? WelnoLin.Languages.AppResources.Used : (ExpiryDate < DateTime.Now ? WelnoLin.Languages.AppResources.Expired : WelnoLin.Languages.AppResources.Available); }
        /// <summary>
        /// Type 1 shows Val as a percentage, e.g. 15 gives "15 %"; any other Type appends the SP
        /// resource instead.
        /// </summary>
        public string Value { get => Type == 1 ? Val + " %" : Val + " " + WelnoLin.Languages.AppResources.SP; }
        /// <summary>
        /// Tests are in the same order as StatusText, so Used outranks expiry, and expiry is
        /// checked against local DateTime.Now.
        /// </summary>
        public Color BGColor { get => Used ? Color.FromHex("d9534f") : (ExpiryDate < DateTime.Now ? Color.Black : Color.FromHex("5cb85c")); }
    }
}
