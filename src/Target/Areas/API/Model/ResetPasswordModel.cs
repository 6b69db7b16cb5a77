/*
 * Request and result shapes for a password reset by phone number. The request carries the phone
 * and code. The full model adds a token and a new password. The result returns a token, the user,
 * an error text (Erorr) and a ResetPassStatus.
 */
namespace Target.Areas.API.Model
{
    public class ResetPasswordModel
    {
        public string PhoneNumber { get; set; }
        public string Token { get; set; }
        public string Pass { get; set; }
        public string Code { get; set; }
    }

    public class RequestResetPassModel
    {
        public string PhoneNumber { get; set; }
        public string Code { get; set; }
    }

    public class ResultResetPassModel
    {
        public string Token { get; set; }
        public WelnoLin.Models.UserModel User { get; set; }
        public string Erorr { get; set; }
        public ResetPassStatus State { get; set; }
    }

}
