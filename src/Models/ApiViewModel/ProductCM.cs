/*
 * One product line with bilingual names and units, which pick the Arabic fields when
 * Settings.SelectLanguage is "ar". It notifies bindings through BaseVm.
 */
using System;
using System.Collections.ObjectModel;
using WelnoLin.Helpers;

namespace WelnoLin.Models.ApiViewModel
{
    public class ProductCM : WelnoLin.ViewModel.BaseVm
    {
        public long ID { get; set; }
        public Guid DetailsID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string DisplayName { get => Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public string Img { get; set; }
        public float Price { get; set; }

        float _Qty;
        /// <summary>
        /// Setting Qty also raises Total, because Total is computed from Qty and has no setter of
        /// its own.
        /// </summary>
        public float Qty
        {
            get => _Qty;
            set
            {
                _Qty = value;
                OnPropertyChanged("Qty");
                OnPropertyChanged("Total");
            }
        }
        /// <summary>
        /// Price times Qty, e.g. 1500 × 2 = 3000.
        /// </summary>
        public float Total { get => Price * Qty; }
        public short Max { get; set; }
        public string ProductUnit { get; set; }
        public string ProductUnitEn { get; set; }
        public string DisplayProductUnit { get => Settings.SelectLanguage == "ar" ? ProductUnit : ProductUnitEn; }
        public bool IsAvailable { get; set; }
        public bool IsNotAvailable { get => !IsAvailable; }
        public ObservableCollection<AttributeCM> Atts { get; set; }
        /// <summary>
        /// True only when Atts is non-null and non-empty. It is computed on each read and is not
        /// announced when Atts changes.
        /// </summary>
        public bool ProductIsVisible { get => Atts != null && Atts.Count > 0; }
    }
}
