/*
 * Code-behind for the home tab. It creates a MainPageViewModel and reacts to four message-bus
 * events, each of which changes a flag on one product inside one of twelve lists chosen by a
 * string category id. Id "9" targets the view model's NewsList, and ids "10" to "20" map in order
 * to HomePageItemSourceOne through HomePageItemSourceEleventh and the CollectionView of the same
 * suffix. Every handler first checks that the home tab is the tabbed parent's current page.
 * Outside the "9" branch, each handler then detaches and reattaches the collection so the view
 * redraws. A product card template is built in code, and a pull-to-refresh handler passes its work
 * to the view model.
 */
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using FFImageLoading.Forms;
using WelnoLin.Models.LocalModels;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using WelnoLin.Views.Pages.Base;
using System;
using WelnoLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamanimation;
using WelnoLin.Views.CustomView;
using System.Linq;
using WelnoLin.Models.Api;
using WelnoLin.ViewModels.PopUps;
using WelnoLin.Models.BindableModels;
using WelnoLin.Models.PopupModels;
using WelnoLin.Views.PopUps;
using WelnoLin.Models;
using Xamarin.Essentials;
using WelnoLin.Models.StaticModels;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {

        #region fields
        /// <summary>
        /// Paging counters, one for the news list and one for each of the eleven category lists,
        /// all starting at 1 for every new HomePage instance.
        /// </summary>
        private int _newsPage = 1, _pageCategoryOne = 1, _pageCategoryTwo = 1, _pageCategoryThree = 1, _pageCategoryFour = 1, _pageCategoryFive = 1, _pageCategorySix = 1, _pageCategorySeven = 1, _pageCategoryEighth = 1, _pageCategoryNinth = 1, _pageCategoryTenth = 1, _pageCategoryEleventh = 1;
        /// <summary>
        /// String markers that pair with the counters above, one per list, each initialised to "-1"
        /// when the page is constructed.
        /// </summary>
        private string _news = "-1", _one = "-1", _two = "-1", _three = "-1", _four = "-1",
            _five = "-1", _six = "-1", _seven = "-1", _eighth = "-1", _ninth = "-1", _tenth = "-1", _eleventh = "-1";
        /// <summary>
        /// The one view model instance for this page; the constructor, every message handler and
        /// the refresh handler read and change the collections it exposes.
        /// </summary>
        private MainPageViewModel _viewModel;

        #endregion



        /// <summary>
        /// Builds the view model and the XAML tree; no data is loaded here, so the lists start as
        /// the view model leaves them after construction.
        /// </summary>
        public HomePage()
        {
            // The context is assigned before InitializeComponent, so bindings created while the
            // XAML loads resolve against this view model immediately and do not resolve twice. The
            // view model receives this page's Navigation and a back-reference to the page.
            BindingContext = _viewModel = new MainPageViewModel(Navigation) { HomePage = this };
            // Creates the named XAML elements, such as CollectionViewOne to CollectionViewEleventh
            // and rf, that the handlers below use directly.
            InitializeComponent();
        }




        #region visibility products
        /// <summary>
        /// Applies a visibility change from the message bus to one product. The category id picks
        /// the list and the ProductId picks the item. The item's IsVisible takes e.Visible, and for
        /// ids "10" to "20" the matching CollectionView is then rebound. Being async void, the
        /// caller does not wait for it, and only ObjectDisposedException is caught inside.
        /// </summary>
        public async void Bus_OnIsProductVisibleWhereCategoryIdAsync(object sender,
            MessagingModels.IsProductVisibleWhereCategoryIdModel e)
        {
            // The page sits two levels under the tabbed container. The as-cast gives null when
            // that ancestor is not a TabbedMainPage.
            var parentRef = Parent.Parent as TabbedMainPage;
            // Runs the update only while the home tab is selected. When parentRef is null, both
            // sides of the comparison are null and compare equal, so the switch still runs.
            if (parentRef?.CurrentPage == parentRef?.GetPageByIndex(0))
            {
                // The ids are compared as strings. Any id outside "9" to "20" matches no case and
                // the event is ignored.
                switch (e.Id)
                {
                    // Id "9" is the news list. Unlike the category branches, it has no try/catch
                    // and does not rebind any view.
                    case "9":
                        // Only the first item whose ProductId matches is changed. If two items
                        // share an id, the later ones keep their old state.
                        _viewModel.NewsList.FirstOrDefault(z => z.ProductId == e.ProductId).IsVisible = e.Visible;
                        break;
                    // Id "10" maps to the first category list and CollectionViewOne. The mapping
                    // continues one by one up to id "20" and the eleventh list.
                    case "10":
                        try
                        {
                            // The flag is written on the item object inside the view model's
                            // collection, so the same object is what the view shows after the
                            // rebind below.
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            // Assigning null first makes the next assignment a real change.
                            // Setting a bindable property to the value it already holds does not
                            // propagate, so reassigning the same collection alone would not redraw
                            // the items.
                            CollectionViewOne.ItemsSource = null;
                            // The same collection instance is reattached, so the view rebuilds its
                            // cells from items that already carry the new flag.
                            CollectionViewOne.ItemsSource = _viewModel.HomePageItemSourceOne;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            // A disposed view or collection is reported to the crash log. The
                            // handler then leaves this case, so the flag may already be set while
                            // the view was not redrawn.
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "11" is the second category list with CollectionViewTwo. The steps match
                    // the "10" branch: set the flag on the first match, detach, reattach.
                    case "11":
                        try
                        {
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            // Same null-then-reassign sequence as above, here forcing
                            // CollectionViewTwo to redraw.
                            CollectionViewTwo.ItemsSource = null;
                            CollectionViewTwo.ItemsSource = _viewModel.HomePageItemSourceTwo;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "12" is the third category list with CollectionViewThree.
                    case "12":
                        try
                        {
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewThree.ItemsSource = null;
                            CollectionViewThree.ItemsSource = _viewModel.HomePageItemSourceThree;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "13" is the fourth category list with CollectionViewFour.
                    case "13":
                        try
                        {
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewFour.ItemsSource = null;
                            CollectionViewFour.ItemsSource = _viewModel.HomePageItemSourceFour;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "14" is the fifth category list with CollectionViewFive.
                    case "14":
                        try
                        {
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewFive.ItemsSource = null;
                            CollectionViewFive.ItemsSource = _viewModel.HomePageItemSourceFive;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "15" is the sixth category list with CollectionViewSix.
                    case "15":
                        try
                        {
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewSix.ItemsSource = null;
                            CollectionViewSix.ItemsSource = _viewModel.HomePageItemSourceSix;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "16" is the seventh category list with CollectionViewSeven.
                    case "16":
                        try
                        {
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewSeven.ItemsSource = null;
                            CollectionViewSeven.ItemsSource = _viewModel.HomePageItemSourceSeven;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "17" maps to the collection and view named Eight. Later suffixes switch
                    // to Ninth, Tenth and Eleventh, so the list suffix counts categories, not ids.
                    case "17":
                        try
                        {
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewEight.ItemsSource = null;
                            CollectionViewEight.ItemsSource = _viewModel.HomePageItemSourceEight;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "18" is the ninth category list with CollectionViewNinth.
                    case "18":
                        try
                        {
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewNinth.ItemsSource = null;
                            CollectionViewNinth.ItemsSource = _viewModel.HomePageItemSourceNinth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "19" is the tenth category list with CollectionViewTenth.
                    case "19":
                        try
                        {
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewTenth.ItemsSource = null;
                            CollectionViewTenth.ItemsSource = _viewModel.HomePageItemSourceTenth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Id "20" is the last mapped id, for the eleventh category list and
                    // CollectionViewEleventh. Ids above it fall through the switch.
                    case "20":
                        try
                        {
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewEleventh.ItemsSource = null;
                            CollectionViewEleventh.ItemsSource = _viewModel.HomePageItemSourceEleventh;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Handles the not-visible event with the same routing as the visible handler: the same tab
        /// check, the same id-to-list mapping, and the same rebind. It also copies e.Visible into
        /// IsVisible instead of forcing false, so the result depends on what the sender puts in
        /// Visible. For example, Visible = false hides the item.
        /// </summary>
        public async void Bus_OnIsProductNotVisibleWhereCategoryId(object sender,
            MessagingModels.IsProductNotVisibleWhereCategoryIdModel e)
        {
            // Same ancestor lookup as in the visible handler; a missing or different ancestor
            // gives null.
            var parentRef = Parent.Parent as TabbedMainPage;
            // As above, a null parentRef compares equal on both sides, so only a TabbedMainPage
            // showing another tab stops the update.
            if (parentRef?.CurrentPage == parentRef?.GetPageByIndex(0))
            {
                switch (e.Id)
                {
                    // News list branch: the flag is updated in place with no rebind and no
                    // exception handling.
                    case "9":
                        _viewModel.NewsList.FirstOrDefault(z => z.ProductId == e.ProductId).IsVisible = e.Visible;
                        break;
                    // First category list. The order inside the try matters: the flag is set
                    // before the detach so the reattached view reads the new value.
                    case "10":
                        try
                        {
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            // Detaching first is what makes the reassignment below count as a
                            // change.
                            CollectionViewOne.ItemsSource = null;
                            CollectionViewOne.ItemsSource = _viewModel.HomePageItemSourceOne;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            // Only disposal errors are caught here; other exceptions leave this
                            // async void method unhandled.
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Second category list, CollectionViewTwo.
                    case "11":
                        try
                        {
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewTwo.ItemsSource = null;
                            CollectionViewTwo.ItemsSource = _viewModel.HomePageItemSourceTwo;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Third category list, CollectionViewThree.
                    case "12":
                        try
                        {
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewThree.ItemsSource = null;
                            CollectionViewThree.ItemsSource = _viewModel.HomePageItemSourceThree;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fourth category list, CollectionViewFour.
                    case "13":
                        try
                        {
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewFour.ItemsSource = null;
                            CollectionViewFour.ItemsSource = _viewModel.HomePageItemSourceFour;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fifth category list, CollectionViewFive.
                    case "14":
                        try
                        {
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewFive.ItemsSource = null;
                            CollectionViewFive.ItemsSource = _viewModel.HomePageItemSourceFive;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Sixth category list, CollectionViewSix.
                    case "15":
                        try
                        {
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewSix.ItemsSource = null;
                            CollectionViewSix.ItemsSource = _viewModel.HomePageItemSourceSix;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Seventh category list, CollectionViewSeven.
                    case "16":
                        try
                        {
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewSeven.ItemsSource = null;
                            CollectionViewSeven.ItemsSource = _viewModel.HomePageItemSourceSeven;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eighth category list, named Eight rather than Eighth on both the collection
                    // and the view.
                    case "17":
                        try
                        {
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewEight.ItemsSource = null;
                            CollectionViewEight.ItemsSource = _viewModel.HomePageItemSourceEight;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Ninth category list, CollectionViewNinth.
                    case "18":
                        try
                        {
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewNinth.ItemsSource = null;
                            CollectionViewNinth.ItemsSource = _viewModel.HomePageItemSourceNinth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Tenth category list, CollectionViewTenth.
                    case "19":
                        try
                        {
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewTenth.ItemsSource = null;
                            CollectionViewTenth.ItemsSource = _viewModel.HomePageItemSourceTenth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eleventh category list, CollectionViewEleventh; this is the last case.
                    case "20":
                        try
                        {
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsVisible = e
                                .Visible;
                            CollectionViewEleventh.ItemsSource = null;
                            CollectionViewEleventh.ItemsSource = _viewModel.HomePageItemSourceEleventh;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                }
            }
        }
        #endregion


        #region labels Visiblity

        /// <summary>
        /// Sets a product as in stock. IsAvailable takes e.Visible and IsNotAvailable is forced to
        /// false, so the two flags are never both true after this runs. For example, Visible = true
        /// gives true/false, and Visible = false clears both. There is no news-list case: id "9"
        /// and unknown ids are ignored.
        /// </summary>
        public async void Bus_OnLabelVisibleInTrueCaterogyIdAsync(object sender,
            MessagingModels.LabelVisibleInTrueCategoryIdModel e)
        {
            // Same two-level ancestor lookup as the visibility handlers.
            var parentRef = Parent.Parent as TabbedMainPage;
            // Runs only while the home tab is selected, or when no TabbedMainPage ancestor is
            // found, since null equals null.
            if (parentRef?.CurrentPage == parentRef?.GetPageByIndex(0))
            {
                // Only category ids "10" to "20" are handled here.
                switch (e.Id)
                {
                    // First category list. Each flag assignment runs its own FirstOrDefault
                    // search, so the list is scanned twice, and both writes go to the same first
                    // matching item.
                    case "10":
                        try
                        {
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e.Visible;
                            // Clearing the opposite flag keeps the in-stock and out-of-stock
                            // states exclusive on the item.
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            // The item flags are changed in place, so this detach and reattach is
                            // what makes CollectionViewOne show the new stock state.
                            CollectionViewOne.ItemsSource = null;
                            CollectionViewOne.ItemsSource = _viewModel.HomePageItemSourceOne;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            // On disposal the error is logged and the remaining steps of this case
                            // are skipped, including the rebind.
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Second category list; same two-write sequence followed by a rebind of
                    // CollectionViewTwo.
                    case "11":

                        try
                        {
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewTwo.ItemsSource = null;
                            CollectionViewTwo.ItemsSource = _viewModel.HomePageItemSourceTwo;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Third category list, CollectionViewThree.
                    case "12":
                        try
                        {
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewThree.ItemsSource = null;
                            CollectionViewThree.ItemsSource = _viewModel.HomePageItemSourceThree;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fourth category list, CollectionViewFour.
                    case "13":
                        try
                        {
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewFour.ItemsSource = null;
                            CollectionViewFour.ItemsSource = _viewModel.HomePageItemSourceFour;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fifth category list, CollectionViewFive.
                    case "14":
                        try
                        {
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewFive.ItemsSource = null;
                            CollectionViewFive.ItemsSource = _viewModel.HomePageItemSourceFive;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Sixth category list, CollectionViewSix.
                    case "15":
                        try
                        {
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewSix.ItemsSource = null;
                            CollectionViewSix.ItemsSource = _viewModel.HomePageItemSourceSix;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Seventh category list, CollectionViewSeven.
                    case "16":
                        try
                        {
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewSeven.ItemsSource = null;
                            CollectionViewSeven.ItemsSource = _viewModel.HomePageItemSourceSeven;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eighth category list, using the collection and view named Eight.
                    case "17":
                        try
                        {
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewEight.ItemsSource = null;
                            CollectionViewEight.ItemsSource = _viewModel.HomePageItemSourceEight;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Ninth category list, CollectionViewNinth.
                    case "18":
                        try
                        {
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewNinth.ItemsSource = null;
                            CollectionViewNinth.ItemsSource = _viewModel.HomePageItemSourceNinth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Tenth category list, CollectionViewTenth.
                    case "19":
                        try
                        {
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewTenth.ItemsSource = null;
                            CollectionViewTenth.ItemsSource = _viewModel.HomePageItemSourceTenth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eleventh category list, CollectionViewEleventh.
                    case "20":
                        try
                        {
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = false;
                            CollectionViewEleventh.ItemsSource = null;
                            CollectionViewEleventh.ItemsSource = _viewModel.HomePageItemSourceEleventh;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of the in-stock handler. IsNotAvailable takes e.Visible and IsAvailable is forced
        /// to false. For example, Visible = true gives IsNotAvailable true and IsAvailable false,
        /// while Visible = false clears both flags.
        /// </summary>
        public async void Bus_OnLabelVisibleInFalseCategoryIdAsync(object sender,
            MessagingModels.LabelVisibleInFalseCategoryIdModel e)
        {
            // Same ancestor lookup; a non-TabbedMainPage ancestor yields null.
            var parentRef = Parent.Parent as TabbedMainPage;
            // Same tab check as the other three handlers, with the same null-equals-null outcome.
            if (parentRef?.CurrentPage == parentRef?.GetPageByIndex(0))
            {
                // Category ids "10" to "20" only; the news list has no stock branch.
                switch (e.Id)
                {
                    // First category list. The out-of-stock flag is written before the in-stock
                    // flag is cleared, and both writes go to the first item with this ProductId.
                    case "10":
                        try
                        {
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceOne.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            // Rebind so the card switches from price to the out-of-stock text for
                            // CollectionViewOne.
                            CollectionViewOne.ItemsSource = null;
                            CollectionViewOne.ItemsSource = _viewModel.HomePageItemSourceOne;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Second category list, CollectionViewTwo.
                    case "11":

                        try
                        {
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceTwo.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewTwo.ItemsSource = null;
                            CollectionViewTwo.ItemsSource = _viewModel.HomePageItemSourceTwo;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Third category list, CollectionViewThree.
                    case "12":
                        try
                        {
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceThree.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewThree.ItemsSource = null;
                            CollectionViewThree.ItemsSource = _viewModel.HomePageItemSourceThree;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fourth category list, CollectionViewFour.
                    case "13":
                        try
                        {
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceFour.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewFour.ItemsSource = null;
                            CollectionViewFour.ItemsSource = _viewModel.HomePageItemSourceFour;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Fifth category list, CollectionViewFive.
                    case "14":
                        try
                        {
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceFive.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewFive.ItemsSource = null;
                            CollectionViewFive.ItemsSource = _viewModel.HomePageItemSourceFive;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Sixth category list, CollectionViewSix.
                    case "15":
                        try
                        {
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceSix.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewSix.ItemsSource = null;
                            CollectionViewSix.ItemsSource = _viewModel.HomePageItemSourceSix;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Seventh category list, CollectionViewSeven.
                    case "16":
                        try
                        {
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceSeven.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewSeven.ItemsSource = null;
                            CollectionViewSeven.ItemsSource = _viewModel.HomePageItemSourceSeven;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eighth category list, the pair named Eight.
                    case "17":
                        try
                        {
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceEight.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewEight.ItemsSource = null;
                            CollectionViewEight.ItemsSource = _viewModel.HomePageItemSourceEight;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Ninth category list, CollectionViewNinth.
                    case "18":
                        try
                        {
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceNinth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewNinth.ItemsSource = null;
                            CollectionViewNinth.ItemsSource = _viewModel.HomePageItemSourceNinth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Tenth category list, CollectionViewTenth.
                    case "19":
                        try
                        {
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceTenth.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewTenth.ItemsSource = null;
                            CollectionViewTenth.ItemsSource = _viewModel.HomePageItemSourceTenth;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                    // Eleventh category list, CollectionViewEleventh; the last mapped id.
                    case "20":
                        try
                        {
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsNotAvailable = e
                                .Visible;
                            _viewModel.HomePageItemSourceEleventh.FirstOrDefault(z => z.ProductId == e.ProductId)
                                .IsAvailable = false;
                            CollectionViewEleventh.ItemsSource = null;
                            CollectionViewEleventh.ItemsSource = _viewModel.HomePageItemSourceEleventh;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            await CrashLogService.SendCrashLogAsync(ex);
                        }

                        break;
                }
            }
        }
        #endregion


        #region templates

        /// <summary>
        /// Builds a product card template in code. Each time the template is applied, the factory
        /// creates a fresh tree: an image on a white holder, a block for name, category and price
        /// or out-of-stock text, and a count badge, all inside a rounded card. All data comes from
        /// bindings against the item that becomes the cell's context.
        /// </summary>
        private DataTemplate CreateProductItemTemplate()
        {
            // The lambda runs once per realised cell, so every card gets its own controls and its
            // own tap recognizer.
            return new DataTemplate(() =>
            {
                // Failed loads are retried up to 10 times, 500 ms apart, so a card can wait about
                // five seconds before it gives up and shows the error placeholder.
                var image = new CachedImage
                {
                    RetryCount = 10,
                    RetryDelay = 500,
                    DownsampleUseDipUnits = true,
                    ErrorPlaceholder = "noimage",
                    LoadingPlaceholder = "noimage"
                };
                // Aspect and height are read from the item, so different items can size their
                // images differently within the same template.
                image.SetBinding(CachedImage.AspectProperty, new Binding("ImageAspect"));
                image.SetBinding(VisualElement.HeightRequestProperty, new Binding("ImageHeight"));
                // The item's Image value is appended after a fixed URL prefix through the
                // binding's string format, so Image is expected to be a path fragment, not a full
                // URL.
                image.SetBinding(CachedImage.SourceProperty,
                    new Binding("Image", stringFormat: "https://images.example/imgs/144x144{0}"));

                var imageHolder = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Children = { image }
                };
                // The padding around the image comes from the item's ImagePadding, not from a
                // fixed value.
                imageHolder.SetBinding(Layout.PaddingProperty, new Binding("ImagePadding"));

                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start
                };
                // Fonts and colours are set as dynamic resources, so a theme or resource change at
                // runtime restyles existing cards without rebuilding them.
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                // The name is truncated at the tail, so a long DisplayName stays on the card's
                // layout without pushing the price down.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Prod.DisplayName"));
                nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                var categoryLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start
                };
                categoryLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                // Category text uses the platform-specific size from SetPlatformFontSize instead
                // of a fixed number.
                SetPlatformFontSize(categoryLabel);
                categoryLabel.SetBinding(Label.TextProperty, new Binding("Prod.DisplayCategoryName"));
                categoryLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");

                var priceLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                priceLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
                // The binding comes from the PriceFormat markup extension, given the property name
                // "Price" and called with a null service provider because it runs outside XAML
                // parsing.
                priceLabel.SetBinding(Label.TextProperty, new PriceFormat { Price = "Price" }.ProvideValue(null));
                priceLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

                var priceLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Children = { priceLabel }
                };
                // The price row shows or hides from the item's bound flag, and the out-of-stock
                // row below binds the opposite flag, so the stock handlers switch which row is
                // shown.
                priceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("isAvailable"));

                // The out-of-stock text is a fixed localised string, read once when the cell is
                // created.
                var outOfStockLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Text = AppResources.OutOfStock
                };
                outOfStockLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                outOfStockLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

                var outOfStockLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Children = { outOfStockLabel }
                };
                // Visibility of the out-of-stock row is bound the same way as the price row, so
                // both rows share one place in the layout.
                outOfStockLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("isNotAvailable"));

                // FillAndExpand lets the info block take the height left under the image, and the
                // EndAndExpand rows push price or stock text to its bottom.
                var infoLayout = new StackLayout
                {
                    Padding = 5,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { nameLabel, categoryLabel, priceLayout, outOfStockLayout }
                };

                var contentLayout = new StackLayout
                {
                    Children = { imageHolder, infoLayout }
                };
                // Content and badge are both placed in column 0 of a single-column grid, so the
                // count badge overlays the card's top-left corner.
                Grid.SetColumn(contentLayout, 0);

                var countLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start
                };
                countLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                SetPlatformFontSize(countLabel);
                // The count text is bound to ProductCount and shown only while
                // ProductCountIsVisible is true.
                countLabel.SetBinding(Label.TextProperty, new Binding("ProductCount"));
                countLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");

                var countView = new PancakeView
                {
                    Padding = 5,
                    Margin = 3,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent,
                    Content = countLabel
                };
                // The corner radius is set through SetValue on the bindable property instead of an
                // initializer.
                countView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(5));
                Grid.SetColumn(countView, 0);
                countView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductCountIsVisible"));

                // One star-width column, so both children span the full card width and stack in
                // z-order, with the badge drawn last on top.
                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                    Children = { contentLayout, countView }
                };

                var card = new PancakeView
                {
                    Margin = 5,
                    HeightRequest = 300,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Content = grid
                };
                card.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
                card.SetValue(PancakeView.ElevationProperty, 2);
                // Elevation is set to 2 while HasShadow is false, so the shadow comes only from
                // the elevation setting on platforms that apply it.
                card.SetValue(PancakeView.HasShadowProperty, false);
                // Tablets get a narrower 150 card and phones 180; any other idiom keeps the
                // default width.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    card.WidthRequest = 150;
                }
                else if (Device.Idiom == TargetIdiom.Phone)
                {
                    card.WidthRequest = 180;
                }

                // Each card has its own tap recognizer that calls ProductDetailClick, with the
                // card as the sender.
                var tap = new TapGestureRecognizer();
                tap.Tapped += ProductDetailClick;
                card.GestureRecognizers.Add(tap);

                // The tree is wrapped in a ViewCell, the cell type this template returns to
                // whatever list view applies it.
                return new ViewCell { View = card };
            });
        }

        /// <summary>
        /// Applies the small text size used by the category and count labels: 12 on Android, 14 on
        /// iOS. Any other platform keeps the label's current size.
        /// </summary>
        private static void SetPlatformFontSize(Label label)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                label.FontSize = 12;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                label.FontSize = 14;
            }
        }

        #endregion



        /// <summary>
        /// Pull-to-refresh handler. It awaits the view model's refresh and turns the spinner off
        /// itself only when the refresh reports false.
        /// </summary>
        private async void RefreshView_OnRefreshing(object sender, EventArgs e)
        {
            // The refresh runs on the view model, so this page shows whatever the view model's
            // collections hold once the await finishes.
            var rs = await _viewModel.RefreshAsync();
            // When RefreshAsync returns true, this handler leaves rf.IsRefreshing unchanged; only
            // a false result stops the spinner here.
            if (!rs)
            {
                rf.IsRefreshing = false;
            }
        }

    }
}
