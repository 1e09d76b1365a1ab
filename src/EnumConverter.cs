using System;
using Custom.RaldeRioAPI;

namespace App.Printing
{
    /// <summary>
    /// General methods for converting and validating enumeration values.
    /// </summary>
    internal static class EnumConverter<TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Ensures the type argument is an enumeration.
        /// </summary>
        static EnumConverter()
        {
            // The constraint cannot require an enum, so a struct such as int compiles and fails
            // here. The first use throws TypeInitializationException, and every later use of that
            // closed type throws again.
            if (!typeof(TEnum).IsEnum)
            {
                throw new Exception(typeof(TEnum).Name + RaldeRioDevice.DecodeString(59167293, 24, 8, 23));
            }
        }

        /// <summary>
        /// Gets the specified enumeration member as the enumeration type.
        /// </summary>
        /// <param name="value">The enumeration to evaluate.</param>
        /// <returns>Returns a enumeration member assigned to the specified value.</returns>
        public static TEnum ConvertFrom(object value)
        {
            // IsDefined throws ArgumentException when the value's type is neither TEnum nor its
            // underlying type, e.g. a boxed int for a byte-based enum.
            if (!Enum.IsDefined(typeof(TEnum), value))
            {
                throw new InvalidCastException(string.Concat(value, RaldeRioDevice.DecodeString(59167321, 9, 4, 7), typeof(TEnum).Name));
            }
            return (TEnum)value;
        }

        /// <summary>
        /// Gets the specified string as the enumeration object.
        /// </summary>
        /// <param name="value">The enumeration to evaluate.</param>
        /// <returns>Returns a enumeration member assigned to the specified value.</returns>
        public static TEnum Parse(string value)
        {
            // Enum.Parse also accepts numbers such as "42" and comma lists of names, so it can
            // return a value with no member; hence the check below. A null string throws
            // ArgumentNullException.
            TEnum result = (TEnum)Enum.Parse(typeof(TEnum), value);
            if (!result.IsDefined())
            {
                throw new ArgumentException(String.Format(COMPort.Decoder.DecodeString(1269567240, 8, typeof(PrinterApi.UintByteUintCall), 15), 
                    value, typeof(TEnum).Name));
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified value is defined in the enumeration.
        /// </summary>
        /// <param name="value">The enumeration instance.</param>
        /// <returns>Returns true if the value is defined; otherwise, returns false.</returns>
        public static bool IsDefinedValue(TEnum value)
        {
            // A combination of flags that no single member names counts as undefined here.
            bool result = Enum.IsDefined(typeof(TEnum), value);
            return result;
        }
    }
}
