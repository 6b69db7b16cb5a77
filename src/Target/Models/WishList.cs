/*
 * Plain data class holding a string ID, a 64-bit ProductID and a string UserID.
 */
using System;

namespace Target.Models
{
    public class WishList
    {
        public string ID { get; set; }
        public Int64 ProductID { get; set; }
        public string UserID { get; set; }
    }
}
