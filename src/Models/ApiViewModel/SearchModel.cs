/*
 * Search criteria: a category id, a list of keywords, and a product count and page number.
 */
using System.Collections.Generic;

namespace WelnoLin.Models.ApiViewModel
{
    public class SearchModel
    {
        public int CategoryID { get; set; }
        public List<string> KeyWords { get; set; }
        public int ProductCount { get; set; }
        public int ProductPage { get; set; }
    }
}
