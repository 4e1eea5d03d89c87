using System;

namespace track.application.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The format is day first with a 24-hour clock; "/" and ":" take the current culture's
        /// separators.
        /// </summary>
        public static string DateTimeToString(DateTime date) => date.ToString("dd/MM/yyyy HH:mm:ss");

        public static string DateTimeNowToString() => DateTimeToString(DateTime.Now);
    }
}
