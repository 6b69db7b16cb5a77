/*
 * Pairs a product ID with a float quantity, a unit Guid and a list of attribute Guids.
 */
using System;
using System.Collections.Generic;

namespace WelnoLin.Models.ApiViewModel
{
    public class AddProductModel
    {
        public long ID { get; set; }
        public float QTY { get; set; }
        public Guid Unit { get; set; }
        public List<Guid> Attrs { get; set; }
    }
}
