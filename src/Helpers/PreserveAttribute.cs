using System;

namespace WelnoLin.Helpers
{
    // Tells the linker to keep the marked type (and, with AllMembers, all its members).
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
