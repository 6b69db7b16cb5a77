/*
 * Builds a product detail view from one DataSet. FillData reads the product row, an optional base
 * attribute with its options, the other attributes with their options, and the units, each from a
 * fixed table position. The read-only properties then derive the image, prices, count text,
 * availability and layout from that data. The constructor creates every list up front, so FillData
 * only appends. Nothing raises change notices, so the properties should be read after filling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xamarin.Forms;

namespace Target.ViewModels.GetProduct
{
    public class GetProduct
    {
        public Prod Prod { get; set; }
        public List<Attr> Attrs { get; set; }
        public List<Units> Units { get; set; }

        public bool IsVisible { get; set; }
        /// <summary>
        /// Uses the image of the base option with the smallest ProductID. With no base options or
        /// no units, it falls back to Prod.img.
        /// </summary>
        public string Image
        {
            get
            {
                if (Prod == null || Prod.BaseAttr == null || Prod.BaseAttr.Details == null || Prod.BaseAttr.Details.Count == 0 || Units == null || Units.Count == 0)
                    return Prod?.img;
                return Prod.BaseAttr.Details.OrderBy(item => item.ProductID).ToList()[0].Img;
            }
        }

        public string Price
        {
            get
            {
                // With no units it returns Prod.Price as text; with units but no base options, it
                // returns the first unit's price.
                if (Units == null || Units.Count == 0)
                    return Prod?.Price.ToString();
                if (Prod == null || Prod.BaseAttr == null || Prod.BaseAttr.Details == null || Prod.BaseAttr.Details.Count == 0)
                    return Units[0].Price.ToString();
                // Picks the unit whose prodID matches the base option with the lowest ProductID,
                // e.g. options for products 12 and 7 select the unit with prodID 7. If no unit
                // matches, the first unit's price is used.
                var Unit = Units.Where(item => item.prodID == Prod.BaseAttr.Details.OrderBy(item2 => item2.ProductID).ToList()[0].ProductID).FirstOrDefault();
                if (Unit != null)
                    return Unit.Price.ToString();
                else
                    return Units[0].Price.ToString();
            }
        }
        public string OldPrice
        {
            get
            {
                // Shows Prod.Price only when it is strictly above Price, which is parsed back from
                // its text, e.g. 10 against 8 gives "10" and 8 against 8 gives null.
                if (Prod == null || Units == null || Units.Count == 0 || Prod.Price <= Convert.ToSingle(Price))
                    return null;
                return Prod.Price.ToString();
            }
        }
        public string ProductCount
        {
            get
            {
                // The text is empty unless there are several base options or several units.
                // Several base options take precedence, e.g. 3 options and 2 units join ThereAre,
                // 3, From and the base attribute name.
                if ((Prod.BaseAttr == null || Prod.BaseAttr.Details.Count == 1) && Units.Count == 1)
                    return "";
                if (Prod.BaseAttr != null && Prod.BaseAttr.Details.Count > 1)
                    return WelnoLin.Languages.AppResources.ThereAre + Prod.BaseAttr.Details.Count + WelnoLin.Languages.AppResources.From + Prod.BaseAttr.DisplayName;
                if (Units.Count > 1)
                    return WelnoLin.Languages.AppResources.ThereAre + Units.Count + WelnoLin.Languages.AppResources.From + WelnoLin.Languages.AppResources.Units;
                return "";
            }
        }

        public bool ProductCountIsVisible { get
            {
                // False only when there is no base attribute or exactly one base option, and there
                // is exactly one unit.
                if ((Prod.BaseAttr == null || Prod.BaseAttr.Details.Count == 1) && Units.Count == 1)
                    return false;
                return true;
            } }
        /// <summary>
        /// Available when at least one unit has a positive Max; null units count as unavailable,
        /// and isNotAvailable is the exact negation.
        /// </summary>
        public bool isAvailable {
            get
            {
                if (Units == null)
                    return false;
                return Units.Where(item => item.Max>0).Count() > 0;
            } }
        public bool isNotAvailable
        {
            get
            {
                if (Units == null)
                    return true;
                return Units.Where(item => item.Max > 0).Count() <= 0;
            }
        }

        /// <summary>
        /// All four layout values switch together on Prod.isArt, which FillData does not set.
        /// </summary>
        public Thickness ImagePadding { get => Prod.isArt ? new Thickness(0,0,0,0) : new Thickness(20, 20, 20, 20); }
        public Color ImgBackgroundColor {get=> Prod.isArt?Color.FromHex("f4f4f6"): Color.White; }
        public Aspect ImageAspect { get => Prod.isArt? Aspect.AspectFill : Aspect.AspectFit; }
        public double ImageHeight { get => !Prod.isArt? 160: 200; }

        public GetProduct()
        {
            Prod = new Prod();
            Prod.BaseAttr = new BaseAttr();
            Prod.BaseAttr.Details = new List<BaseAttrDetail>();
            Attrs = new List<Attr>();
            Units = new List<Units>();

        }
        /// <summary>
        /// Expects table 0 to hold a product row and tables 1 to 5 to exist; DefMaxQty replaces a
        /// unit Max of -1. Calling it twice overwrites the product fields but appends a second set
        /// of attributes and units.
        /// </summary>
        public void FillData(DataSet DS,short DefMaxQty)
        {

            // Reads columns by position: id 0, name 1, category name 2, category id 3, image 4,
            // English name 5, English category name 6.
            this.Prod.ID = Convert.ToInt64(DS.Tables[0].Rows[0][0]);
            this.Prod.NameEn = Convert.ToString(DS.Tables[0].Rows[0][5]);
            this.Prod.Name = Convert.ToString(DS.Tables[0].Rows[0][1]);
            this.Prod.CategoryName = Convert.ToString(DS.Tables[0].Rows[0][2]);
            this.Prod.CategoryID =Convert.ToInt32( DS.Tables[0].Rows[0][3]);
            this.Prod.img = DS.Tables[0].Rows[0][4].ToString();
            this.Prod.CategoryNameEn = Convert.ToString(DS.Tables[0].Rows[0][6]);

            // Options in table 2 are read only when table 1 has a row; otherwise BaseAttr keeps an
            // empty Details list.
            if (DS.Tables[1].Rows.Count > 0)
            {
                this.Prod.BaseAttr.ID = Guid.Parse(DS.Tables[1].Rows[0][0].ToString());
                this.Prod.BaseAttr.Name = DS.Tables[1].Rows[0][1].ToString();
                this.Prod.BaseAttr.NameEn = DS.Tables[1].Rows[0][2].ToString();
                for (int i = 0; i < DS.Tables[2].Rows.Count; i++)
                {
                    var currentRow = DS.Tables[2].Rows[i];
                    this.Prod.BaseAttr.Details.Add(new BaseAttrDetail()
                    {
                        ProductID = Convert.ToInt32(currentRow[3]),
                        ID = Guid.Parse(currentRow[0].ToString()),
                        Name = currentRow[1].ToString(),
                        Img = currentRow[4].ToString(),
                        NameEn = currentRow[5].ToString(),
                    });

                }
            }

            for (int i = 0; i < DS.Tables[3].Rows.Count; i++)
            {
                var currentRow = DS.Tables[3].Rows[i];
                Attr Atr = new Attr()
                {
                    ID = Guid.Parse(currentRow[0].ToString()),
                    Name = currentRow[1].ToString(),
                    ProdID = Convert.ToInt32(currentRow[2].ToString()),
                    Details = new List<AttrDetail>(),
                    Type = currentRow[3].ToString(),
                    NameEn = currentRow[4].ToString()
                };
                Attrs.Add(Atr);
            }
            // Each option row is attached to the Attr whose ID matches column 2, so table 3 must
            // be loaded first. Rows with no match are dropped, and duplicate attribute IDs would
            // make SingleOrDefault throw.
            for (int i = 0; i < DS.Tables[4].Rows.Count; i++)
            {
                var currentRow = DS.Tables[4].Rows[i];
                var Attr = Attrs.SingleOrDefault(a => a.ID == Guid.Parse(currentRow[2].ToString()));

                if (Attr != null)
                {
                    Attr.Details.Add(new AttrDetail()
                    {
                        ID = Guid.Parse(currentRow[0].ToString()),
                        Name = currentRow[1].ToString(),
                        AttrID = Guid.Parse(currentRow[2].ToString()),
                        Price = Convert.ToSingle(currentRow[3]),
                        Img = currentRow[4].ToString(),
                        NameEn = currentRow[5].ToString()
                    });
                }
            }
            for (int i = 0; i < DS.Tables[5].Rows.Count; i++)
            {
                var currentRow = DS.Tables[5].Rows[i];
                // Max takes DefMaxQty when column 5 is -1, e.g. -1 with DefMaxQty 10 gives 10,
                // while 5 stays 5.
                this.Units.Add(new Units()
                {
                    ID = Guid.Parse(currentRow[0].ToString()),
                    Name = currentRow[1].ToString(),
                    Price =Convert.ToSingle(currentRow[2]),
                    prodID = Convert.ToInt64(currentRow[3]),
                    NameEn= Convert.ToString(currentRow[4]),
                    Max= Convert.ToInt16(currentRow[5]) == -1 ? DefMaxQty : Convert.ToInt16(currentRow[5]),
                });
            }
        }
    }
    
}
