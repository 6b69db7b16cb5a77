namespace WelnoLin.MarkupExtensions
{
    // The logo: the same embedded image in either theme.
    public class EmbeddedImageSmartStyle : EmbeddedImage
    {
    }
}
