using System;

namespace App.Printing
{
    /// <summary>
    /// Extension methods for enumeration values.
    /// </summary>
    internal static class EnumExtensions
    {
        /// <summary>
        /// Determines whether the specified value is defined in its enumeration.
        /// </summary>
        public static bool IsDefined<TEnum>(this TEnum value) where TEnum : struct, IConvertible
        {
            // The struct, IConvertible constraint also admits types like int, so callers are not
            // limited to enums.
            return EnumConverter<TEnum>.IsDefinedValue(value);
        }
    }
}
