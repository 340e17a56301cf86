/*
 * The handler signature for TimeoutClock.TimedOut, which passes plain EventArgs.
 */
using System;

namespace QuadeVio.Catalyst.Shared.EventHandlers
{
    public delegate void TimedOutEventHandler(object sender, EventArgs e);
}
