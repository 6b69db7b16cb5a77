/*
 * Holds the state of a product detail page and keeps it consistent as the user picks options. A
 * GetProduct, passed in or fetched by Load, supplies a base attribute whose details each point to
 * a product ID, plus per-product units and attributes. CurrentID tracks which of those the page
 * shows. Setting BaseAttrDetails selects a detail, which sets CurrentID and refilters Units into
 * ProductUnit; that in turn selects a unit and resets the quantity, and Atrrs and OneValueAtrr are
 * then rebuilt for that ID. AddToBasket sends the resulting selection, while GetProductLike and
 * SaveLocal fill the similar-products and recently-viewed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Target.ViewModels;
using Target.ViewModels.GetProduct;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelnoLin.ViewModel
{
    internal class ProductDetailViewModel : BaseVm
    {
        #region Properies

        /// <summary>
        /// Busy flag raised only around GetProductLike, separate from IsBusy.
        /// </summary>
        private bool _IsBusy2;
        public bool IsBusy2
        {
            get => _IsBusy2;
            set
            {
                _IsBusy2 = value;
                OnPropertyChanged("IsBusy2");
            }
        }
        /// <summary>
        /// Products from the same category found by GetProductLike, with the current product
        /// removed.
        /// </summary>
        private List<GetProduct> _BestSellProducts;
        public List<GetProduct> BestSellProducts
        {
            get => _BestSellProducts;
            set
            {
                _BestSellProducts = value;
                OnPropertyChanged("BestSellProducts");
            }
        }
        public Command QtyPlusCommand { get; set; }
        public Command QtySubtractCommand { get; set; }
        public Command AddToBasketCommand { get; set; }
        /// <summary>
        /// True when the selected unit allows fractional amounts; then FloatQty is the quantity
        /// sent to the cart, otherwise Qty.
        /// </summary>
        private bool _ISFloatQty;
        /// <summary>
        /// Has no setter of its own, so the ISFloatQty setter announces it too.
        /// </summary>
        public bool ISQty { get => !ISFloatQty; }
        public bool ISFloatQty
        {
            get => _ISFloatQty;
            set
            {
                _ISFloatQty = value;
                OnPropertyChanged("ISFloatQty");
                OnPropertyChanged("ISQty");
            }
        }
        /// <summary>
        /// Fractional quantity, kept between 0.1 and the unit's Max. The setter reads
        /// SelectedProductUnit, so a unit must be selected before assigning.
        /// </summary>
        private float _FloatQty;
        public float FloatQty
        {
            get => _FloatQty;
            set
            {
                // Values at or above Max are clamped without rounding; others are rounded to one
                // decimal, which also absorbs float drift from repeated 0.1 steps. Example: 2.46
                // becomes 2.5, or 2 when Max is 2.
                if (value >= SelectedProductUnit.Max)
                {
                    _FloatQty = SelectedProductUnit.Max;
                }
                else
                    _FloatQty = (float)Math.Round(value, 1);
                // Rounding can give zero, e.g. 0.04 becomes 0, so the floor is one 0.1 step.
                if (_FloatQty == 0)
                {
                    _FloatQty = 0.1f;
                }
                OnPropertyChanged("FloatQty");
                // Price is announced again even though it reads only the unit price, not the
                // quantity.
                OnPropertyChanged("Price");
            }
        }

        private string _SelectedImage;
        public string SelectedImage
        {
            get => _SelectedImage;
            set
            {
                _SelectedImage = value;
                OnPropertyChanged("SelectedImage");
            }
        }
        /// <summary>
        /// Whole-number quantity used when ISFloatQty is false; QtyPlus and QtySubtract stop it at
        /// 1 and at the unit's Max.
        /// </summary>
        private short _Qty;
        public short Qty
        {
            get => _Qty; set
            {
                _Qty = value;
                OnPropertyChanged("Qty");
            }

        }

        private GetProduct _Product;
        public GetProduct Product
        {
            get => _Product; set
            {
                _Product = value;
                OnPropertyChanged("Product");
            }
        }
        /// <summary>
        /// Gallery images: one per base-attribute detail, with the product's own image appended
        /// when the base attribute ID is empty.
        /// </summary>
        private List<string> _ProductList;
        public List<string> ProductList
        {
            get => _ProductList;
            set
            {
                _ProductList = value;
                OnPropertyChanged("ProductList");
            }
        }
        private string _Name;
        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _Cat;
        public string Cat
        {
            get => _Cat;
            set
            {
                _Cat = value;
                OnPropertyChanged("Cat");
            }
        }
        private string _Price;
        public string Price
        {
            // Unit price formatted with group separators and no decimals, then the localized
            // currency text; 12500 shows as "12,500" under an English culture. Throws
            // NullReferenceException if no unit is selected.
            get
            {
                return $"{ SelectedProductUnit.Price:n0}" + " " + AppResources.SP;
            }
        }
        private List<Units> _ProductUnit;
        public List<Units> ProductUnit
        {
            get => _ProductUnit;
            set
            {
                _ProductUnit = value;
                OnPropertyChanged("ProductUnit");
                OnPropertyChanged("ProductUnitIsVisible");
                // Both branches read ProductUnit[0], so the list must not be empty. With a single
                // unit the choice is fixed and GetOneValue lists it as a plain value; with several
                // the first is preselected and the picker is shown.
                if (ProductUnit.Count == 1)
                {
                    SelectedProductUnit = ProductUnit[0];
                    GetOneValue();
                }
                else
                {
                    SelectedProductUnit = ProductUnit[0];
                    CurrentID = SelectedProductUnit.prodID;

                    OnPropertyChanged("Price");
                    OnPropertyChanged("SelectedProductUnit");
                }
            }
        }
        private int _SelectedImg;
        public int SelectedImg
        {
            get => _SelectedImg;
            set
            {
                _SelectedImg = value;

                OnPropertyChanged("SelectedImg");
            }
        }
        /// <summary>
        /// Product ID whose units and attributes are shown. Every filter here and the cart request
        /// use it, and the base-detail and unit setters rewrite it, so the last selection wins.
        /// </summary>
        public long CurrentID { get; set; }
        private List<BaseAttrDetail> _BaseAttrDetails;
        public List<BaseAttrDetail> BaseAttrDetails
        {
            get => _BaseAttrDetails;
            set
            {
                // Sorted by ProductID, so the detail preselected below has the lowest ProductID,
                // not necessarily the first one received. A null list throws here.
                _BaseAttrDetails = value.OrderBy(item => item.ProductID).ToList();
                {

                    OnPropertyChanged("BaseAttrDetails");
                    OnPropertyChanged("BaseAttrDetailsIsVisible");
                    // A single detail leaves no choice, so it is also listed by GetOneValue;
                    // otherwise the first is preselected and the picker shown.
                    if (BaseAttrDetails.Count == 1)
                    {
                        SelectedBaseAttrDetail = BaseAttrDetails[0];
                        GetOneValue();
                    }
                    else
                    {
                        SelectedBaseAttrDetail = BaseAttrDetails[0];

                        OnPropertyChanged("SelectedBaseAttrDetail");

                        OnPropertyChanged("Price");
                    }

                }
            }
        }
        private string _BaseAttrTitle;
        public string BaseAttrTitle
        {
            get => _BaseAttrTitle;
            set
            {
                _BaseAttrTitle = value;
                OnPropertyChanged("BaseAttrTitle");
            }
        }
        /// <summary>
        /// Hidden only when there is exactly one unit, because that unit then appears in
        /// OneValueAtrr; an empty list still counts as visible.
        /// </summary>
        public bool ProductUnitIsVisible
        {
            get => ProductUnit != null && ProductUnit.Count != 1;
        }
        /// <summary>
        /// Same rule as ProductUnitIsVisible, applied to base-attribute details.
        /// </summary>
        public bool BaseAttrDetailsIsVisible
        {
            get => BaseAttrDetails != null && BaseAttrDetails.Count != 1;
        }

        /// <summary>
        /// Title/value pairs for options that have only one possible value, built by GetOneValue.
        /// </summary>
        private List<OneValueAtrrs> _OneValueAtrr;
        public List<OneValueAtrrs> OneValueAtrr
        {
            get => _OneValueAtrr;
            set
            {
                _OneValueAtrr = value;
                OnPropertyChanged("OneValueAtrr");
            }
        }
        /// <summary>
        /// Attributes of CurrentID with more than one detail, i.e. those the user must choose
        /// among.
        /// </summary>
        private List<Attr> _Atrrs;
        public List<Attr> Atrrs
        {
            get => _Atrrs;
            set
            {
                _Atrrs = value;
                OnPropertyChanged("Atrrs");
            }
        }
        private BaseAttrDetail _SelectedBaseAttrDetail;
        public BaseAttrDetail SelectedBaseAttrDetail
        {
            get => _SelectedBaseAttrDetail;
            set
            {
                // Reassigning the same detail does nothing; null is not guarded and throws at the
                // ProductID read.
                if (_SelectedBaseAttrDetail != value)
                {
                    _SelectedBaseAttrDetail = value;

                    OnPropertyChanged("SelectedBaseAttrDetail");
                    // CurrentID must change before SetProductUnit filters units by it. The unit
                    // setter it triggers then sets CurrentID to the first unit's prodID, which is
                    // the same value because the list was filtered on it.
                    CurrentID = _SelectedBaseAttrDetail.ProductID;
                    SetProductUnit();

                    // Attributes and single-value pairs are rebuilt after the units, so they use
                    // the final CurrentID.
                    Atrrs = Product.Attrs.Where(item => item.ProdID == CurrentID && item.Details.Count > 1)
                              .ToList();
                    GetOneValue();

                    OnPropertyChanged("OneValueAtrr");

                    OnPropertyChanged("Atrrs");
                    OnPropertyChanged("SelectedImg");
                    OnPropertyChanged("Price");
                    if (ProductList != null && ProductList.Count > 0)
                    {
                        SelectedImage = SelectedBaseAttrDetail.Img;

                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds OneValueAtrr for CurrentID from three sources: attributes with exactly one
        /// detail, the base attribute when it has one detail, and the unit when only one exists.
        /// Example: one single-detail attribute plus a single unit yields two pairs. Returns with
        /// nothing changed when Product is null.
        /// </summary>
        private void GetOneValue()
        {

            List<OneValueAtrrs> _OneValueAtrr = new List<OneValueAtrrs>();
            if (Product == null)
                return;

            if (Product.Attrs != null)
            {
                foreach (var item in Product.Attrs.Where(item => item.ProdID == CurrentID && item.Details.Count == 1))
                {
                    if (item.Details.Count == 1)
                    {
                        _OneValueAtrr.Add(new OneValueAtrrs() { Title = item.DisplayName, Value = item.Details[0].DisplayName });
                    }
                    else
                    {
                        item.SelectedDetails = item.Details[0];
                    }
                }
            }

            if (BaseAttrDetails != null && BaseAttrDetails.Count == 1)
            {
                _OneValueAtrr.Add(new OneValueAtrrs() { Value = BaseAttrDetails[0].DisplayName, Title = Product.Prod.BaseAttr.DisplayName });
            }
            if (ProductUnit != null && ProductUnit.Count == 1)
            {
                _OneValueAtrr.Add(new OneValueAtrrs() { Value = ProductUnit[0].DisplayName, Title = AppResources.Unit });
            }
            OneValueAtrr = _OneValueAtrr;
            OnPropertyChanged("SelectedBaseAttrDetail");
            OnPropertyChanged("SelectedProductUnit");
        }
        private Units _SelectedProductUnit;
        public Units SelectedProductUnit
        {
            get => _SelectedProductUnit;
            set
            {
                // Ignores null and unchanged values. A new unit sets CurrentID, picks whole or
                // fractional mode and resets Qty to 1. FloatQty is assigned only after
                // _SelectedProductUnit because its setter reads Max.
                if (_SelectedProductUnit != value && value != null)
                {
                    _SelectedProductUnit = value;
                    OnPropertyChanged("SelectedProductUnit");
                    CurrentID = SelectedProductUnit.prodID;
                    if (SelectedProductUnit.IsFloat)
                    {
                        FloatQty = 1;
                        ISFloatQty = true;
                    }
                    else
                        ISFloatQty = false;
                    Qty = 1;
                    OnPropertyChanged("Qty");

                    OnPropertyChanged("Price");
                }
            }
        }

        #endregion Properies
        #region Some Methods

        /// <summary>
        /// Unit price without quantity; throws NullReferenceException when no unit is selected.
        /// </summary>
        private double GetPrice()
        {
            return SelectedProductUnit.Price;

        }
        /// <summary>
        /// Assigning ProductUnit runs its setter, which selects the first matching unit.
        /// </summary>
        private void SetProductUnit()
        {
            ProductUnit = Product.Units.Where(item => item.prodID == CurrentID).ToList();
        }

        #endregion End

        /// <summary>
        /// Builds the cart request from one SelectedDetails ID per attribute of CurrentID, the unit
        /// ID, and FloatQty or Qty (widened to float), then returns the service response. Every
        /// such attribute must have SelectedDetails set, or reading ID throws.
        /// </summary>
        public async Task<AddToCartModel> AddToBasket()
        {
            IsBusy = true;

            List<Guid> Ids = new List<Guid>();
            foreach (var item in Product.Attrs.Where(item => item.ProdID == CurrentID))
            {
                Ids.Add(item.SelectedDetails.ID);
            }
            var addproduct = new AddProductModel() { ID = CurrentID, QTY = ISFloatQty ? FloatQty : Qty, Unit = SelectedProductUnit.ID, Attrs = Ids };
            return await APIServices.AddToCart(addproduct);
        }

        /// <summary>
        /// Steps by 0.1 or 1 and stops at the unit's Max. Example: with Max 3 and FloatQty 2.9, one
        /// press gives 3.0 and the next press is ignored.
        /// </summary>
        private void QtyPlus()
        {
            if (ISFloatQty)
            {
                if (FloatQty >= SelectedProductUnit.Max)
                    return;
                FloatQty += .1f;
            }
            else
            {
                if (SelectedProductUnit != null && Qty >= SelectedProductUnit.Max)
                    return;
                Qty++;
            }
        }
        private void QtySubtract()
        {
            if (ISFloatQty)

            {
                // The 0.001 tolerance covers float imprecision, so nothing happens once the value
                // is at 0.1.
                if (FloatQty <= .1f + .001f)
                    return;
                FloatQty -= .1f;
            }
            else
            {
                // A whole quantity never goes below 1.
                if (Qty == 1)
                    return;

                Qty--;
            }
        }
        private async void Add()
        {
        }
        /// <summary>
        /// Wires the commands, then derives the first selection from the product. Any exception
        /// during setup, such as an empty unit list, is swallowed and leaves the page partly
        /// filled. GetProductLike is not awaited, so similar products arrive after construction.
        /// </summary>
        public ProductDetailViewModel(GetProduct Product)
        {
            QtyPlusCommand = new Command(QtyPlus);
            QtySubtractCommand = new Command(QtySubtract);
            AddToBasketCommand = new Command(Add);
            try
            {
                Qty++;

                OneValueAtrr = new List<OneValueAtrrs>();
                this.Product = Product;
                List<string> _ProductList = new List<string>();
                _ProductList.AddRange(Product.Prod.BaseAttr.Details.Select(a1 => a1.Img));
                ProductList = _ProductList;
                if (Product.Prod.BaseAttr.ID != Guid.Empty)
                {
                    // The BaseAttrDetails setter then overwrites this with the ProductID of the
                    // detail that sorts first.
                    CurrentID = Product.Prod.BaseAttr.Details[0].ProductID;
                    BaseAttrDetails = Product.Prod.BaseAttr.Details;
                    // When the language setting is "ar" the Name fields are used, otherwise the
                    // NameEn fields; Name and Cat below follow the same rule.
                    BaseAttrTitle = Settings.SelectLanguage == "ar" ? Product.Prod.BaseAttr.Name : Product.Prod.BaseAttr.NameEn;


                }
                else

                {
                    _ProductList.Add(Product.Prod.img);
                    CurrentID = Product.Prod.ID;
                    ProductList = _ProductList;

                }
                Name = Settings.SelectLanguage == "ar" ? Product.Prod.Name : Product.Prod.NameEn;
                Cat = Settings.SelectLanguage == "ar" ? Product.Prod.CategoryName : Product.Prod.CategoryNameEn;
                // For products without a base attribute, these lines are the only place where
                // Atrrs and ProductUnit are filled.
                Atrrs = Product.Attrs.Where(item => item.ProdID == CurrentID && item.Details.Count > 1)
                            .ToList();

                ProductUnit = Product.Units.Where(item => item.prodID == CurrentID).ToList();

                GetOneValue();

            }
            catch (Exception ex)
            {

            }
            GetProductLike();
        }
        public event EventHandler ContentChanged;
        /// <summary>
        /// Searches the product's category for up to nine items, using each space-separated word of
        /// the name as a keyword, then drops the product itself. A null result keeps the previous
        /// list. ContentChanged is raised with null args after loading ends.
        /// </summary>
        public async Task GetProductLike()
        {
            MainState = LayoutState.Loading;
            IsBusy2 = true;
            List<GetProduct> products;
            var searchModel = new SearchModel
            {
                CategoryID = Product.Prod.CategoryID,
                ProductCount = 9,
                ProductPage = 0,
                KeyWords = Product.Prod.Name.Split(' ').ToList()
            };

            products = await APIServices.Search(searchModel, false);

            if (products != null)
            {
                BestSellProducts = products.Where(item => item.Prod.ID != Product.Prod.ID).ToList();
            }
            MainState = LayoutState.None;

            IsBusy2 = false;

            ContentChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Fetches the product by ID and repeats the constructor's setup on it. If nothing is
        /// found, it dismisses the loading popup and closes the page. Being async void, it cannot
        /// be awaited, so callers see its results only through property-change notifications.
        /// </summary>
        public async void Load(long ID)
        {


            Product = await APIServices.GetProduct(ID);
            PopupsHelper.Loading.Dismiss(null);

            if (Product == null)
            {
                Application.Current.MainPage.Navigation.PopAsync();

                return;
            }

            try
            {
                Qty++;

                OneValueAtrr = new List<OneValueAtrrs>();

                List<string> _ProductList = new List<string>();
                for (int i = 0; i < Product.Prod.BaseAttr.Details.Count; i++)
                {
                    _ProductList.Add(Product.Prod.BaseAttr.Details[i].Img);
                }
                if (Product.Prod.BaseAttr.ID != Guid.Empty)
                {
                    CurrentID = Product.Prod.BaseAttr.Details[0].ProductID;
                    BaseAttrDetails = Product.Prod.BaseAttr.Details;
                    BaseAttrTitle = Settings.SelectLanguage == "ar" ? Product.Prod.BaseAttr.Name : Product.Prod.BaseAttr.NameEn;


                }
                else

                {
                    _ProductList.Add(Product.Prod.img);
                    CurrentID = Product.Prod.ID;

                }
                ProductList = _ProductList;
                Name = Settings.SelectLanguage == "ar" ? Product.Prod.Name : Product.Prod.NameEn;
                Cat = Settings.SelectLanguage == "ar" ? Product.Prod.CategoryName : Product.Prod.CategoryNameEn;
                Atrrs = Product.Attrs.Where(item => item.ProdID == CurrentID && item.Details.Count > 1)
                            .ToList();

                ProductUnit = Product.Units.Where(item => item.prodID == CurrentID).ToList();

                GetOneValue();

            }
            catch (Exception ex)
            {

            }

            GetProductLike();
        }

        /// <summary>
        /// Adds the product to the front of the shared recently-viewed list, trims the list to ten
        /// by dropping the last entry, and stores the whole HomePageViewModel as JSON in
        /// Preferences. A product already in the list stays where it is and nothing is saved.
        /// </summary>
        public async Task SaveLocal()
        {
            if (Product == null)
                return;
            if (HomePageViewModel.Instance.LastViews == null)
                HomePageViewModel.Instance.LastViews = new System.Collections.ObjectModel.ObservableCollection<GetProduct>();
            // SingleOrDefault throws if two entries share an ID; inserting only absent products
            // keeps the IDs unique.
            if (HomePageViewModel.Instance.LastViews.SingleOrDefault(item => item.Prod.ID == Product.Prod.ID) == null)
            {
                HomePageViewModel.Instance.LastViews.Insert(0, Product);
                if (HomePageViewModel.Instance.LastViews.Count > 10)
                {
                    HomePageViewModel.Instance.LastViews.Remove(HomePageViewModel.Instance.LastViews.Last());
                }
                Preferences.Set("HomePageViewModel", Newtonsoft.Json.JsonConvert.SerializeObject(HomePageViewModel.Instance));
            }


        }

        public ProductDetailViewModel(long ID)
        {
        }


    }
    /// <summary>
    /// Display pair holding an option's title and its only value.
    /// </summary>
    class OneValueAtrrs : BaseVm
    {
        public string Title { get; set; }
        public string Value { get; set; }
    }
    class Atrrs : BaseVm
    {
        public string Title { get; set; }
        public AttrDetail AtrrsDetails { get; set; }
    }
}
