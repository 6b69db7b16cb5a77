/*
 * A catalog product keyed by a long id. It holds paired names and descriptions, a price and a
 * discount, a stock count, visibility and availability flags, and navigation properties to its
 * images, unit, company, attributes and category.
 */
using System.Collections.Generic;

namespace Target.Models
{
    public class Product
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Desc { get; set; }
        public string DescEn { get; set; }
        public string Barcode { get; set; }
        public int UnitID { get; set; }
        public int CompanyID { get; set; }
        public float Price { get; set; }
        public float Discount { get; set; }
        public int Qty { get; set; }
        public int CategoryID { get; set; }
        public bool IsVisible { get; set; }
        public string Img { get; set; }
        public bool isAvailable { get; set; }

        public ICollection<Product_img> Product_Imgs { get; set; }
        public Unit Unit { get; set; }
        public Company Company { get; set; }
        public ICollection<PAttribute> PAttributes { get; set; }
        public Category Category { get; set; }
    }
}
