/*
 * Rounds a DateTime down to a multiple of resolution ticks.
 */
using System;

public static class DateTimeUtils
{
    public static DateTime Truncate(this DateTime date, long resolution)
    {
        return new DateTime(date.Ticks - date.Ticks % resolution, date.Kind);
    }
}
