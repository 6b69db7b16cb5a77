#pragma warning disable RCS1036 // Remove unnecessary blank line.

using System;
using WelnoLin.Helpers;
using WelnoLin.Models.Catalog;
using WelnoLin.ViewModel;
using WelnoLin.Views.CustomView;
using Xamarin.Essentials;
using static WelnoLin.Models.EnumHelper;

#pragma warning restore RCS1036 // Remove unnecessary blank line.

namespace WelnoLin.Views.Pages
{
    public partial class FullProductsListPage
    {

        #region --CONSTRUCTOR--
        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        public FullProductsListPage()
        {
            this.InitReferences(this);
        }
        #endregion
        /// <summary>
        /// Обработчик нажатия на корзину далее проверяет , Проверяем есть ли эта версия товара уже в корзине, 
        /// еслине добавляем в список , добавляем в свойство, равное количеству товаров в корзине, вычищаем список товаров отмеченных для покупки,
        /// проигрываем вибрацию, сохраняем в кеш корзину
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AddToShopCart_OnTapped(object sender, EventArgs e)
        {
            // Vibration is only feedback: on devices without it Vibrate can throw, and the empty
            // catch keeps that from stopping the product being added.
            try
            {
                Vibration.Vibrate(50);
            }
            catch (Exception)
            {
            }


            // The product comes from the parent's BindingContext, so the tapped view must sit
            // directly inside the view bound to a TargetProduct; otherwise prod is null.
            TargetProduct prod = (sender as PancakeStackView)?.Parent.BindingContext as TargetProduct;
            ViewModel.DataStore.AddProductToBadget(prod);
        }
    }
}
