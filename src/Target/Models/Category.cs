/*
 * A product category that can hold child categories and keywords. Its display name and description
 * pick between the two text variants according to the language setting. Replacing the child list
 * raises a change notice so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Target.Models
{
    public class Category : WelnoLin.ViewModel.BaseVm
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string icon { get; set; }
        public string Image { get; set; }
        public string Desc { get; set; }
        public string NameEn { get; set; }
        public string DescEn { get; set; }
        /// <summary>
        /// Returns Name when the language setting is "ar" and NameEn otherwise; it is worked out on
        /// each read and raises no notice of its own.
        /// </summary>
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public string DisplayDescEn { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Desc : DescEn; }
        public int CategoryID { get; set; }

        /// <summary>
        /// Backing field for Categorys; assigning through the property calls the inherited
        /// OnPropertyChanged, while writing the field directly does not.
        /// </summary>
        ObservableCollection<Category> _Categorys;
        public ObservableCollection<Category> Categorys
        {
            get => _Categorys;
            set
            {
                _Categorys = value;
                OnPropertyChanged("Categorys");
            }
        }

        public ICollection<Category_Keyword> Category_Keywords { get;set; }


        public short Index { get; set; }
    }
}
