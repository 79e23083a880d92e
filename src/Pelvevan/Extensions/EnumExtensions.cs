using System;
using System.ComponentModel;
using System.Reflection;

namespace Pelvevan.Extensions;

/// <summary>
/// Helpers for enum values.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// The text of the value's [Description] attribute, or the value's name if it has none.
    /// </summary>
    public static string GetEnumDescription(this Enum value)
    {
        if (value == null) return string.Empty;
        var name = value.ToString();
        var field = value.GetType().GetField(name);
        var description = field?.GetCustomAttribute<DescriptionAttribute>();
        return description?.Description ?? name;
    }
}
