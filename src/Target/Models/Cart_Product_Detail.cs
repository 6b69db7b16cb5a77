/*
 * Links a cart line to one chosen attribute option value.
 */
using System;

namespace Target.Models
{
    public class Cart_Product_Detail
    {
        public Guid ID { get; set; }
        public Guid CartDetailsID { get; set; }
        public Guid Attribute_detailsID { get; set; }
    }
}
