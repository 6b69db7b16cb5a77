/*
 * Ties an offer's product entry to one chosen attribute and one of its option values.
 */
using System;

namespace Target.Models
{
    public class offer_Product_Detail
    {
        public Guid ID { get; set; }
        public Guid offer_ProductID { get; set; }
        public Guid PAttributeID { get; set; }
        public Guid Attribute_detailsID { get; set; }
    }
}
