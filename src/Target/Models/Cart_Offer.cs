/*
 * Links one offer to one cart by their Guid ids.
 */
using System;

namespace Target.Models
{
    public class Cart_Offer
    {
        public Guid ID { get; set; }
        public Guid OfferID { get; set; }
        public Guid CartID { get; set; }
    }
}
