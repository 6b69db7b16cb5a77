/*
 * One cart line, holding a product id and a short quantity, tied to a cart.
 */
using System;

namespace Target.Models
{
    public class Cart_Detail
    {
        public Guid ID { get; set; }
        public long ProductID { get; set; }
        public short qty { get; set; }
        public Guid CartID { get; set; }
    }
}
