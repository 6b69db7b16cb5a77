/*
 * Lists a category's subcategories, using the category's DisplayName as the title.
 */
using System.Collections.ObjectModel;
using Target.Models;

namespace WelnoLin.ViewModel
{
    public class CategorysListPageViewModel : BaseVm
    {
        public CategorysListPageViewModel(Category category)
        {
            Title = category.DisplayName;
            // A null Categorys becomes an empty collection, so the list starts empty rather than
            // null.
            Categories = category.Categorys ?? new ObservableCollection<Category>();
        }

        private ObservableCollection<Category> _Categories;
        public ObservableCollection<Category> Categories
        {
            get
            {
                return _Categories;
            }
            set
            {
                _Categories = value;
                OnPropertyChanged("Categories");
            }
        }
    }
}
