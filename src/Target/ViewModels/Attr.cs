/*
 * View shapes for product attributes. Attr is a selectable attribute with its list of options.
 * BaseAttr is a base attribute whose options each point to a product id. Every type shows Name or
 * NameEn depending on whether the language setting is "ar".
 */
using System;
using System.Collections.Generic;

namespace Target.ViewModels
{
    public class Attr
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public long ProdID { get; set; }
        public string Type { get; set; }
        public string NameEn { get; set; }
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public List<AttrDetail> Details { get; set; }
        /// <summary>
        /// Hidden when there is exactly one option; zero options or several options make it
        /// visible.
        /// </summary>
        public bool IsVisible { get => Details.Count != 1; }
        AttrDetail _SelectedDetails;
        public AttrDetail SelectedDetails
        {
            // Until an option is chosen, this returns the first option without storing it, so a
            // later change to Details changes the default. With no options, or a null list, it
            // returns null.
            get
            {
                if (_SelectedDetails != null)
                    return _SelectedDetails;
                else if(Details != null && Details.Count > 0)
                {
                    return Details[0];
                }
                return _SelectedDetails;
            }
            set { _SelectedDetails = value; }
        }

    }

    public class AttrDetail
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public Guid AttrID { get; set; }
        public float Price { get; set; }
        public string Img { get; set; }
        public string NameEn { get; set; }
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
    }

    public class BaseAttr
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public List<BaseAttrDetail> Details { get; set; }
    }

    public class BaseAttrDetail
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        /// <summary>
        /// The product id this base option stands for; GetProduct uses the option with the smallest
        /// id to pick both the image and the price.
        /// </summary>
        public long ProductID { get; set; }
        public string Img { get; set; }
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
    }
}
