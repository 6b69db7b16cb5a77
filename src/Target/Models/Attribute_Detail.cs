/*
 * One option value of a product attribute, linked by AttributeID, with its own price and image.
 */
using System;

namespace Target.Models
{
    public class Attribute_Detail
    {
        public Guid ID { get; set; }
        public string Value { get; set; }
        public Guid AttributeID { get; set; }
        public float Price { get; set; }
        public string Image { get; set; }
    }
}
