using System;

namespace QuadeVio.Catalyst.ExtensionMethods
{
    public static class SoapNoteTimeExtensions
    {
        /// <summary>
        /// Converts a string to a time computed from the date and time found within. Returns null if the string cannot be
        /// parsed into a Date/Time value
        /// </summary>
        public static TimeSpan? ToTimePickerTime(this string time)
        {
            DateTime dateTimeValue;
            TimeSpan timeValue;

            if (!string.IsNullOrEmpty(time) && DateTime.TryParse(time, out dateTimeValue))
            {
                if (TimeSpan.TryParse(dateTimeValue.ToString("HH:mm"), out timeValue))
                {
                    return timeValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts a string to a short time string computed from the date and time found within. 
        /// </summary>
        public static string ConvertTo24Hour(this string time)
        {
            var formattedTime = string.Empty;

            if (!string.IsNullOrEmpty(time) && DateTime.TryParse(time, out DateTime dateTimeValue))
            {
                formattedTime = dateTimeValue.ToShortTimeString();
            }

            return formattedTime;
        }

        /// <summary>
        /// Convert a date/time string to a time computed from the date and time found within. Returns null if the string cannot be
        /// parsed into a Date/Time value
        /// </summary>
        public static DateTime? ConvertTime(string time)
        {
            if (DateTime.TryParse(time, out DateTime dateTimeValue))
            {
                return dateTimeValue;
            }

            return null;
        }
    }
}
