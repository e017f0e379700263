using System;

namespace BaseExtentionLibrary
{
    /// <summary>
    /// Unix time (seconds) of the database against local DateTime of the views
    /// </summary>
    public static class DatTimeEx
    {
        public static DateTime UnixTimestampToDateTime(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }

        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }
    }
}
