/*
 * Carries a picked date and its ToString text, formatted with the current culture's default
 * pattern at construction.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class DateSelectedArgs
    {
        public string DateSelected { get; private set; }

        public DateTime Date { get; private set; }

        public DateSelectedArgs(DateTime date)
        {
            DateSelected = date.ToString();
            Date = date;
        }
    }
}
