// A small stand-in for MvvmCross written for this project: turning simple values into navigation
// parameters (strings) and back.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// Simple values are strings, numbers, bool, char, enums, DateTime, DateTimeOffset, TimeSpan,
    /// Guid and their nullable forms. They are written with the invariant culture, dates as "o".
    /// </summary>
    internal static class MvxSimpleValues
    {
        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type == typeof(decimal)
                || type == typeof(DateTime)
                || type == typeof(DateTimeOffset)
                || type == typeof(TimeSpan)
                || type == typeof(Guid);
        }

        public static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture);
            }
            var formattable = value as IFormattable;
            if (formattable != null && !value.GetType().IsEnum)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        /// <summary>Converts text to the type; null, unparseable text or a null value type give the type's default.</summary>
        public static object FromText(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (text == null || (underlying != null && text.Length == 0))
            {
                return DefaultOf(type);
            }

            var target = underlying ?? type;
            try
            {
                if (target == typeof(string))
                {
                    return text;
                }
                if (target.IsEnum)
                {
                    return Enum.Parse(target, text, true);
                }
                if (target == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                if (target == typeof(DateTimeOffset))
                {
                    return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                if (target == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                if (target == typeof(Guid))
                {
                    return Guid.Parse(text);
                }
                return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException)
            {
                return DefaultOf(type);
            }
        }

        /// <summary>The object's readable simple public properties with a non-null value, as text.</summary>
        public static IDictionary<string, string> PropertiesToText(object source)
        {
            var values = new Dictionary<string, string>();
            foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                {
                    continue;
                }
                var value = property.GetValue(source);
                if (value != null)
                {
                    values[property.Name] = ToText(value);
                }
            }
            return values;
        }

        /// <summary>
        /// A new instance of the type (parameterless constructor) with its settable simple public
        /// properties filled from the values whose key matches the name, ignoring case.
        /// Returns null if the type cannot be built that way.
        /// </summary>
        public static object BuildFromText(Type type, IDictionary<string, string> values)
        {
            if (type.IsAbstract || type.IsInterface || (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null))
            {
                return null;
            }

            var instance = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.SetMethod == null || !property.SetMethod.IsPublic
                    || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                {
                    continue;
                }
                string text;
                if (TryGetIgnoreCase(values, property.Name, out text))
                {
                    property.SetValue(instance, FromText(text, property.PropertyType));
                }
            }
            return instance;
        }

        public static bool TryGetIgnoreCase(IDictionary<string, string> values, string key, out string value)
        {
            if (values.TryGetValue(key, out value))
            {
                return true;
            }
            foreach (var pair in values)
            {
                if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    value = pair.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        public static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
