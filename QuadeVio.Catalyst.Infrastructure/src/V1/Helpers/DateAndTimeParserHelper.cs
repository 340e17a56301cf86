using System.Globalization;
using System;


namespace QuadeVio.Catalyst.Infrastructure.V1.Helpers
{
    public class DateAndTimeParserHelper
    {
        [ThreadStatic]
        private static DateTime dateHolder;  //Holds our parsed dates

        //Matches the format "MM/dd/yyyy" while taking into account when the user uses daily view & manually inputs values
        public static String EnsureStringFormatForDate(String dateString)
        {
            bool b1 = DateTime.TryParseExact(dateString, "M/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);
            bool b2 = DateTime.TryParseExact(dateString, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);

            if (b1 || b2)
            {
                return dateHolder.ToString("MM/dd/yyyy");
            }
            else
            {
                return dateString;
            }

        }

        //Matches the format "hh:mm tt" while taking into account when the user uses daily view & manually inputs values
        public static String EnsureStringFormatForTime(String timeString)
        {
            var b1 = DateTime.TryParseExact(timeString, "h:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);

            return b1 ? dateHolder.ToString("hh:mm tt") : timeString;
        }

       
    }
}
