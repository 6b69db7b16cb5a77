/*
 * A settings row for the whole app. It holds social and contact fields and opening and closing
 * times as TimeSpans. It also holds order limits, welcome text and a per-kilometre price, plus
 * store links with separate version and forced-update flags for Android and iOS.
 */
using System;

namespace Target.Models
{
    public class Setting
    {
        public int ID { get; set; }
        public string Facebook { get; set; }
        public string Insta { get; set; }
        public string Email { get; set; }
        public string Whatsapp { get; set; }
        public string CallCenter { get; set; }
        public TimeSpan Open { get; set; }
        public TimeSpan Close { get; set; }
        public float MinOrder { get; set; }
        public float HeightOrder { get; set; }
        public string Welcome { get; set; }
        public int PriceOfKM { get; set; }
        public string AndroidURL { get; set; }
        public string IOSURL { get; set; }
        public string Version { get; set; }
        public string VersionIOS { get; set; }
        public bool UpToDateRequired { get; set; }
        public bool UpToDateRequiredIOS { get; set; }

    }
}
