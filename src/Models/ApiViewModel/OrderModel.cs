/*
 * Data for placing an order: address and discount Guids, a TimeSpan, a free-form type string and a
 * note.
 */
using System;

namespace WelnoLin.Models.ApiViewModel
{
    public class OrderModel
    {
        public Guid AddressID { get; set; }
        public Guid DiscountID { get; set; }
        public TimeSpan Time { get; set; }
        public string type { get; set; }
        public string Note { get; set; }
    }
}
