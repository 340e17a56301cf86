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
            bool parsedTwoDigitDay = DateTime.TryParseExact(dateString, "M/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);
            bool parsedOneOrTwoDigitDay = DateTime.TryParseExact(dateString, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);

            if (parsedTwoDigitDay || parsedOneOrTwoDigitDay)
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
            var parsed = DateTime.TryParseExact(timeString, "h:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateHolder);

            return parsed ? dateHolder.ToString("hh:mm tt") : timeString;
        }

       
    }
}
