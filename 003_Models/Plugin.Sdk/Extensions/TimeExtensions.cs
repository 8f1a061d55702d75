/*
 * Int extensions that read as durations, e.g. 30.Seconds() gives a 30-second TimeSpan; negative
 * values give negative spans.
 */
using System;

namespace Plugin.Sdk.Extensions
{
    public static class TimeExtensions
    {
        public static TimeSpan Milliseconds(this int value) => TimeSpan.FromMilliseconds(value);

        public static TimeSpan Seconds(this int value) => TimeSpan.FromSeconds(value);

        public static TimeSpan Minutes(this int value) => TimeSpan.FromMinutes(value);

        public static TimeSpan Days(this int value) => TimeSpan.FromDays(value);
    }
}
