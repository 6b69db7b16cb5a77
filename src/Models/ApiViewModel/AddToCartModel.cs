/*
 * A result made of an AddToCartStatus (success, quantity error or other error) plus a detail Guid.
 */
using System;

namespace WelnoLin.Models.ApiViewModel
{
    public enum AddToCartStatus
    {
        Success,
        QtyError,
        Error
    }

    public class AddToCartModel
    {
        public AddToCartStatus Status { get; set; }
        public Guid DetailsID { get; set; }
    }
}
