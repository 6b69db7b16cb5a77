/*
 * A notification for one user. It holds title and text in two language variants, a link and a
 * direction, a read flag, a timestamp and two icon fields.
 */
using System;

namespace Target.Models
{
    public class Notification
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
        public string TitleEn { get; set; }
        public string Text { get; set; }
        public string TextEn { get; set; }
        public string Href { get; set; }
        public string Dirctoin { get; set; }
        public bool Checked { get; set; }
        public DateTime DateTime { get; set; }
        public string UserID { get; set; }
        public string Icon { get; set; }
        public string MobileIcon { get; set; }
    }
}
