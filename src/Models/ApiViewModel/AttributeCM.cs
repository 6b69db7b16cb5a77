/*
 * One product attribute whose name and value are stored in two languages. DisplayName and
 * DisplayValue return the Arabic fields when Settings.SelectLanguage is "ar" and the English ones
 * otherwise. Both are re-read on every access.
 */
using System;
using WelnoLin.Helpers;

namespace WelnoLin.Models.ApiViewModel
{
    public class AttributeCM
    {
        public Guid PID { get; set; }
        public Guid DID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Value { get; set; }
        public string ValueEn { get; set; }
        public string DisplayName { get => Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public string DisplayValue { get => Settings.SelectLanguage == "ar" ? Value : ValueEn; }
    }
}
