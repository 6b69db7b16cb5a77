/*
 * An attribute of one product, with name and type text, that owns its list of option values.
 */
using System;
using System.Collections.Generic;

namespace Target.Models
{
    public class PAttribute
    {
        public Guid ID { get; set; }
        public long ProductID { get; set; }
        public string Attribute { get; set; }
        public string Type { get; set; }

        public ICollection<Attribute_Detail> Attribute_Details { get; set; }
    }
}
