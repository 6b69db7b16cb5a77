/*
 * The reply code for placing an order. Success is the enum's zero value, so a Code that was never
 * set reads as Success.
 */
namespace WelnoLin.Models.ApiViewModel
{
    public enum OrderResultList
    {
        Success,
        CartIsEmpty,
        AddressNotFound,
        DiscountNotExsist,
        DiscountUsed,
        DiscountTimeExpired,
        MinOrder,
        HeightOrder,
        WorkTime
    }

    public class OrderResultModel
    {
        public OrderResultList Code { get; set; }
    }
}
