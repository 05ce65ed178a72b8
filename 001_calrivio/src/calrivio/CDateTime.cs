/*
 * Static date helpers: fixed boundary dates, text formatting that blanks out dates at or before
 * 1980, Monday-based week ranges and week numbers, and conversions between Unix-epoch seconds and
 * times in a configured zone. Every conversion reads the shared nServerTimeZone hour offset rather
 * than the machine's zone, so changing that field shifts all later results.
 */
using System;

namespace calrivio
{
    public class CDateTime
    {
        /// <summary>
        /// Hour offset of the server zone, shared by every conversion below; fractional values are
        /// allowed.
        /// </summary>
        public static double nServerTimeZone = 8;
        public static DateTime MinValue
        {
            get
            {
                return DateTime.Parse("1900-01-01");
            }
        }

        public static DateTime MaxValue
        {
            get
            {
                return DateTime.Parse("3000-01-01");
            }
        }

        public static DateTime DateTime1970
        {
            get
            {
                return DateTime.Parse("1970-01-01");
            }
        }

        public static DateTime DateTime1980
        {
            get
            {
                return DateTime.Parse("1980-01-01");
            }
        }

        public static string GetDateTimeString(DateTime DateTime)
        {
            // Dates at or before the 1980 boundary, including default DateTime values, format as
            // an empty string.
            if (DateTime > DateTime1980)
                return DateTime.ToString("yyyy-MM-dd HH:mm:ss");
            else
                return string.Empty;
        }

        public static string GetDateTimeFileName(DateTime DateTime)
        {
            if (DateTime > DateTime1980)
                return DateTime.ToString("yyyy-MM-dd[HH.mm.ss]");
            else
                return string.Empty;
        }

        //取得某一周的日期范围
        public static bool GetWeekDateRange(int Year, int Week, out DateTime BgnDate, out DateTime EndDate)
        {
            BgnDate = DateTime.MinValue;
            EndDate = DateTime.MinValue;
            if (Year < 0)
                return false;
            if (Week < 1)
                return false;

            DateTime Date = new DateTime(Year, 1, 1);
            Date = Date.AddDays((Week - 1) * 7);
            // Moves back to the Monday of that week, counting Sunday as day 7; a Wednesday goes
            // back 2 days and a Sunday 6, so week 1 may begin in the previous year.
            BgnDate = Date.AddDays(1 - (int)(Date.DayOfWeek == DayOfWeek.Sunday ? (DayOfWeek)7 : Date.DayOfWeek));
            EndDate = BgnDate.AddDays(6);
            return true;
        }

        public static int YearOfWeek(DateTime InTime)
        {
            int year = 0;
            // Counts weeks from the Monday on or before January 1, as GetWeekDateRange does; day
            // 10 gives 2, or 3 when January 1 is a Saturday or Sunday.
            year += (InTime.DayOfYear - 1 + ((int)InTime.AddDays(1 - InTime.DayOfYear).DayOfWeek + 6) % 7) / 7 + 1;

            return year;
        }

        //取得本地时区时间
        public static DateTime ConvertUtcTimeSecToCurZoneTime(uint UtcTimeSec)
        {
            double CurZone = nServerTimeZone;

            DateTime dt1970 = DateTime.Parse("1970-01-01");
            dt1970 = dt1970.AddSeconds(UtcTimeSec);
            return dt1970.AddHours(CurZone);
        }
        public static DateTime ConvertCurZoneTimeToServerZoneTime(DateTime curZoneTime)
        {//本地时间转换当前时区时间
            // Machine's local UTC offset in hours, from two separate clock reads plus a small
            // amount; with the machine at UTC+2 and the server at 8, the time moves forward about
            // 6 hours.
            double Utc2Local = (System.DateTime.Now - System.DateTime.UtcNow).TotalHours + 0.0001f;
            return curZoneTime.AddHours(nServerTimeZone - Utc2Local);
        }

        public static string ConvertUtcTimeSecToCurZoneTimeString(uint UtcTimeSec)
        {
            // Zero is treated as no time and yields an empty string rather than the epoch.
            if (UtcTimeSec == 0)
                return string.Empty;

            return ConvertUtcTimeSecToCurZoneTime(UtcTimeSec).ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static uint ConvertCurZoneTimeToUtcTimeSec(DateTime CurZoneTime)
        {
            double CurZone = nServerTimeZone * 60 * 60;

            // Undoes ConvertUtcTimeSecToCurZoneTime for the same offset; Convert.ToUInt32 rounds
            // and throws OverflowException below zero, e.g. before 08:00 on the epoch day with
            // offset 8.
            return Convert.ToUInt32((CurZoneTime - DateTime.Parse("1970-01-01")).TotalSeconds - CurZone);
        }

        public static uint ConvertCurZoneTimeToTimeSec(DateTime CurZoneTime)
        {
            return Convert.ToUInt32((CurZoneTime - DateTime.Parse("1970-01-01")).TotalSeconds);
        }
    }
}
