/*
 * User account data kept as plain properties: ids, names, contact fields, a birthday and a boolean
 * gender. PasswordHash and PhoneNumberConfirmed are carried as given, with no logic applied here.
 */
using System;

namespace WelnoLin.Models
{
    public class UserModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastNmae { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public string Address { get; set; }
        public DateTime BirthDay { get; set; }
        public bool Gender { get; set; }
    }
}
