/*
 * Sets up the home tab: loads the XAML, assigns the category item template, and takes the main
 * view model from the tabbed page's binding context. Page load then clears that view model's busy
 * flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamanimation;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using WelnoLin.CustomControl;
using WelnoLin.Renderers;
using WelnoLin.ViewModels;
using WelnoLin.ViewModels.TabbedPages;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;

namespace WelnoLin.Views.TabbedPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomePage : BasePage
{
    #region Fields

    private readonly MainHomeViewModel _viewModel;

    #endregion

    #region Constructors

    public HomePage()
    {
        InitializeComponent();

        CategoriesDataTemplate = CreateCategoryItemTemplate();

        // The view model is set only when the binding context is a TabbedPageViewModel, and
        // OnPageLoad relies on it being set.
        if (BindingContext is TabbedPageViewModel vm)
            _viewModel = vm.Main;
    }

    #endregion

    protected override void OnPageLoad()
    {
        _viewModel.IsBusy = false;
    }
}
