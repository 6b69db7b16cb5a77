/*
 * Records that a user has used a given discount, with a navigation property to that discount.
 */
using System;

namespace Target.Models
{
    public class User_Used_Code
    {
        public Guid ID { get; set; }
        public Guid DiscountID { get; set; }
        public string UserID { get; set; }

        public Discount Discount{ get; set; }
    }
}
