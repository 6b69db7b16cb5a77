/*
 * A user's rating of one product: an integer value, a comment and a date.
 */
using System;

namespace Target.Models
{
    public class Rate
    {
        public Guid ID { get; set; }
        public long ProductID { get; set; }
        public string UserID { get; set; }
        public int Value { get; set; }
        public string Comment { get; set; }
        public DateTime Date { get; set; }


    }
}
