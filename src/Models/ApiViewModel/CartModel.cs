/*
 * Groups the product lines, a list of user addresses and two float limits, Limit and LimitMax.
 */
using System.Collections.Generic;
using Target.Models;

namespace WelnoLin.Models.ApiViewModel
{
    public class CartModel
    {
        public List<ProductCM> Products { get; set; }
        public List<UserAddress> Addresses { get; set; }
        public float Limit { get; set; }
        public float LimitMax { get; set; }
    }
}
