/*
 * Gives the current UTC time as a count of 100-nanosecond ticks.
 */
using System;

namespace Core.Common
{
    public static class DateHelper
    {
        public static long CurrentDateTimeUtc()
        {
            return DateTime.UtcNow.Ticks;
        }
    }
}
