/*
 * Wraps each call the mobile client makes to the remote shop API. Each public static method wraps
 * its payload in an MInputModel and passes it to ApiBase with an endpoint name. It then turns the
 * returned ResultModel into a typed object, a bool, a string, null or an empty list. ApiBase
 * handles the shared request path: an optional loading popup, a connectivity check, stamping the
 * app version and platform, the JSON body, a Basic auth header, and mapping HTTP outcomes to
 * ResultModel. Login, registration and password reset write the user's details into Settings, and
 * later calls read their credentials back from there.
 */
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Target.Areas.API.Model;
using Target.Models;
using Target.ViewModels.GetProduct;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Popups.Views;
using WelnoLin.Views.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelnoLin.Services
{
    /// <summary>
    /// Holds no state of its own apart from the two URL properties. Everything shared between calls
    /// lives in Settings, Preferences and Application.Current.MainPage.
    /// </summary>
    public class APIServices
    {
        /// <summary>
        /// ApiBase appends the endpoint name straight onto this value, so it must end with a slash.
        /// For example, endpoint GetCart is posted to this value followed by GetCart.
        /// </summary>
        public static string APIUrl { get; set; } = "https://shop.example/api/Cleints/Cleints/";
        /// <summary>
        /// GetMap fetches this with a plain GET. It gets no auth header and no loading popup.
        /// </summary>
        public static string MapUrl { get; set; } = "https://shop.example/app/map.json";
        /// <summary>
        /// Posts mInput as JSON to APIUrl plus Url and returns a ResultModel. ISWait shows the
        /// shared loading popup first. ISDisplayAlertOn decides whether connectivity and HTTP
        /// failures raise a message box. Every failure path returns a ResultModel with IsError set,
        /// except a 401 on Login, which returns null. On success the whole response body is parsed
        /// as ResultModel, so the server's envelope decides IsError.
        /// </summary>
        private async static Task<ResultModel> ApiBase(object mInput, string Url, bool ISWait = true, bool ISDisplayAlertOn = true)
        {
            if (ISWait)
            {
                // Among the paths below, only the 401 branch dismisses this popup. ReSendSMS and
                // RateOrder dismiss it themselves after the call returns.
                Application.Current.MainPage.ShowPopup(PopupsHelper.Loading);
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                if (ISDisplayAlertOn)
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.CheckInternetConnction, "noconnection.png"));
                }
                else
                {
                    // With alerts off, the method still waits one second before handing back the
                    // offline result.
                    await Task.Delay(1000);
                }
                // Code "0" together with IsNetworkErorr marks a failure that has no HTTP status
                // behind it.
                return new ResultModel { IsError = true, massage = AppResources.CheckInternetConnction, Code = "0", Model = null, IsNetworkErorr = true };
            }
            // A new client is created per call and disposed when the method ends. The
            // Authorization header added below therefore belongs to this request only.
            using var Http = new HttpClient(new HttpClientHandler());
            // Only an MInputModel payload gets Version and OS stamped; any other object is
            // serialized as given. Every caller in this class passes an MInputModel.
            if (mInput is MInputModel mInputModel) {
                mInputModel.Version = VersionTracking.CurrentVersion;
                mInputModel.OS = Device.RuntimePlatform;
            }
            // StringContent defaults to a text/plain content type, which is why the next line
            // replaces it with application/json.
            var Content = new StringContent(JsonConvert.SerializeObject(mInput));
            Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");


            //Add Header
            string Username = Settings.PhoneNumber;
            // By default, the phone number and password stored in Settings serve as the Basic
            // credentials.
            string Pass = Settings.Password;
            // Login must authenticate with the credentials being tried, because Settings only
            // receives them after LogIn succeeds. This cast assumes the MInputModel-wrapped
            // MLoginInputModel that LogIn builds.
            if (Url == "Login")
            {
                var login = (mInput as MInputModel).Model as MLoginInputModel;
                Username = login.PhoneNumber;
                Pass = login.Password;
            }
            // While nobody is logged in, these anonymous endpoints use the shared api account. Any
            // other endpoint keeps whatever Settings holds, even when logged out.
            if (!Settings.IsLogin)
            {
                if (Url == "Register"
                    || Url == "CheckUpdate"
                    || Url == "GetHomePageData"
                    || Url == "Search"
                    || Url == "GetRandomProduct"
                    || Url == "ChackCodeResetPass"
                    || Url == "ResetPass"
                    || Url == "RequestResetPass")
                {
                    Username = "api";
                    Pass = "<API_PASSWORD>";
                }
            }

            // The header value is base64 of "user:pass" taken as ASCII bytes. For example, "api"
            // with "x" gives the bytes of "api:x", which encode to YXBpOng=. Characters outside
            // ASCII become '?' before encoding.
            var basicAuthValue = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Pass}"));
            Http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Basic {basicAuthValue}");
            //End Header

            try
            {
                // The endpoint name is joined to APIUrl unchanged. Exceptions from sending,
                // reading or parsing the response all land in the catch below.
                HttpResponseMessage Result = await Http.PostAsync(APIUrl + Url, Content);
                // This must come before the general 401 branch. A rejected login returns null with
                // no popup, no Settings reset and no navigation, so LogIn can tell wrong
                // credentials apart from network trouble.
                if (Url == "Login" && Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return null;
                }
                // Any other 401 means the stored credentials no longer work. The loading popup is
                // closed, an expired message is shown, Settings is cleared and the app restarts at
                // MainPage. This happens regardless of ISDisplayAlertOn.
                if (Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    PopupsHelper.Loading.Dismiss(null);
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.Unauthorized, "expired.png"));
                    Settings.Reset();
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                    return new ResultModel { IsError = true, massage = AppResources.Unauthorized, Code = Result.StatusCode.ToString(), Model = null };
                }
                if (Result.IsSuccessStatusCode)
                {
                    // Only the outer envelope is typed here; Model stays as Json.NET parsed it.
                    // Callers call ToString on it and deserialize again. That gives plain text for
                    // a JSON string, and JSON text for an object or array.
                    return JsonConvert.DeserializeObject<ResultModel>(await Result.Content.ReadAsStringAsync());
                }
                else
                {
                    if (ISDisplayAlertOn)
                    {
                        Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.CheckInternetConnction, "noconnection.png"));
                    }
                    // Other non-success statuses put the request description in massage and the
                    // status name in Code, for example "NotFound" for 404. They are still flagged
                    // as network errors.
                    return new ResultModel { IsError = true, massage = Result.RequestMessage.ToString(), Code = Result.StatusCode.ToString(), Model = null, IsNetworkErorr = true };
                }
            }
            catch (Exception)
            {
                // Any exception inside the try ends here, including a malformed response body. It
                // produces the same result as having no connection.
                if (ISDisplayAlertOn)
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.CheckInternetConnction, "noconnection.png"));
                }
                return new ResultModel { IsError = true, massage = AppResources.CheckInternetConnction, Code = "0", Model = null, IsNetworkErorr = true };
            }
        }
        /// <summary>
        /// Returns the raw map text, or an empty string in three cases: offline, a non-success
        /// status, or any exception. Callers cannot tell these cases apart.
        /// </summary>
        public async static Task<string> GetMap()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return "";
            }
            using var Http = new HttpClient(new HttpClientHandler());
            try
            {
                using HttpResponseMessage Result = await Http.GetAsync(MapUrl);
                if (Result.IsSuccessStatusCode)
                {
                    return await Result.Content.ReadAsStringAsync();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Calls ApiBase without popup or alerts, so the caller owns all feedback. Both a null
        /// result (a 401) and IsError return false. On success it stores the credentials that
        /// worked and copies the returned user fields into Settings, where later calls pick them up
        /// for Basic auth.
        /// </summary>
        public async static Task<bool> LogIn(string PhoneNumber, string Password)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = new MLoginInputModel { Password = Password, PhoneNumber = PhoneNumber } }, "Login", false, false);
            if (Result != null)
            {
                if (!Result.IsError)
                {
                    Settings.IsLogin = true;
                    Settings.PhoneNumber = PhoneNumber;
                    Settings.Password = Password;
                    var user = JsonConvert.DeserializeObject<UserModel>(Result.Model.ToString());
                    Settings.Email = user.Email;
                    Settings.FirstName = user.FirstName;
                    Settings.LastName = user.LastNmae;
                    Settings.BarthDay = user.BirthDay;
                    Settings.IsConfirm = user.PhoneNumberConfirmed;
                    Settings.UserID = user.Id;
                    Settings.Name = user.FirstName + " " + user.LastNmae;
                    // The push token is sent without awaiting, so LogIn returns before that call
                    // finishes.
                    SendNotiToken();
                }
                return !Result.IsError;
            }
            else { return false; }


        }
        /// <summary>
        /// Reads the current Firebase token and posts it as the payload. Settings.Token changes
        /// only when the server accepts the token. Callers invoke this after Settings holds the
        /// user's credentials, so the request authenticates as that user.
        /// </summary>
        public async static Task<bool> SendNotiToken()
        {
            var Token = await CrossFirebasePushNotification.Current.GetTokenAsync();
            ResultModel Result = await ApiBase(new MInputModel { Model = Token }, "SendNotiToken", false);
            if (!Result.IsError)
            {
                Settings.Token = Token;
            }
            return !Result.IsError;
        }
        /// <summary>
        /// Sends the new user with the phone number as UserName and the entered password in
        /// PasswordHash, with popup and alerts off. On success it fills Settings the same way LogIn
        /// does, except that IsConfirm stays false. On failure, Model names a server error code,
        /// and only two codes get a dialog.
        /// </summary>
        public async static Task<bool> Register(string PhoneNumber, string FirstName, string LastName, string Password, DateTime Date, bool Gender, string Address, string Email)
        {
            // Reset first so a new account counts as unconfirmed until ConfirmRegister succeeds.
            Settings.IsConfirm = false;
            ResultModel Result = await ApiBase(new MInputModel
            {
                Model = new UserModel
                {
                    UserName = PhoneNumber,
                    PasswordHash = Password,
                    FirstName = FirstName,
                    LastNmae = LastName,
                    BirthDay = Date,
                    Gender = Gender,
                    PhoneNumber = PhoneNumber,
                    Address = Address,
                    Email = Email,
                }
            }, "Register", false, false);
            if (!Result.IsError)
            {
                //auto login
                Settings.IsLogin = true;
                Settings.PhoneNumber = PhoneNumber;
                Settings.Password = Password;
                var user = JsonConvert.DeserializeObject<UserModel>(Result.Model.ToString());
                Settings.Email = user.Email;
                Settings.FirstName = user.FirstName;
                Settings.LastName = user.LastNmae;
                Settings.BarthDay = user.BirthDay;
                Settings.UserID = user.Id;
                Settings.Name = user.FirstName + " " + user.LastNmae;
                SendNotiToken();
                //End auto login
            }
            else
            {
                // A failed call with no Model is treated as a connection problem.
                if (Result.Model == null)
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.CheckInternetConnction, "noconnection.png"));
                    return !Result.IsError;
                }
                // Any error code not listed here returns false without a message.
                switch (Result.Model.ToString())
                {
                    // Each case closes the shared loading popup and then awaits the dialog.
                    // Register therefore returns only after the user dismisses it.
                    case "DuplicateUserName":
                        PopupsHelper.Loading.Dismiss(null);
                        await Application.Current.MainPage.DisplayAlert(AppResources.Sorry, AppResources.DuplicateUserName, AppResources.Okay);
                        break;
                    case "PasswordRequiresLower":
                        PopupsHelper.Loading.Dismiss(null);
                        await Application.Current.MainPage.DisplayAlert(AppResources.Sorry, AppResources.PasswordRequiresLower, AppResources.Okay);
                        break;
                }
            }
            return !Result.IsError;
        }
        /// <summary>
        /// Sends the verification code. IsConfirm becomes true only when the call succeeds and
        /// Model reads exactly "1". Any other value, such as "0", or an error leaves IsConfirm
        /// false and returns false.
        /// </summary>
        public async static Task<bool> ConfirmRegister(string code)
        {
            Settings.IsConfirm = false;
            ResultModel Result = await ApiBase(new MInputModel { Model = code }, "Confirm", false);
            if (!Result.IsError)
            {
                if (Result.Model.ToString() == "1")
                {
                    Settings.IsConfirm = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            Settings.IsConfirm = false;
            return false;
        }
        /// <summary>
        /// Uses the same GetHomePageData endpoint as GetHomePage but reads Model as a product list.
        /// On error it returns an empty list rather than null, so callers can iterate without a
        /// null check.
        /// </summary>
        public async static Task<List<GetProduct>> GetTopProd(bool ISWait = true)
        {
            ResultModel Result = await ApiBase(new MInputModel(), "GetHomePageData", ISWait);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<GetProduct>>(Result.Model.ToString());
            }
            else
            {
                return new List<GetProduct>();
            }
        }
        /// <summary>
        /// Returns null both on error and when the server sends no Model.
        /// </summary>
        public async static Task<HomePageModelAPI> GetHomePage(bool ISWait = true)
        {
            ResultModel Result = await ApiBase(new MInputModel(), "GetHomePageData", ISWait);
            if (!Result.IsError)
            {
                if (Result.Model == null)
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<HomePageModelAPI>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// On error this returns an AddToCartModel with Status Error and an empty DetailsID instead
        /// of null. Callers should check Status rather than test for null.
        /// </summary>
        public async static Task<AddToCartModel> AddToCart(AddProductModel Product)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = Product }, "AddToCart2", false);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<AddToCartModel>(Result.Model.ToString());
            }
            else
            {
                return new AddToCartModel { DetailsID = Guid.Empty, Status = AddToCartStatus.Error };
            }
        }
        /// <summary>
        /// The null Model test comes before IsError. Offline and failed calls, whose Model is null,
        /// therefore return null through this first branch.
        /// </summary>
        public async static Task<CartModel> GetCart(bool ISWait = true)
        {
            ResultModel Result = await ApiBase(new MInputModel { }, "GetCart", ISWait);
            if (Result.Model == null)
            {
                return null;
            }
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<CartModel>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Uses the default ISWait and ISDisplayAlertOn, so a popup appears and failures raise a
        /// message box.
        /// </summary>
        public async static Task<GetProduct> GetProduct(long ID)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "GetProduct");
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<GetProduct>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The payload is a JSON array of the cart line ID followed by the quantity, for example
        /// [id, 2.5]. The bool only reports whether the call succeeded.
        /// </summary>
        public async static Task<bool> UpdateQty(Guid ID, float QTY, bool ISWait = false)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = new object[] { ID, QTY } }, "UpdateQty", ISWait);
            return !Result.IsError;
        }
        public async static Task<bool> DeleteProduct(Guid ID, bool ISWait = false)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "DeleteProduct", ISWait);
            // Success needs both a non-error result and Model text of exactly "1". Any other text
            // returns false.
            if (!Result.IsError && Result.Model.ToString() == "1")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Search is one of the endpoints allowed with the shared api account, so it works before
        /// login. Unlike GetTopProd, it returns null on error rather than an empty list.
        /// </summary>
        public async static Task<List<GetProduct>> Search(SearchModel searchModel, bool ISWait = false)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = searchModel }, "Search", ISWait, false);
            if (Result == null)
            {
                return null;
            }
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<GetProduct>>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the address deserialized from the response rather than the one passed in, or
        /// null on error.
        /// </summary>
        public async static Task<UserAddress> AddAddress(UserAddress Address)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = Address }, "AddAddress");
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<UserAddress>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        public async static Task<Discount> CheckCode(string Code)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = Code }, "CheckCode");
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<Discount>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Packs the address, discount, time, type and note into an OrderModel. It returns null on
        /// error, after ApiBase has already shown its message box.
        /// </summary>
        public async static Task<OrderResultModel> PlaceOrder(Guid AddressID, Guid DiscountID, TimeSpan Time, string Type, string Note)
        {
            ResultModel Result = await ApiBase(new MInputModel
            {
                Model = new OrderModel
                {
                    AddressID = AddressID,
                    DiscountID = DiscountID,
                    Time = Time,
                    type = Type,
                    Note = Note
                }
            }, "PlaceOrder");
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<OrderResultModel>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Sends the product id and the favourite flag as a two-element JSON array, without a
        /// popup.
        /// </summary>
        public async static Task<bool> UpdateFav(long iD, bool e)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = new object[] { iD, e } }, "UpdateFav", false);
            return !Result.IsError;
        }
        /// <summary>
        /// A silent call with no popup and no alert; it returns null on error.
        /// </summary>
        public async static Task<List<Order>> GetOrders()
        {
            ResultModel Result = await ApiBase(new MInputModel { }, "GetOrders", false, false);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<Order>>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike most callers here, it also guards against a null result before reading IsError.
        /// </summary>
        public async static Task<MyOrderModel> GetOrder(Guid ID)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "GetOrder");
            if (Result != null && !Result.IsError)
            {
                return JsonConvert.DeserializeObject<MyOrderModel>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the server's Model text unchanged, or an empty string on error.
        /// </summary>
        public async static Task<string> CancelOrder(Guid ID)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "CancelOrder");
            if (!Result.IsError)
            {
                return Result.Model.ToString();
            }
            else
            {
                return "";
            }
        }
        public async static Task<List<Discount>> GetDiscounts()
        {
            ResultModel Result = await ApiBase(new MInputModel { }, "GetDiscounts", false, false);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<Discount>>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        public async static Task<bool> UpdateProfile(string firstName, string lastName, string mail, DateTime BirthDay)
        {

            // Sends first name, last name, mail and birthday as a four-element array in that
            // order. Settings and the combined Name change only after the server accepts, so a
            // failed call leaves local profile data as it was.
            ResultModel Result = await ApiBase(new MInputModel { Model = new object[] { firstName, lastName, mail, BirthDay } }, "UpdateProfile", false);
            if (!Result.IsError)
            {
                Settings.Email = mail;
                Settings.FirstName = firstName;
                Settings.LastName = lastName;
                Settings.BarthDay = BirthDay;
                Settings.Name = firstName + " " + lastName;
            }

            return !Result.IsError;
        }
        public async static Task<List<UserAddress>> GetAddresses()
        {
            ResultModel Result = await ApiBase(new MInputModel { }, "GetAddresses", false, false);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<UserAddress>>(Result.Model.ToString());
            }
            else
            {
                return null;
            }
        }
        public async static Task<bool> DeleteAddress(Guid ID)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "DeleteAddress");
            // As with DeleteProduct, success requires Model text of exactly "1".
            if (!Result.IsError && Result.Model.ToString() == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public async static Task<bool> SetAddressPrimary(Guid ID)
        {
            ResultModel Result = await ApiBase(new MInputModel { Model = ID }, "SetAddressPrimary");
            // The same "1" rule decides success when marking the primary address.
            if (!Result.IsError && Result.Model.ToString() == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public async static Task<bool> ReSendSMS()
        {
            // ApiBase shows the loading popup, and this method closes it once the call returns,
            // whether it succeeded or not.
            var result = await ApiBase(new MInputModel { }, "ReSendSMS");
            PopupsHelper.Loading.Dismiss(null);
            return !result.IsError;

        }
        public async static Task<bool> RateOrder(Guid ID, short Rate, string Text = "")
        {
            // Text defaults to empty, so a rating can be sent without a comment. The popup is
            // closed after the call regardless of outcome.
            var result = await ApiBase(new MInputModel { Model = new RateModel { OrderID = ID, Rate = Rate, Text = Text } }, "RateOrder");
            PopupsHelper.Loading.Dismiss(null);
            return !result.IsError;

        }
        public async static Task<List<GetProduct>> GetRandomProduct()
        {
            // A silent call on an endpoint that is open before login; it returns an empty list on
            // error.
            ResultModel Result = await ApiBase(new MInputModel(), "GetRandomProduct", false, false);
            if (!Result.IsError)
            {
                return JsonConvert.DeserializeObject<List<GetProduct>>(Result.Model.ToString());
            }
            else
            {
                return new List<GetProduct>();
            }
        }
        public async static Task<UpdateInfo> CheckUpdate()
        {
            // Allows one server check per day. If LastUpdateRequest holds a time less than a day
            // old, the method returns null without a request. For example, a stored 10:00 blocks
            // calls until 10:00 the next day.
            if (Settings.LastUpdateRequest != "")
            {
                if (DateTime.Parse(Settings.LastUpdateRequest).AddDays(1) > DateTime.Now)
                {
                    return null;
                }
            }
            ResultModel obj = await ApiBase(new MInputModel { }, "CheckUpdate", ISWait: false, ISDisplayAlertOn: false);
            if (!obj.IsError)
            {
                // The update details come from the envelope's UpdateInfo field, not from Model.
                var model = obj.UpdateInfo;
                if (model == null)
                {
                    // When no update is pending, the stored request time, the version and the
                    // Update flag are all cleared.
                    Settings.LastUpdateRequest = string.Empty;
                    Settings.LastUpdateRequestVersion = string.Empty;
                    Settings.Update = false;
                }
                else
                {
                    Settings.Update = true;
                    // For a version already seen, the update page is shown again only after the
                    // stored time is more than a day old. A new version, or no stored time, shows
                    // it at once.
                    if (Settings.LastUpdateRequest != "" && Settings.LastUpdateRequestVersion == model.NewVersion)
                    {
                        if (DateTime.Parse(Settings.LastUpdateRequest).AddDays(1) < DateTime.Now)
                        {
                            Settings.Update = true;
                            // The model is saved to Preferences under "UpdateInfo" before the main
                            // page is replaced by UpdatePage.
                            Preferences.Set("UpdateInfo", JsonConvert.SerializeObject(model));
                            Application.Current.MainPage = new UpdatePage(model);
                        }

                    }
                    else
                    {
                        Settings.Update = true;
                        Preferences.Set("UpdateInfo", JsonConvert.SerializeObject(model));
                        Application.Current.MainPage = new UpdatePage(model);
                    }
                }
                return model;
            }
            return null;
        }
        public async static void ErorrReport(Exception ex)
        {
            // Sends the exception object itself as the payload, serialized by Json.NET. If the
            // server returns a Model, its text is shown as the report number.
            var result = await ApiBase(new MInputModel { Model = ex }, "ErorrReport", false);
            if (result.Model != null)
            {
                Application.Current.MainPage.DisplayAlert(result.Model.ToString(), "Erorr Report Number " + result.Model.ToString(), "OK");
            }
        }
        public async static Task<bool> RequestResetPass(string PhoneNumber)
        {
            // Only ResetPassStatus.OK returns true. UsernotFound shows a message, and any other
            // state returns false without feedback.
            ResultModel obj = await ApiBase(new MInputModel { Model = PhoneNumber }, "RequestResetPass", false);
            if (obj.IsError)
            {
                return false;
            }
            else
            {
                var model = JsonConvert.DeserializeObject<ResultResetPassModel>(obj.Model.ToString());
                if (model.State == ResetPassStatus.OK)
                {
                    return true;
                }
                else if (model.State == ResetPassStatus.UsernotFound)
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.PhoneNumberNotFound, "error.png"));
                    return false;
                }
            }
            return false;
        }
        public async static Task<ResultResetPassModel> ChackCodeResetPass(string PhoneNumber, string Code)
        {
            // Returns the parsed reset state for the caller to inspect, or null on error.
            ResultModel obj = await ApiBase(new MInputModel { Model = new RequestResetPassModel { PhoneNumber = PhoneNumber, Code = Code } }, "ChackCodeResetPass", false);
            if (obj.IsError)
            {
                return null;
            }
            else
            {
                return JsonConvert.DeserializeObject<ResultResetPassModel>(obj.Model.ToString());
            }
        }
        public async static Task<bool> ResetPass(string PhoneNumber, string Code, string Pass, string Token)
        {
            // An OK state also logs the user in. The new password and the returned User fill
            // Settings just as LogIn does, and the push token is sent. A Failed state whose Erorr
            // is PasswordRequiresLower shows a message, and every other outcome returns false.
            ResultModel obj = await ApiBase(new MInputModel { Model = new ResetPasswordModel { PhoneNumber = PhoneNumber, Pass = Pass, Token = Token, Code = Code } }, "ResetPass", false);
            if (obj.IsError)
            {
                return false;
            }
            else
            {
                var model = JsonConvert.DeserializeObject<ResultResetPassModel>(obj.Model.ToString());
                if (model.State == ResetPassStatus.OK)
                {
                    Settings.IsLogin = true;
                    Settings.PhoneNumber = PhoneNumber;
                    Settings.Password = Pass;
                    var user = model.User;
                    Settings.Email = user.Email;
                    Settings.FirstName = user.FirstName;
                    Settings.LastName = user.LastNmae;
                    Settings.BarthDay = user.BirthDay;
                    Settings.IsConfirm = user.PhoneNumberConfirmed;
                    Settings.UserID = user.Id;
                    Settings.Name = user.FirstName + " " + user.LastNmae;
                    SendNotiToken();
                    return true;

                }
                else if (model.State == ResetPassStatus.Failed && model.Erorr == "PasswordRequiresLower")
                {
                    Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.PasswordRequiresLower, "error.png"));

                }
            }
            return false;
        }

    }
}
