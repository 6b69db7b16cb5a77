// Stand-in for the shop server's database: the records of shopdata.json, held in memory.
// Property names are those the app reads (src/Target/Models, src/Target/ViewModels), misspellings included.
using System;
using System.Collections.Generic;

namespace ShopServer
{
    public class ShopData
    {
        public ServerSettings Settings { get; set; }
        public Setting Setting { get; set; }
        public List<Position> ServiceArea { get; set; } = new();
        public List<Category> Categories { get; set; } = new();
        public List<Product> Products { get; set; } = new();
        public List<MobileSlider> MobileSliders { get; set; } = new();
        public List<WebSlider> WebSliders { get; set; } = new();
        public List<Discount> Discounts { get; set; } = new();
        public List<User> Users { get; set; } = new();
    }

    public class ServerSettings
    {
        public string ApiUser { get; set; }
        public string ApiPassword { get; set; }
        public short MaxQty { get; set; }
        public double ShopLatitude { get; set; }
        public double ShopLongitude { get; set; }
    }

    public class Setting
    {
        public string Facebook { get; set; }
        public string Insta { get; set; }
        public string CallCenter { get; set; }
        public TimeSpan Open { get; set; }
        public TimeSpan Close { get; set; }
        public float MinOrder { get; set; }
        public float HeightOrder { get; set; }
        public int PriceOfKM { get; set; }
        public string AndroidURL { get; set; }
        public string IOSURL { get; set; }
        public string Version { get; set; }
        public string VersionIOS { get; set; }
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Category
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Desc { get; set; }
        public string DescEn { get; set; }
        public string icon { get; set; }
        public string Image { get; set; }
        public int CategoryID { get; set; }
        public short Index { get; set; }
    }

    public class Product
    {
        public long ID { get; set; }
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Img { get; set; }
        public bool isArt { get; set; }
        public int Sold { get; set; }
        public List<Unit> Units { get; set; } = new();
        public List<Attr> Attrs { get; set; } = new();
        public BaseAttr BaseAttr { get; set; }
    }

    public class Unit
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public float Price { get; set; }
        public float Stock { get; set; }
    }

    public class Attr
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public List<AttrDetail> Details { get; set; } = new();
    }

    public class AttrDetail
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public float Price { get; set; }
        public string Img { get; set; }
    }

    public class BaseAttr
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public List<BaseAttrDetail> Details { get; set; } = new();
    }

    public class BaseAttrDetail
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public long ProductID { get; set; }
        public string Img { get; set; }
    }

    public class MobileSlider
    {
        public string Image { get; set; }
        public long ProductID { get; set; }
        public int CategoryID { get; set; }
    }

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

    // Every code may be used once per customer (User.UsedCodes); UserID limits a code to one customer.
    public class Discount
    {
        public Guid ID { get; set; }
        public string UserID { get; set; }
        public DateTime ExpiryDate { get; set; }
        public short Type { get; set; }
        public int Val { get; set; }
        public bool Used { get; set; }
        public string Code { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastNmae { get; set; }
        public string Email { get; set; }
        public DateTime BirthDay { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public List<long> Favs { get; set; } = new();
        public List<string> UsedCodes { get; set; } = new();
        public List<UserAddress> Addresses { get; set; } = new();
        public List<Order> Orders { get; set; } = new();
        public List<CartLine> Cart { get; set; } = new();
        public string NotiToken { get; set; }
        public string SmsCode { get; set; }
        public string ResetCode { get; set; }
        public string ResetToken { get; set; }
    }

    public class UserAddress
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string UserID { get; set; }
        public string Area { get; set; }
        public string Street { get; set; }
        public string BuildingName { get; set; }
        public string Floor { get; set; }
        public string Details { get; set; }
        public string longitude { get; set; }
        public string latitudes { get; set; }
        public bool Deleted { get; set; }
        public bool Primary { get; set; }
        public double Distance { get; set; }
    }

    public class CartLine
    {
        public Guid DetailsID { get; set; }
        public long ProductID { get; set; }
        public Guid Unit { get; set; }
        public List<Guid> Attrs { get; set; } = new();
        public float Qty { get; set; }
    }

    // A basket or order line as the app reads it (ProductCM).
    public class ProductCM
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Img { get; set; }
        public float Price { get; set; }
        public float Qty { get; set; }
        public short Max { get; set; }
        public string ProductUnit { get; set; }
        public string ProductUnitEn { get; set; }
        public Guid DetailsID { get; set; }
        public bool IsAvailable { get; set; }
        public List<AttributeCM> Atts { get; set; } = new();
    }

    public class AttributeCM
    {
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string Value { get; set; }
        public string ValueEn { get; set; }
        public Guid PID { get; set; }
        public Guid DID { get; set; }
    }

    // Status: "0" on hold (may be cancelled), "1" preparing, "2" delivering, "3" delivered, "4" cancelled by the user, "5" rejected.
    public class Order
    {
        public Guid ID { get; set; }
        public int DayNumber { get; set; }
        public long Number { get; set; }
        public string UserID { get; set; }
        public TimeSpan RequestedTime { get; set; }
        public DateTime DelivredTime { get; set; }
        public DateTime Date { get; set; }
        public string Status { get; set; }
        public float DeliveryCost { get; set; }
        public float Total { get; set; }
        public Guid DiscountID { get; set; }
        public string Note { get; set; }
        public string RejectNote { get; set; }
        public short Rate { get; set; }
        public string BadNote { get; set; }
        public UserAddress UserAddress { get; set; }
        public List<ProductCM> Products { get; set; }
    }
}
