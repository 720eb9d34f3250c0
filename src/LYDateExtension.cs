using System;

namespace OpenApi
{
    /// <summary>
    /// 日期操作扩展方法类
    /// </summary>
    public static class LYDateExtension
    {

        #region 月

        /// <summary>
        /// 获取指定日期的当月第一天
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <returns></returns>
        public static DateTime GetFirstDate(this DateTime date)
        {
            // Keeps year and month but drops the time of day, so the result is always midnight on
            // day 1.
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// 获取指定日期的当月最后一天
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <returns></returns>
        public static DateTime GetLastDate(this DateTime date)
        {
            // The day count comes from the month length, so February gives 28 or 29 depending on
            // the year.
            var days = GetDays(date);
            return new DateTime(date.Year, date.Month, days);
        }

        #endregion

        #region 周

        /// <summary>
        /// 获取指定日期的年周
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <param name="firstDayIsMonday">是否以周一为周初</param>
        /// <returns></returns>
        public static int GetWeekOfYear(this DateTime date, bool firstDayIsMonday)
        {
            DateTime d = new DateTime(date.Year, 1, 1);
            // Shifts the day of year so that week boundaries fall on the chosen first weekday. For
            // example, if 1 January is a Wednesday (3) and the week starts on Monday, the offset
            // is 1. Day 1 then gives floor(2/7)+1 = 1, and day 6 (the Monday) gives floor(7/7)+1 =
            // 2. A Sunday (0) counts as day 7 of a Monday-first week, giving 5.
            var days = ((int)d.DayOfWeek + (firstDayIsMonday ? 6 : 0)) % 7 - 1;
            return (int)Math.Floor((date.DayOfYear + days) / 7.0) + 1;
        }

        /// <summary>
        /// 获取指定日期的年周（以周一为周初）
        /// </summary>     
        /// <param name="date">指定日期</param>        
        /// <returns></returns>
        public static int GetWeekOfYear(this DateTime date)
        {
            return date.GetWeekOfYear(true);
        }

        /// <summary>
        /// 获取指定日期的统计周次所属周信息
        /// </summary>     
        /// <param name="date">指定日期</param>        
        /// <returns>统计周次所属周信息</returns>
        public static DateTime GetStatWeek(this DateTime date)
        {
            int i = (int)date.DayOfWeek;
            // Sunday to Wednesday go back to the Thursday of the previous calendar week. For
            // example, Sunday (0) gives 4-0-7 = -3. Thursday to Saturday go back to this week's
            // Thursday, so Saturday gives 4-6 = 2 days back. The result keeps the time of day.
            var days = i < (int)DayOfWeek.Thursday ? ((int)DayOfWeek.Thursday - i - 7) : ((int)DayOfWeek.Thursday - i);
            return date.AddDays(days);
        }

        /// <summary>
        /// 获取指定日期的统计周周
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <returns></returns>
        public static int GetStatWeekOfYear(this DateTime date)
        {
            var week = date.DayOfWeek;
            var weekOfYear = date.GetWeekOfYear();

            // A statistical week runs from Thursday, so Monday to Wednesday count toward the
            // previous week number; a Sunday is already in its Thursday's week. In the first days
            // of January this can return 0.
            if (week > DayOfWeek.Sunday && week < DayOfWeek.Thursday)
            {
                return weekOfYear - 1;
            }

            return weekOfYear;
        }

        /// <summary>
        /// 获取指定日期的所属周
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <returns></returns>
        public static DateTime GetWeek(this DateTime date)
        {
            // Treats Monday as the first day, so a Sunday (0) goes back 6 days to the Monday before it.
            return date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// 获取指定年周（firstDayIsMonday参数为true则周期周初是周一，否则是周日）的开始日期
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="week">年周</param>
        /// <param name="firstDayIsMonday">是否以周一为周初，否则以周末为周初</param>
        /// <returns></returns>
        public static DateTime GetDate(int year, int week, bool firstDayIsMonday)
        {
            DateTime dt = new DateTime(year, 1, 1);
            // Uses the same offset as GetWeekOfYear, so this method is meant to reverse it. The
            // result is the first day of the week.
            var days = ((int)dt.DayOfWeek + (firstDayIsMonday ? 6 : 0)) % 7 - 1;
            days = (week - 1) * 7 - days - 1;
            return dt.AddDays(days);
        }

        #endregion

        #region 天

        /// <summary>
        /// 获取指定日期所在月的天数
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int GetDays(this DateTime date)
        {
            // Adding a month to day 1 and subtracting gives the exact month length. The time of
            // day is kept on both sides, so it cancels out.
            DateTime value = new DateTime(date.Year, date.Month, 1, date.Hour, date.Minute, date.Second);
            return (int)value.AddMonths(1).Subtract(value).TotalDays;
        }

        #endregion

        #region 同环比

        /// <summary>
        /// 获取指定日期的环比开始日期
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <param name="period">
        /// day，当日环比
        /// Statweek,统计周周环比
        /// Week,周周环比
        /// Month，月环比
        /// Quarter，季度环比
        /// Year，年环比
        /// </param>
        /// <param name="stopDate"></param>
        /// <returns></returns>
        public static DateTime GetMoM(this DateTime date, string period, ref DateTime stopDate)
        {
            // An unknown period leaves startDate at MinValue and leaves stopDate unchanged. A null
            // period throws when ToLower is called.
            DateTime startDate = DateTime.MinValue;

            switch (period.ToLower())
            {
                case "day":                    

                    startDate = date.AddDays(-1).Date;
                    // Stops one second before the next midnight, so the range covers the whole
                    // previous day.
                    stopDate = startDate.AddDays(1).AddSeconds(-1);
                    break;

                case "statweek":
                    // stopDate is only the date six days later and keeps the same time as the
                    // start, so it is not the end of that day.
                    startDate = date.GetStatWeek().AddDays(-7);
                    stopDate = startDate.AddDays(6);
                    break;

                case "week":
                    startDate = date.GetWeek().AddDays(-7);
                    stopDate = startDate.AddDays(6);
                    break;

                case "month":
                    var _monthDate = date.AddMonths(-1);
                    startDate = new DateTime(_monthDate.Year, _monthDate.Month, 1, date.Hour, date.Minute, date.Second);
                    stopDate = startDate.AddMonths(1).AddDays(-1);
                    break;

                case "quarter":
                    // Counts how many months the date is past the first month of its quarter. For
                    // example, May gives 5%3 = 2, so the remainder is 1 and the quarter starts in
                    // April. March gives 0, so the remainder is 2 and the quarter starts in
                    // January.
                    var mod = date.Month % 3;
                    var remainder = mod == 0 ? 2 : (mod - 1);

                    _monthDate = date.AddMonths(-remainder);
                    var _firstDate = new DateTime(_monthDate.Year, _monthDate.Month, 1, date.Hour, date.Minute, date.Second);
                    // Steps back one full quarter from this quarter's first day, so the range is
                    // the whole previous quarter.
                    startDate = _firstDate.AddMonths(-3);
                    stopDate = startDate.AddMonths(3).AddDays(-1);
                    break;

                case "year":
                    startDate = new DateTime(date.Year - 1, 1, 1);
                    stopDate = startDate.AddYears(1).AddDays(-1);
                    break;
            }

            return startDate;
        }

        /// <summary>
        /// 获取指定日期的同比开始日期
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <param name="period">
        /// day，日期同比
        /// Statweek,统计周与上年度对应的统计周的同比
        /// Week,周与上年度对应的周的同比
        /// Month，月同比
        /// Quarter，季度同比
        /// Year，年同比
        /// </param>
        /// <param name="stopDate"></param>
        /// <returns></returns>
        public static DateTime GetYoY(this DateTime date, string period, ref DateTime stopDate)
        {
            DateTime startDate = DateTime.MinValue;

            switch (period.ToLower())
            {
                case "day":
                    // AddYears maps 29 February to 28 February in the previous year.
                    startDate = date.AddYears(-1).Date;
                    stopDate = startDate.AddDays(1).AddSeconds(-1);
                    break;

                case "statweek":
                    //锁定统计周
                    var sweek = date.GetStatWeek().GetWeekOfYear();

                    //锁定对应的统计周对应的周
                    startDate = GetDate(date.Year - 1, sweek, true);

                    //取出对应统计周的开始日期
                    startDate = startDate.AddDays(3);

                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, date.Hour, date.Minute, date.Second);
                    stopDate = startDate.AddDays(6);
                    break;

                case "week":
                    //锁定周周
                    var week = date.GetWeek().GetWeekOfYear();

                    //锁定对应的周周的位置
                    startDate = GetDate(date.Year - 1, week, true);
                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, date.Hour, date.Minute, date.Second);

                    stopDate = startDate.AddDays(6);
                    break;

                case "month":
                    // Uses the same month in the previous year and keeps the time of day from the
                    // input date.
                    startDate = new DateTime(date.Year - 1, date.Month, 1, date.Hour, date.Minute, date.Second);
                    stopDate = startDate.AddMonths(1).AddDays(-1);
                    break;

                case "quarter":
                    var mod = date.Month % 3;
                    var remainder = mod == 0 ? 2 : (mod - 1);

                    var _monthDate = date.AddMonths(-remainder);
                    // Starts from the first month of the current quarter and subtracts one year,
                    // giving the same quarter last year.
                    startDate = new DateTime(_monthDate.Year - 1, _monthDate.Month, 1, date.Hour, date.Minute, date.Second);
                    stopDate = startDate.AddMonths(3).AddDays(-1);
                    break;

                case "year":
                    startDate = new DateTime(date.Year - 1, 1, 1);
                    stopDate = startDate.AddYears(1).AddDays(-1);
                    break;
            }

            return startDate;
        }

        #endregion
    }
}
