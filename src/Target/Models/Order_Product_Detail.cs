/*
 * Links an order line to one chosen attribute option value.
 */
using System;

namespace Target.Models
{
    public class Order_Product_Detail
    {
        public Guid ID { get; set; }
        public Guid OrderDetailsID { get; set; }
        public Guid Attribute_detailsID { get; set; }
    }
}
