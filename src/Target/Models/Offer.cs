/*
 * A sellable offer with paired names and descriptions, a barcode, a float price, a quantity kept
 * as a string, a visibility flag and a Guid category id.
 */
using System;

namespace Target.Models
{
    public class Offer
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Desc { get; set; }
        public string DescEn { get; set; }
        public string Barcode { get; set; }
        public float Price { get; set; }
        public string Qty { get; set; }
        public bool IsVisible { get; set; }

        public Guid CategoryID { get; set; }
    }
}
