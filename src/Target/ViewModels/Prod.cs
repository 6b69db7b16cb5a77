/*
 * A flat product summary for display. Names and category names come in pairs, and the Display
 * properties pick one by whether the language setting is "ar". ISNotFav is the negation of ISFav,
 * and BaseAttr holds the optional base attribute.
 */
namespace Target.ViewModels
{
    public class Prod
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string DisplayName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? Name : NameEn; }
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string CategoryNameEn { get; set; }
        public string DisplayCategoryName { get => WelnoLin.Helpers.Settings.SelectLanguage == "ar" ? CategoryName : CategoryNameEn; }
        public string img { get; set; }
        public float Price { get; set; }
        public bool isArt { get; set; }
        public bool ISFav { get; set; }
        public bool ISNotFav { get => !ISFav; }
        public BaseAttr BaseAttr { get; set; }
    }
}
