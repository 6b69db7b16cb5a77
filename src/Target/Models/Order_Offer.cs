/*
 * Links one offer to one order by their Guid ids.
 */
using System;

namespace Target.Models
{
    public class Order_Offer
    {
        public Guid ID { get; set; }
        public Guid OfferID { get; set; }
        public Guid OrderID { get; set; }
    }
}
