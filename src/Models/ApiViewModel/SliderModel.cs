/*
 * One slide: an image string together with a GetProduct and a Category.
 */
using Target.Models;
using Target.ViewModels.GetProduct;

namespace WelnoLin.Models.ApiViewModel
{
    public class SliderModel
    {
        public string Image { get; set; }
        public GetProduct Product { get; set; }
        public Category Category { get; set; }
    }
}
