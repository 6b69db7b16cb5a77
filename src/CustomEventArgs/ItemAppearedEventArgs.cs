/*
 * Carries the position of the item that just appeared, as a read-only Index.
 */
using System;

namespace WelnoLin.CustomEventArgs
{
    public class ItemAppearedEventArgs : EventArgs
    {
        public ItemAppearedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
