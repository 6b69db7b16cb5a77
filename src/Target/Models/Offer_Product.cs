/*
 * One product and its integer quantity included in an offer.
 */
using System;

namespace Target.Models
{
    public class Offer_Product
    {
        public Guid ID { get; set; }
        public Guid OfferID { get; set; }
        public long ProductID { get; set; }
        public int QTY { get; set; }
    }
}
