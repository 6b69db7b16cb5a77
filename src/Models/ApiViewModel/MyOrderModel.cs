/*
 * Pairs one order with its product lines and a Discount.
 */
using System.Collections.Generic;
using Target.Models;

namespace WelnoLin.Models.ApiViewModel
{
    public class MyOrderModel
    {
        public OrderBase Order { get; set; }
        public List<ProductCM> Products { get; set; }
        public Discount Discount { get; set; }
    }
}
