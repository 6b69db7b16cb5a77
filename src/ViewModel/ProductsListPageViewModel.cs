/*
 * Backs a page that lists a given set of products under a title, and reads the login flag from
 * Settings when built.
 */
using System.Collections.ObjectModel;
using Target.ViewModels.GetProduct;
using WelnoLin.Helpers;
using Xamarin.CommunityToolkit.UI.Views;

namespace WelnoLin.ViewModel
{
    public class ProductsListPageViewModel : BaseVm
    {
        private bool _Islogin;
        public bool Islogin
        {
            get => _Islogin; set
            {
                _Islogin = value;
                OnPropertyChanged("Islogin");
            }

        }

        public ProductsListPageViewModel()
        {
            Islogin = Settings.IsLogin;
        }

        /// <summary>
        /// Plain property, so changes made after construction raise no notification.
        /// </summary>
        public string Title { get; set; }
        private ObservableCollection<GetProduct> _Products;
        public ObservableCollection<GetProduct> Products
        {
            get => _Products;
            set
            {
                _Products = value;
                OnPropertyChanged("Products");
            }
        }
        /// <summary>
        /// Runs the parameterless constructor first, so Islogin is set before the products. An
        /// empty collection switches MainState to the empty layout, and a null one throws when
        /// Count is read.
        /// </summary>
        public ProductsListPageViewModel(ObservableCollection<GetProduct> Products, string Title) : this()
        {
            this.Products = Products;
            if (Products.Count == 0)
                MainState = LayoutState.Empty;
            this.Title = Title;
        }


    }
}
