/*
 * A user's cart: a Guid-keyed header that owns its product lines and its offer lines.
 */
using System;
using System.Collections.Generic;

namespace Target.Models
{
    public class Cart
    {
        public Guid ID { get; set; }
        public string UserID { get; set; }
        public ICollection<Cart_Detail> Cart_Details { get; set; }
        public ICollection<Cart_Offer> Cart_Offers { get; set; }
    }
}
