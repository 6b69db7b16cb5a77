/*
 * Groups the home screen data: best-selling and favourite product lists, mobile and web slider
 * lists, the categories and one Setting object.
 */
using System.Collections.Generic;
using Target.Models;
using Target.ViewModels.GetProduct;

namespace WelnoLin.Models.ApiViewModel
{
    public class HomePageModelAPI
    {
        public List<GetProduct> BestSellProducts { get; set; }
        public List<GetProduct> FavProducts { get; set; }
        public List<SliderModel> MobileSliders { get; set; }
        public List<Category> Categorys { get; set; }
        public Setting Setting { get; set; }
        public List<WebSlider> Sliders { get; set; }
    }
}
