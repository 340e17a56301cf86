/*
 * FutureDatesNotAllowed marks an end date invalid when its calendar day falls after today's local
 * date; the check runs once, in the constructor.
 */
using System;

namespace QuadeVio.Catalyst.ValueObjects
{
    public class FutureDatesNotAllowed
    {
        public FutureDatesNotAllowed(DateTime endDate)
        {
            EndDate = endDate;
            IsValid = true;

            Validate();
        }

        public DateTime EndDate { get; private set; }
        public bool IsValid { get; private set; }

        private void Validate()
        {
            // Only the date parts are compared, so any time today is valid and 00:00 tomorrow is
            // not.
            if (EndDate.Date > DateTime.Now.Date)
            {
                IsValid = false;
            }
        }
    }
}
