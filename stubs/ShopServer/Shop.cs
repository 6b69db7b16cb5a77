// Stand-in for the shop server's business rules: one handler per name APIServices posts to, answering the
// shapes the app's models read (UserModel, HomePageModelAPI, GetProduct, CartModel, AddToCartModel,
// OrderResultModel, MyOrderModel, Discount, UserAddress, ResultResetPassModel, UpdateInfo).
// "SMS" (confirmation and reset codes) are printed on the console as "[sms] <phone> <code>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public class Shop
    {
        // The calls APIServices.ApiBase sends with the anonymous user while nobody is signed in.
        static readonly HashSet<string> Anonymous = new(StringComparer.OrdinalIgnoreCase)
        {
            "Register", "CheckUpdate", "GetHomePageData", "Search", "GetRandomProduct", "ChackCodeResetPass", "ResetPass", "RequestResetPass",
        };
        readonly Random random = new();
        readonly Dictionary<string, string> sms = new();
        int reports;

        public ShopData Data { get; }
        public Dictionary<string, Func<User, JToken, JObject, object>> Api { get; }

        public Shop(ShopData data)
        {
            Data = data;
            Seed();
            Api = new(StringComparer.OrdinalIgnoreCase)
            {
                ["Register"] = (u, m, i) => Register(m),
                ["Login"] = (u, m, i) => UserModel(u),
                ["Confirm"] = (u, m, i) => Confirm(u, (string)m),
                ["ReSendSMS"] = (u, m, i) => { SendSms(u.PhoneNumber, u.SmsCode = NewCode()); return "1"; },
                ["RequestResetPass"] = (u, m, i) => RequestResetPass((string)m),
                ["ChackCodeResetPass"] = (u, m, i) => ChackCodeResetPass(In<ResetModel>(m)),
                ["ResetPass"] = (u, m, i) => ResetPass(In<ResetModel>(m)),
                ["UpdateProfile"] = (u, m, i) => UpdateProfile(u, (JArray)m),
                ["SendNotiToken"] = (u, m, i) => { u.NotiToken = (string)m; return "1"; },
                ["GetHomePageData"] = (u, m, i) => HomePage(u),
                ["GetRandomProduct"] = (u, m, i) => Listed().OrderBy(p => random.Next()).Take(8).Select(p => ProductJson(p, u)).ToList(),
                ["GetProduct"] = (u, m, i) => Find((long)m) is Product p ? ProductJson(p, u) : Reply.Fail("NotFound"),
                ["Search"] = (u, m, i) => Search(u, In<SearchModel>(m)),
                ["UpdateFav"] = (u, m, i) => UpdateFav(u, (long)m[0], (bool)m[1]),
                ["AddToCart2"] = (u, m, i) => AddToCart(u, In<AddProductModel>(m)),
                ["GetCart"] = (u, m, i) => new { Products = u.Cart.Select(l => Line(u, l)).ToList(), Addresses = Addresses(u), Limit = Data.Setting.MinOrder, LimitMax = Data.Setting.HeightOrder },
                ["UpdateQty"] = (u, m, i) => UpdateQty(u, In<Guid>(m[0]), (float)m[1]),
                ["DeleteProduct"] = (u, m, i) => u.Cart.RemoveAll(l => l.DetailsID == In<Guid>(m)) > 0 ? "1" : Reply.Fail("0"),
                ["GetAddresses"] = (u, m, i) => Addresses(u),
                ["AddAddress"] = (u, m, i) => AddAddress(u, In<UserAddress>(m)),
                ["DeleteAddress"] = (u, m, i) => DeleteAddress(u, In<Guid>(m)),
                ["SetAddressPrimary"] = (u, m, i) => SetAddressPrimary(u, In<Guid>(m)),
                ["CheckCode"] = (u, m, i) => Data.Discounts.Find(d => string.Equals(d.Code, (string)m, StringComparison.OrdinalIgnoreCase) && Visible(d, u)) is Discount d ? DiscountJson(d, u) : Reply.Fail("DiscountNotExsist"),
                ["GetDiscounts"] = (u, m, i) => Data.Discounts.Where(d => Visible(d, u)).Select(d => DiscountJson(d, u)).ToList(),
                ["PlaceOrder"] = (u, m, i) => PlaceOrder(u, In<PlaceOrderModel>(m)),
                ["GetOrders"] = (u, m, i) => u.Orders.OrderByDescending(o => o.Date).Select(OrderJson).ToList(),
                ["GetOrder"] = (u, m, i) => u.Orders.Find(o => o.ID == In<Guid>(m)) is Order o ? MyOrder(u, o) : Reply.Fail("NotFound"),
                ["CancelOrder"] = (u, m, i) => u.Orders.Find(o => o.ID == In<Guid>(m)) is Order o ? CancelOrder(o) : Reply.Fail("NotFound"),
                ["RateOrder"] = (u, m, i) => RateOrder(u, In<RateModel>(m)),
                ["CheckUpdate"] = (u, m, i) => CheckUpdate((string)i["Version"], (string)i["OS"]),
                ["ErorrReport"] = (u, m, i) => ErorrReport(m),
            };
        }

        // The last code "sent by SMS" to a phone (confirmation or password reset), as printed on the console.
        public string SmsCode(string phone) => sms.TryGetValue(phone, out var code) ? code : null;

        // The signed-in customer for Basic credentials, or null for the anonymous user; allowed = false means 401.
        public User SignIn(string name, string password, string call, out bool allowed)
        {
            if (name == Data.Settings.ApiUser && password == Data.Settings.ApiPassword)
            {
                allowed = Anonymous.Contains(call);
                return null;
            }
            var user = Data.Users.Find(u => u.PhoneNumber == name && u.Password == password);
            allowed = user != null;
            return user;
        }

        static T In<T>(JToken model) => model == null || model.Type == JTokenType.Null ? default : model.ToObject<T>();

        static Guid Id(int kind, long a, int i = 0, int j = 0) => new Guid($"{kind:x8}-{i:x4}-{j:x4}-0000-{a:x12}");

        // Gives the data file's records the ids and links it leaves out, so that they stay the same on every start.
        void Seed()
        {
            foreach (var p in Data.Products)
            {
                for (int i = 0; i < p.Units.Count; i++)
                {
                    p.Units[i].ID = Id(1, p.ID, i);
                }
                for (int i = 0; i < p.Attrs.Count; i++)
                {
                    p.Attrs[i].ID = Id(2, p.ID, i);
                    for (int j = 0; j < p.Attrs[i].Details.Count; j++)
                    {
                        p.Attrs[i].Details[j].ID = Id(3, p.ID, i, j);
                    }
                }
                if (p.BaseAttr != null)
                {
                    p.BaseAttr.ID = Id(4, p.ID);
                    for (int j = 0; j < p.BaseAttr.Details.Count; j++)
                    {
                        p.BaseAttr.Details[j].ID = Id(5, p.ID, j);
                    }
                }
            }
            for (int k = 0; k < Data.Discounts.Count; k++)
            {
                Data.Discounts[k].ID = Id(6, k + 1);
            }
            for (int n = 0; n < Data.Users.Count; n++)
            {
                var user = Data.Users[n];
                user.Id ??= Id(10, n + 1).ToString();
                for (int k = 0; k < user.Addresses.Count; k++)
                {
                    user.Addresses[k].ID = Id(7, n + 1, k);
                    user.Addresses[k].UserID = user.Id;
                }
                for (int k = 0; k < user.Orders.Count; k++)
                {
                    var order = user.Orders[k];
                    order.ID = Id(8, n + 1, k);
                    order.UserID = user.Id;
                    order.UserAddress ??= user.Addresses.FirstOrDefault();
                    order.DeliveryCost = (float)Distance(order.UserAddress);
                    order.Total = order.Products.Sum(l => l.Price * l.Qty);
                    for (int j = 0; j < order.Products.Count; j++)
                    {
                        order.Products[j].DetailsID = Id(9, n + 1, k, j);
                        order.Products[j].IsAvailable = true;
                    }
                }
            }
        }

        // ---- accounts

        object UserModel(User u) => new { u.Id, u.Email, u.FirstName, u.LastNmae, u.BirthDay, u.PhoneNumberConfirmed };

        string NewCode() => random.Next(1000, 10000).ToString();

        void SendSms(string phone, string code)
        {
            sms[phone] = code;
            Console.WriteLine($"[sms] {phone} {code}");
        }

        object Register(JToken m)
        {
            string phone = (string)m["PhoneNumber"], password = (string)m["PasswordHash"];
            // Of the ASP.NET Core Identity checks whose error codes these replies carry, this stub
            // refuses only blank user names, duplicate user names and passwords without a
            // lowercase letter. Identity with its default options also refuses user names with
            // characters outside its allowed set, and passwords that are shorter than six
            // characters or lack a digit, an uppercase letter or a non-alphanumeric character.
            if (string.IsNullOrWhiteSpace(phone))
            {
                return Reply.Fail("InvalidUserName");
            }
            if (Data.Users.Any(u => u.PhoneNumber == phone))
            {
                return Reply.Fail("DuplicateUserName");
            }
            if (password == null || !password.Any(char.IsLower))
            {
                return Reply.Fail("PasswordRequiresLower");
            }
            var user = new User
            {
                Id = Guid.NewGuid().ToString(), PhoneNumber = phone, Password = password, SmsCode = NewCode(),
                FirstName = (string)m["FirstName"], LastNmae = (string)m["LastNmae"], Email = (string)m["Email"], BirthDay = (DateTime)m["BirthDay"],
            };
            Data.Users.Add(user);
            SendSms(phone, user.SmsCode);
            return UserModel(user);
        }

        object Confirm(User u, string code)
        {
            if (u.SmsCode == null || code != u.SmsCode)
            {
                return "0";
            }
            u.PhoneNumberConfirmed = true;
            u.SmsCode = null;
            return "1";
        }

        object ResetAnswer(string state, User user = null, string token = null, string erorr = null) =>
            new { Token = token, User = user == null ? null : UserModel(user), Erorr = erorr, State = state };

        object RequestResetPass(string phone)
        {
            var user = Data.Users.Find(u => u.PhoneNumber == phone);
            if (user == null)
            {
                return ResetAnswer("UsernotFound");
            }
            SendSms(phone, user.ResetCode = NewCode());
            user.ResetToken = null;
            return ResetAnswer("OK");
        }

        object ChackCodeResetPass(ResetModel m)
        {
            var user = Data.Users.Find(u => u.PhoneNumber == m?.PhoneNumber);
            if (user == null)
            {
                return ResetAnswer("UsernotFound");
            }
            if (user.ResetCode == null || m.Code != user.ResetCode)
            {
                return ResetAnswer("Failed", erorr: "InvalidCode");
            }
            return ResetAnswer("OK", token: user.ResetToken = Guid.NewGuid().ToString("N"));
        }

        object ResetPass(ResetModel m)
        {
            var user = Data.Users.Find(u => u.PhoneNumber == m?.PhoneNumber);
            if (user == null)
            {
                return ResetAnswer("UsernotFound");
            }
            if (user.ResetToken == null || m.Token != user.ResetToken || m.Code != user.ResetCode)
            {
                return ResetAnswer("Failed", erorr: "InvalidToken");
            }
            if (m.Pass == null || !m.Pass.Any(char.IsLower))
            {
                return ResetAnswer("Failed", erorr: "PasswordRequiresLower");
            }
            user.Password = m.Pass;
            user.ResetCode = user.ResetToken = null;
            user.PhoneNumberConfirmed = true;
            return ResetAnswer("OK", user);
        }

        object UpdateProfile(User u, JArray m)
        {
            u.FirstName = (string)m[0];
            u.LastNmae = (string)m[1];
            u.Email = (string)m[2];
            u.BirthDay = (DateTime)m[3];
            return UserModel(u);
        }

        // ---- catalogue

        Product Find(long id) => Data.Products.Find(p => p.ID == id);

        // A product whose id is a detail of another product's base attribute (e.g. the blue shirt of the red one) is shown through that one.
        Product Owner(Product p) => Data.Products.Find(o => o.BaseAttr != null && o.BaseAttr.Details.Any(d => d.ProductID == p.ID)) ?? p;

        IEnumerable<Product> Listed() => Data.Products.Where(p => Owner(p) == p);

        short Max(Unit unit) => (short)Math.Max(0, Math.Min(Math.Floor(unit.Stock + 0.001), Data.Settings.MaxQty));

        // The app's GetProduct: the product (or its base-attribute group) with the units and attributes of every member.
        object ProductJson(Product p, User user)
        {
            var owner = Owner(p);
            var group = owner.BaseAttr == null ? new List<Product> { owner } : owner.BaseAttr.Details.Select(d => Find(d.ProductID)).Where(g => g != null).ToList();
            var category = Data.Categories.Find(c => c.ID == owner.CategoryID);
            return new
            {
                Prod = new
                {
                    owner.ID, owner.Name, owner.NameEn, owner.CategoryID, CategoryName = category?.Name, CategoryNameEn = category?.NameEn,
                    img = owner.Img, Price = owner.Units.FirstOrDefault()?.Price ?? 0, owner.isArt,
                    ISFav = user != null && user.Favs.Contains(owner.ID), BaseAttr = owner.BaseAttr ?? new BaseAttr(),
                },
                Attrs = group.SelectMany(g => g.Attrs.Select(a => new
                {
                    a.ID, a.Name, a.NameEn, ProdID = g.ID,
                    Details = a.Details.Select(d => new { d.ID, d.Name, d.NameEn, d.Price, d.Img }),
                })),
                Units = group.SelectMany(g => g.Units.Select(u => new { u.ID, u.Name, u.NameEn, prodID = g.ID, u.Price, Max = Max(u) })),
                IsVisible = true,
            };
        }

        object HomePage(User user) => new
        {
            Categorys = Data.Categories,
            BestSellProducts = Listed().Where(p => p.Sold > 0).OrderByDescending(p => p.Sold).Take(6).Select(p => ProductJson(p, user)).ToList(),
            FavProducts = (user?.Favs ?? new List<long>()).Select(Find).Where(p => p != null).Select(p => ProductJson(p, user)).ToList(),
            MobileSliders = Data.MobileSliders.Select(s => new
            {
                s.Image,
                Product = Find(s.ProductID) is Product p ? ProductJson(p, user) : null,
                Category = Data.Categories.Find(c => c.ID == s.CategoryID),
            }).ToList(),
            Sliders = Data.WebSliders,
            Setting = Data.Setting,
        };

        // Keywords match Arabic or English names (any keyword; more matches first); CategoryID 0 = all, else the category and its subcategories.
        object Search(User user, SearchModel m)
        {
            var words = (m.KeyWords ?? new List<string>()).Where(w => !string.IsNullOrWhiteSpace(w)).ToList();
            var count = m.ProductCount > 0 ? m.ProductCount : 20;
            return Listed()
                .Where(p => m.CategoryID == 0 || p.CategoryID == m.CategoryID || Data.Categories.Any(c => c.ID == p.CategoryID && c.CategoryID == m.CategoryID))
                .Select(p => (p, hits: words.Count(w => (p.Name ?? "").Contains(w, StringComparison.OrdinalIgnoreCase) || (p.NameEn ?? "").Contains(w, StringComparison.OrdinalIgnoreCase))))
                .Where(x => words.Count == 0 || x.hits > 0)
                .OrderByDescending(x => x.hits).ThenBy(x => x.p.ID)
                .Skip(Math.Max(0, m.ProductPage) * count).Take(count)
                .Select(x => ProductJson(x.p, user)).ToList();
        }

        object UpdateFav(User u, long id, bool fav)
        {
            if (Find(id) is not Product p)
            {
                return Reply.Fail("NotFound");
            }
            u.Favs.Remove(Owner(p).ID);
            if (fav)
            {
                u.Favs.Insert(0, Owner(p).ID);
            }
            return "1";
        }

        // ---- basket

        // The unit's stock is shared by every cart line of that product unit: a line's Max is what the others leave.
        static float InCart(User u, long product, Guid unit, CartLine except = null) =>
            u.Cart.Where(o => o != except && o.ProductID == product && o.Unit == unit).Sum(o => o.Qty);

        ProductCM Line(User u, CartLine l)
        {
            var p = Find(l.ProductID);
            var unit = p.Units.Find(x => x.ID == l.Unit);
            var chosen = p.Attrs.SelectMany(a => a.Details.Where(d => l.Attrs.Contains(d.ID)).Select(d => (a, d))).ToList();
            var others = InCart(u, l.ProductID, l.Unit, l);
            var stock = Max(unit);
            var max = (short)Math.Max(0, Math.Floor(stock - others + 0.001));
            return new ProductCM
            {
                ID = p.ID, Name = p.Name, NameEn = p.NameEn, Img = p.Img, Price = unit.Price + chosen.Sum(x => x.d.Price), Qty = l.Qty, Max = max,
                ProductUnit = unit.Name, ProductUnitEn = unit.NameEn, DetailsID = l.DetailsID, IsAvailable = stock > 0 && l.Qty + others <= stock + 0.001f,
                Atts = chosen.Select(x => new AttributeCM { Name = x.a.Name, NameEn = x.a.NameEn, Value = x.d.Name, ValueEn = x.d.NameEn, PID = x.a.ID, DID = x.d.ID }).ToList(),
            };
        }

        static float Tenths(float qty) => (float)Math.Round(qty, 1);

        // The same product, unit and attributes make one line whose quantity grows; past the unit's maximum → QtyError.
        object AddToCart(User u, AddProductModel m)
        {
            var p = Find(m.ID);
            var unit = p?.Units.Find(x => x.ID == m.Unit);
            var qty = Tenths(m.QTY);
            if (unit == null || qty <= 0 || (unit.NameEn != "K.G" && qty != Math.Floor(qty)))
            {
                return new { DetailsID = Guid.Empty, Status = "Error" };
            }
            var attrs = (m.Attrs ?? new List<Guid>()).Where(id => p.Attrs.Any(a => a.Details.Any(d => d.ID == id))).Distinct().OrderBy(id => id).ToList();
            var line = u.Cart.Find(l => l.ProductID == p.ID && l.Unit == unit.ID && l.Attrs.SequenceEqual(attrs));
            if (InCart(u, p.ID, unit.ID) + qty > Max(unit) + 0.001f)
            {
                return new { DetailsID = line?.DetailsID ?? Guid.Empty, Status = "QtyError" };
            }
            if (line == null)
            {
                u.Cart.Add(line = new CartLine { DetailsID = Guid.NewGuid(), ProductID = p.ID, Unit = unit.ID, Attrs = attrs });
            }
            line.Qty = Tenths(line.Qty + qty);
            return new { line.DetailsID, Status = "Success" };
        }

        // ID is the line's DetailsID.
        object UpdateQty(User u, Guid id, float qty)
        {
            var line = u.Cart.Find(l => l.DetailsID == id);
            if (line == null)
            {
                return Reply.Fail("NotFound");
            }
            qty = Tenths(qty);
            if (qty <= 0 || qty > Line(u, line).Max + 0.001f)
            {
                return Reply.Fail("QtyError");
            }
            line.Qty = qty;
            return "1";
        }

        // ---- addresses

        static bool Point(UserAddress a, out double lat, out double lon)
        {
            lon = 0;
            return double.TryParse(a?.latitudes, NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && double.TryParse(a.longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
        }

        // The delivery cost of an address, which the app reads as UserAddress.Distance: PriceOfKM per km from the shop.
        double Distance(UserAddress a)
        {
            if (!Point(a, out var lat, out var lon))
            {
                return 0;
            }
            double R(double deg) => deg * Math.PI / 180;
            var s = Data.Settings;
            var h = Math.Pow(Math.Sin(R(lat - s.ShopLatitude) / 2), 2) + Math.Cos(R(lat)) * Math.Cos(R(s.ShopLatitude)) * Math.Pow(Math.Sin(R(lon - s.ShopLongitude) / 2), 2);
            return Math.Round(2 * 6371 * Math.Asin(Math.Sqrt(h)) * Data.Setting.PriceOfKM);
        }

        List<UserAddress> Addresses(User u)
        {
            var list = u.Addresses.Where(a => !a.Deleted).ToList();
            list.ForEach(a => a.Distance = Distance(a));
            return list;
        }

        object AddAddress(User u, UserAddress a)
        {
            if (string.IsNullOrWhiteSpace(a?.Name) || !Point(a, out _, out _))
            {
                return Reply.Fail("AddressInvalid");
            }
            a.ID = Guid.NewGuid();
            a.UserID = u.Id;
            a.Deleted = false;
            a.Primary = !u.Addresses.Any(x => !x.Deleted);
            a.Distance = Distance(a);
            u.Addresses.Add(a);
            return a;
        }

        object DeleteAddress(User u, Guid id)
        {
            var a = u.Addresses.Find(x => x.ID == id && !x.Deleted);
            if (a == null)
            {
                return Reply.Fail("0");
            }
            a.Deleted = true;
            if (a.Primary)
            {
                a.Primary = false;
                if (u.Addresses.Find(x => !x.Deleted) is UserAddress next)
                {
                    next.Primary = true;
                }
            }
            return "1";
        }

        object SetAddressPrimary(User u, Guid id)
        {
            if (!u.Addresses.Any(x => x.ID == id && !x.Deleted))
            {
                return Reply.Fail("0");
            }
            u.Addresses.ForEach(x => x.Primary = x.ID == id);
            return "1";
        }

        // ---- discounts and orders

        static bool Visible(Discount d, User u) => d.UserID == null || d.UserID == u?.Id;

        JObject DiscountJson(Discount d, User u)
        {
            var json = JObject.FromObject(d);
            json["Used"] = u.UsedCodes.Contains(d.Code, StringComparer.OrdinalIgnoreCase);
            return json;
        }

        static JObject OrderJson(Order o)
        {
            var json = JObject.FromObject(o);
            json.Remove("Products");
            return json;
        }

        object MyOrder(User u, Order o) => new
        {
            Order = OrderJson(o),
            Products = o.Products,
            Discount = Data.Discounts.Find(d => d.ID == o.DiscountID) is Discount d ? DiscountJson(d, u) : JObject.FromObject(new Discount()),
        };

        bool Open(DateTime now)
        {
            var t = new TimeSpan(now.Hour, now.Minute, now.Second);
            var s = Data.Setting;
            return s.Open <= s.Close ? t >= s.Open && t <= s.Close : t >= s.Open || t <= s.Close;
        }

        // The app's OrderResultModel: Code is an OrderResultList name. Only available lines are ordered; the basket is emptied.
        object PlaceOrder(User u, PlaceOrderModel m)
        {
            object Result(string code) => new { Code = code };
            var lines = u.Cart.Select(l => Line(u, l)).Where(l => l.IsAvailable).ToList();
            if (lines.Count == 0)
            {
                return Result("CartIsEmpty");
            }
            var address = u.Addresses.Find(a => a.ID == m.AddressID && !a.Deleted);
            if (address == null)
            {
                return Result("AddressNotFound");
            }
            Discount discount = null;
            if (m.DiscountID != Guid.Empty)
            {
                discount = Data.Discounts.Find(d => d.ID == m.DiscountID && Visible(d, u));
                if (discount == null)
                {
                    return Result("DiscountNotExsist");
                }
                if (u.UsedCodes.Contains(discount.Code, StringComparer.OrdinalIgnoreCase))
                {
                    return Result("DiscountUsed");
                }
                if (discount.ExpiryDate < DateTime.Now)
                {
                    return Result("DiscountTimeExpired");
                }
            }
            var total = lines.Sum(l => l.Price * l.Qty);
            if (total < Data.Setting.MinOrder)
            {
                return Result("MinOrder");
            }
            if (total > Data.Setting.HeightOrder)
            {
                return Result("HeightOrder");
            }
            if (!Open(DateTime.Now))
            {
                return Result("WorkTime");
            }
            foreach (var line in u.Cart.Where(l => lines.Any(x => x.DetailsID == l.DetailsID)))
            {
                var p = Find(line.ProductID);
                p.Units.Find(x => x.ID == line.Unit).Stock -= line.Qty;
                p.Sold += (int)Math.Ceiling(line.Qty);
            }
            var all = Data.Users.SelectMany(x => x.Orders).ToList();
            var order = new Order
            {
                ID = Guid.NewGuid(), Number = all.Select(o => o.Number).DefaultIfEmpty(1000).Max() + 1, DayNumber = all.Count(o => o.Date.Date == DateTime.Today) + 1,
                UserID = u.Id, RequestedTime = m.Time, Date = DateTime.Now, Status = "0", UserAddress = address,
                DeliveryCost = (float)Distance(address), Total = total, DiscountID = discount?.ID ?? Guid.Empty, Note = m.Note, Products = lines,
            };
            u.Orders.Add(order);
            u.Cart.Clear();
            if (discount != null)
            {
                u.UsedCodes.Add(discount.Code);
            }
            return Result("Success");
        }

        // "3" = cancelled (only while on hold, status "0"; the stock comes back), "2" = refused.
        object CancelOrder(Order o)
        {
            if (o.Status != "0")
            {
                return "2";
            }
            o.Status = "4";
            foreach (var line in o.Products)
            {
                if (Find(line.ID)?.Units.Find(x => x.Name == line.ProductUnit) is Unit unit)
                {
                    unit.Stock += line.Qty;
                }
            }
            return "3";
        }

        // Rate 1 = like, 2 = dislike with a text; once, on a delivered order.
        object RateOrder(User u, RateModel m)
        {
            var o = u.Orders.Find(x => x.ID == m?.OrderID);
            if (o == null || o.Status != "3" || o.Rate != 0 || (m.Rate != 1 && m.Rate != 2))
            {
                return Reply.Fail("CannotRate");
            }
            o.Rate = m.Rate;
            o.BadNote = m.Text;
            return "1";
        }

        // ---- app

        object CheckUpdate(string version, string os)
        {
            var ios = os == "iOS";
            var s = Data.Setting;
            var latest = ios ? s.VersionIOS : s.Version;
            if (!Version.TryParse(Dotted(latest), out var newest) || !Version.TryParse(Dotted(version), out var have) || newest <= have)
            {
                return new Reply { Model = "0" };
            }
            return new Reply { Model = "1", UpdateInfo = new { NewVersion = latest, Url = ios ? s.IOSURL : s.AndroidURL } };
        }

        static string Dotted(string v) => v != null && !v.Contains('.') ? v + ".0" : v;

        object ErorrReport(JToken exception)
        {
            reports++;
            Console.WriteLine($"[error-report] {reports} {(exception as JObject)?["Message"]}");
            return reports.ToString();
        }
    }

    public class SearchModel
    {
        public int CategoryID { get; set; }
        public List<string> KeyWords { get; set; }
        public int ProductCount { get; set; }
        public int ProductPage { get; set; }
    }

    public class AddProductModel
    {
        public long ID { get; set; }
        public float QTY { get; set; }
        public Guid Unit { get; set; }
        public List<Guid> Attrs { get; set; }
    }

    public class PlaceOrderModel
    {
        public Guid AddressID { get; set; }
        public Guid DiscountID { get; set; }
        public TimeSpan Time { get; set; }
        public string Note { get; set; }
    }

    public class RateModel
    {
        public Guid OrderID { get; set; }
        public short Rate { get; set; }
        public string Text { get; set; }
    }

    public class ResetModel
    {
        public string PhoneNumber { get; set; }
        public string Code { get; set; }
        public string Token { get; set; }
        public string Pass { get; set; }
    }
}
