/*
 * Data for the EditCart popup: the product lines and whether continuing is allowed.
 */
using System.Collections.Generic;
using WelnoLin.Models.ApiViewModel;

namespace WelnoLin.Popups.Model
{
    public class EditCartModel
    {
        public bool CanContinue { get; set; }
        public List<ProductCM> Products { get; set; }
    }
}
