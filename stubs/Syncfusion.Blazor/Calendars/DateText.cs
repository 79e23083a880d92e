// Stand-in for Syncfusion's date/time pickers: conversions between the pickers' values
// (DateTime, DateTimeOffset, TimeSpan, DateOnly, TimeOnly and their nullables) and the text of
// native date/time inputs. Not part of the callers' surface.
using System.Globalization;

namespace Syncfusion.Blazor.Calendars
{
    internal static class DateText
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static DateTime? AsDateTime(object value) => value switch
        {
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            DateOnly d => d.ToDateTime(TimeOnly.MinValue),
            TimeSpan t => DateTime.Today + t,
            TimeOnly t => DateTime.Today + t.ToTimeSpan(),
            _ => null
        };

        public static string Format(object value) => AsDateTime(value)?.ToString("yyyy-MM-ddTHH:mm", Inv) ?? "";
        public static string FormatTime(object value) => AsDateTime(value)?.ToString("HH:mm", Inv) ?? "";

        public static string Bound(DateTime value) =>
            value == DateTime.MinValue || value == DateTime.MaxValue ? null : value.ToString("yyyy-MM-ddTHH:mm", Inv);

        public static string BoundDate(DateTime value) =>
            value == DateTime.MinValue || value == DateTime.MaxValue ? null : value.ToString("yyyy-MM-dd", Inv);

        public static bool TryParse<T>(string text, out T value)
        {
            value = default;
            if (string.IsNullOrWhiteSpace(text)) return default(T) == null;
            if (!DateTime.TryParse(text, Inv, DateTimeStyles.None, out var dt)) return false;
            return From(dt, out value);
        }

        public static bool TryParseTime<T>(string text, out T value)
        {
            value = default;
            if (string.IsNullOrWhiteSpace(text)) return default(T) == null;
            if (!TimeSpan.TryParse(text, Inv, out var ts)) return false;
            return From(DateTime.Today + ts, out value);
        }

        private static bool From<T>(DateTime dt, out T value)
        {
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object result = target == typeof(DateTime) ? dt
                : target == typeof(DateTimeOffset) ? new DateTimeOffset(dt)
                : target == typeof(DateOnly) ? DateOnly.FromDateTime(dt)
                : target == typeof(TimeSpan) ? dt.TimeOfDay
                : target == typeof(TimeOnly) ? TimeOnly.FromDateTime(dt)
                : target == typeof(string) ? dt.ToString("s", Inv)
                : null;
            value = result is T t ? t : default;
            return result != null;
        }
    }
}
