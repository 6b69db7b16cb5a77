namespace WelnoLin.Processors
{
    // How the front (current) card of a CarouselView fades, turns and shrinks while it is swiped away.
    public class BaseCarouselFrontViewProcessor
    {
        public double OpacityFactor { get; set; }
        public double RotationFactor { get; set; }
        public double ScaleFactor { get; set; }
    }

    // How the back (next) card of a CarouselView looks before it comes to the front.
    public class BaseCarouselBackViewProcessor
    {
        public double OpacityFactor { get; set; }
        public double RotationFactor { get; set; }
        public double ScaleFactor { get; set; }
    }
}
