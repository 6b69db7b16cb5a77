/*
 * Carries a rating for one order: a short score and free text.
 */
using System;

namespace Target.Areas.API.Model
{
    public class RateModel
    {
        public Guid OrderID { get; set; }
        public short Rate { get; set; }
        public string Text { get; set; }
    }
}
