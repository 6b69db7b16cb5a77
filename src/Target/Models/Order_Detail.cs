/*
 * One order line: a product id, a unit id and a float quantity, so fractional amounts can be
 * stored.
 */
using System;

namespace Target.Models
{
    public class Order_Detail
    {
        public Guid ID { get; set; }
        public long ProductID { get; set; }
        public Guid OrderID { get; set; }
        public Guid PUnitID { get; set; }
        public float qty { get; set; }
    }
}
