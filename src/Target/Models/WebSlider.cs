/*
 * One slide of a web banner: three title lines, an image, button text and a link, and a
 * ThereButton flag.
 */
namespace Target.Models
{
    public class WebSlider
    {
        public int ID { get; set; }
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Title3 { get; set; }
        public string Img { get; set; }
        public string ButtonText { get; set; }
        public string ButtonHref { get; set; }
        public bool ThereButton { get; set; }
    }
}
