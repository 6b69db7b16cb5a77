/*
 * A product row for a list: id, image, title, brand, price, a flag for showing the delete item,
 * and a rotation value.
 */
namespace WelnoLin.Models
{
    public class ProductListModel
    {
        public int Id { get; set; }
        public string Image { get; set; }
        public string Title { get; set; }
        public string Brand { get; set; }
        public float Price { get; set; }
        public bool VisibleItemDelete { get; set; }
        public double Rotate { get; set; }
    }
}
