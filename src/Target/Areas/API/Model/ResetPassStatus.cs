/*
 * The possible states of a password reset reply: OK, user not found, or failed.
 */
namespace Target.Areas.API.Model
{
    public enum ResetPassStatus
    {
        OK,
        UsernotFound,
        Failed
    }
}
