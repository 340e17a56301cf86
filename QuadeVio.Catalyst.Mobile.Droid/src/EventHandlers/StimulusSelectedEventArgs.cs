/*
 * EventArgs subtype with no data of its own.
 */
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class StimulusSelectedEventArgs : EventArgs
    {
        public StimulusSelectedEventArgs()
        {
            
        }
    }
}
