/*
 * A sale unit for one product id, with a price and a short maximum quantity.
 */
using System;

namespace Target.ViewModels
{
    public class Units
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public long prodID { get; set; }

        public float Price { get; set; }

        public Int16 Max { get; set; }
        /// <summary>
        /// True only when NameEn equals "K.G" exactly, case included.
        /// </summary>
        public bool IsFloat { get=> NameEn =="K.G"; }

        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
    }
}
