/*
 * Holds a NewVersion string and a Url string.
 */
namespace WelnoLin.Models
{
    public class UpdateInfo
    {
        public string NewVersion { get; set; }
        public string Url { get; set; }
    }
}
