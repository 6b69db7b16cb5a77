/*
 * A search keyword tied to one category by its integer CategoryID.
 */
using System;

namespace Target.Models
{
    public class Category_Keyword
    {
        public Guid ID { get; set; }
        public string Key { get; set; }
        public int CategoryID { get; set; }

        public Category Category { get; set; }
    }
}
