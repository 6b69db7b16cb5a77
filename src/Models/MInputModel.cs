/*
 * MInputModel wraps any model together with the app's version and OS strings. MLoginInputModel
 * holds a phone number and a password.
 */
namespace WelnoLin.Models
{
    public class MInputModel
    {
        public object Model { get; set; }
        public string Version { get; set; }
        public string OS { get; set; }
    }

    public class MLoginInputModel
    {
        public string PhoneNumber { get; set; }
        public string Password { get; set; }
    }
}
