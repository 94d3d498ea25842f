using System;

namespace PELBETOR.Core.Modules
{
    /// <summary>
    /// The program's text forms of dates and times: 05.03.2024. and 14:07.
    /// </summary>
    public static class DateTimeConvert
    {
        /// <summary>
        /// Hours and minutes; the hours are not cut at a day, so 25 hours and 30 minutes give
        /// 25:30. With emptyWhenZero a zero time gives an empty text.
        /// </summary>
        public static string Time(TimeSpan time, bool emptyWhenZero)
        {
            if (emptyWhenZero && time == TimeSpan.Zero)
                return "";
            return ((int)time.TotalHours).ToString("D2") + ":" + time.Minutes.ToString("D2");
        }

        public static string Date(System.DateTime date)
        {
            return date.ToString("dd.MM.yyyy.");
        }

        public static string DateTime(System.DateTime dateTime)
        {
            return dateTime.ToString("dd.MM.yyyy. HH:mm");
        }
    }
}
