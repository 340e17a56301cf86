/*
 * Carries a picked time and its short time text in the current culture; FormsFragment puts that
 * text on the button.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class TimeSelectedArgs
    {
        public string TimeSelected { get; private set; }

        public DateTime Date { get; private set; }

        public TimeSelectedArgs(DateTime date)
        {
            TimeSelected = date.ToShortTimeString();
            Date = date;
        }
    }
}
