// Stand-in for Syncfusion Blazor: small helpers shared by the stand-in's components (reflection
// over data items, value conversion, class joining). Not part of the callers' surface.
using System.Globalization;
using System.Reflection;

namespace Syncfusion.Blazor
{
    internal static class SfUtil
    {
        /// <summary>Reads a named property (or field) of an item; with no name, the item itself.</summary>
        public static object Field(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return item;
            if (item is IDictionary<string, object> dict) return dict.TryGetValue(name, out var v) ? v : null;
            var t = item.GetType();
            var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(item);
            var f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return f?.GetValue(item);
        }

        public static string Text(object value) => value switch
        {
            null => "",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        /// <summary>Converts a value (item, field value, enum name, text) to T; false if it can't.</summary>
        public static bool TryConvert<T>(object value, out T result)
        {
            result = default;
            if (value == null) return default(T) == null;
            if (value is T t) { result = t; return true; }
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                object converted;
                if (target.IsEnum)
                {
                    if (value is string s)
                    {
                        if (!Enum.TryParse(target, s, true, out converted)) return false;
                    }
                    else converted = Enum.ToObject(target, value);
                }
                else if (target == typeof(string)) converted = Text(value);
                else if (target == typeof(Guid)) converted = Guid.Parse(Text(value));
                else if (target == typeof(TimeSpan)) converted = TimeSpan.Parse(Text(value), CultureInfo.InvariantCulture);
                else if (value is string s2 && string.IsNullOrEmpty(s2) && default(T) == null) { result = default; return true; }
                else converted = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                result = (T)converted;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Non-generic conversion (see TryConvert); the default of the type if it fails.</summary>
        public static object ConvertTo(object value, Type type)
        {
            var m = typeof(SfUtil).GetMethod(nameof(TryConvert)).MakeGenericMethod(type);
            var args = new object[] { value, null };
            m.Invoke(null, args);
            return args[1];
        }

        public static string Css(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
    }
}
