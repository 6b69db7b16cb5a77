using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.Maps.Position;

namespace WelnoLin.Views.ModalPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewAddressPage
    {
        /// <summary>
        /// Public field that holds the same instance assigned as BindingContext, so code reading it
        /// and the page's bindings share one view model.
        /// </summary>
        public ViewModel.AddNewAddressViewModel ViewModel;
        public AddNewAddressPage(List<Position> positions )
        {
            InitializeComponent();

            // The positions list goes straight to the view model's constructor.
            ViewModel = new ViewModel.AddNewAddressViewModel(positions);
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void ClosePageClick(object sender, EventArgs e)
        {
            // Removes the top modal page without awaiting the task, so the handler returns before
            // the close finishes.
            Navigation.PopModalAsync();
        }
    }
}
