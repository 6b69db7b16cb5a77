/*
 * One image path belonging to a product, linked by its long id.
 */
using System;

namespace Target.Models
{
    public class Product_img
    {
        public Guid ID { get; set; }
        public string Path { get; set; }
        public long ProductID { get; set; }
    }
}
