/*
 * EventArgs subtype whose Student is set after construction and starts out null.
 */
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class ItemSelectedEventArgs : EventArgs
    {
        public Student Student { get; set; }

        public ItemSelectedEventArgs()
        {
            
        }
    }
}
