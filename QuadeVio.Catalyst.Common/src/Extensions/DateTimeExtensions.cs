/*
 * Date helpers that find period boundaries by stepping back from a given date, plus formatters
 * that turn a count of seconds into minutes-and-seconds text or a Duration. Most of the backward
 * searches keep the input's time of day. StartOfWeek returns midnight, and the nth-weekday helpers
 * build a new date that starts at midnight.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Days since the most recent startOfWeek, from 0 to 6; adding 7 keeps the remainder
            // non-negative. Wednesday with a Monday start gives 2, and Sunday with a Monday start
            // gives 6, back to the previous Monday.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime FirstDayOfMonth(this DateTime dt, DayOfWeek day)
        {
            int nthTime = 1;
            DateTime firstDayOfTheMonth = new DateTime(dt.Year, dt.Month, 1);
            // Offset of 0 to 6 days from the 1st to the first matching weekday: if the 1st is a
            // Thursday and day is Monday, (7 + (1 − 4)) % 7 = 4, giving the 5th.
            return firstDayOfTheMonth.AddDays((7 + (day - firstDayOfTheMonth.DayOfWeek)) % 7).AddDays(7 * (nthTime - 1));
        }

        public static DateTime ThirdDayOfMonth(this DateTime dt, DayOfWeek day)
        {
            int nthTime = 3;
            DateTime firstDayOfTheMonth = new DateTime(dt.Year, dt.Month, 1);
            // The same search as FirstDayOfMonth plus two weeks, so a month starting on a Thursday
            // gives the 19th for Monday.
            return firstDayOfTheMonth.AddDays((7 + (day - firstDayOfTheMonth.DayOfWeek)) % 7).AddDays(7 * (nthTime - 1));
        }

        public static DateTime GetLastDay(this DateTime dt, DayOfWeek dayOfweek)
        {
            // Returns dt unchanged if it already falls on dayOfweek; otherwise it steps back at
            // most six days.
            while (dt.DayOfWeek != dayOfweek)
            {
                dt = dt.AddDays(-1);
            }

            return dt;
        }

        public static DateTime GetLast1stOr15th(this DateTime dt)
        {
            // Returns dt itself on the 1st or the 15th; from the 20th it returns the 15th, and
            // from the 10th it returns the 1st.
            while (dt.Day != 1 && dt.Day != 15)
            {
                dt = dt.AddDays(-1);
            }

            return dt;
        }

        public static DateTime GetLast1stOfMonth(this DateTime dt)
        {
            // Steps back at most 30 days, landing on the 1st of dt's own month.
            while (dt.Day != 1)
            {
                dt = dt.AddDays(-1);
            }
            return dt;
        }

        public static DateTime GetLast1stXMonths(this DateTime dt, int months)
        {
            int sumMonths = 0;
            // Always steps back at least one day and stops on the (months + 1)th 1st strictly
            // before dt. From 10 March, months 0 gives 1 March and months 1 gives 1 February; from
            // 1 March, months 0 gives 1 February. A negative months returns dt unchanged.
            while (sumMonths <= months)
            {
                dt = dt.AddDays(-1);
                if (dt.Day == 1)
                {
                    sumMonths++;
                }
            }

            return dt;
        }

        public static DateTime GetLastXWeeks(this DateTime dt, int weeks)
        {
            var x = weeks * 7;
            // weeks × 7 days back, keeping the time of day.
            return dt.AddDays(x * -1);
        }

        /// <summary>
        /// Converts seconds into the formatted time string
        /// 
        /// Adapted from: https://stackoverflow.com/questions/8894633/convert-from-seconds-to-hhmmss-in-c-sharp-2-0-without-using-timespan-or-datetim
        /// </summary>
        /// <param name="seconds">Count of seconds</param>
        /// <returns>Formatted string, 'n/a' if negative</returns>
        public static string ToFormattedTime(this double seconds)
        {
            if (seconds < 0)
            {
                return $"n/a";
            }

            // Minutes are not capped at 60, so 3725 seconds gives "62:05".
            var minutes = (int)Math.Floor(seconds / 60.0);
            // The int cast drops any fraction before the remainder is taken, so 125.7 gives 5
            // seconds and "02:05".
            var intSeconds = ((int)seconds % 60.0);

            // PadLeft only adds zeros up to two characters; longer minute counts print in full.
            return string.Format("{0}:{1}",
                minutes.ToString().PadLeft(2, '0'),
                intSeconds.ToString().PadLeft(2, '0'));
        }

        /// <summary>
        /// Converts seconds into the formatted time string
        /// </summary>
        /// <param name="seconds">Count of seconds</param>
        /// <returns>Formatted string, 'n/a' if negative</returns>
        public static string ToFormattedTime(this int seconds)
        {
            return ToFormattedTime((double)seconds);
        }

        /// <summary>
        /// Converts seconds into the formatted time string only minutes
        /// </summary>
        /// <param name="seconds">Count of seconds</param>
        /// <returns>Formatted string, 'n/a' if negative</returns>
        public static string ToFormatMinutes(this int seconds)
        {
            if (seconds < 0)
            {
                return "n/a";
            }

            // Whole minutes only, with the rest dropped: 125 gives "2".
            return Math.Floor(seconds / 60.0).ToString();
        }

        public static Duration ToDuration(this int seconds)
        {
            // 125 gives Minutes 2 and Seconds 5; unlike the formatters, there is no separate
            // branch for negative input.
            var minutes = (int)Math.Floor(seconds / 60.0);
            var intSeconds = (seconds % 60.0);
            var duration = new Duration() { Minutes = minutes, Seconds = intSeconds };

            return duration;
        }

        public static int HoursToSeconds(this int hours)
        {
            // Plain int multiplication, so in the default unchecked context a result beyond
            // int.MaxValue wraps around.
            return hours * 60 * 60;
        }
    }

    /// <summary>
    /// Container for holding paird minutes and seconds
    /// </summary>
    public struct Duration
    {
        /// <summary>
        /// When filled by ToDuration this holds the seconds below one whole minute, though it is
        /// stored as a double.
        /// </summary>
        public double Seconds { get; set; }

        public double Minutes { get; set; }
    }
}
