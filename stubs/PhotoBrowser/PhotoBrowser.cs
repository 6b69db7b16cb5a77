// Stands in for Stormlion.PhotoBrowser: a full-screen gallery of photos; Show prints "[gallery] <n> photos, from <title of the start photo>".
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Stormlion.PhotoBrowser
{
    public class PhotoBrowser
    {
        public List<Photo> Photos { get; set; }
        public int StartIndex { get; set; }
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Prints only; unlike the library, it opens no gallery.
        /// </summary>
        public void Show() => Console.WriteLine($"[gallery] {Photos?.Count ?? 0} photos"
            + (StartIndex >= 0 && StartIndex < (Photos?.Count ?? 0) ? ", from " + Photos[StartIndex].Title : ""));
    }

    public class Photo
    {
        public string Title { get; set; }
        public string URL { get; set; }
    }
}
