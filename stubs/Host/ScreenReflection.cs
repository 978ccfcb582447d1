// Stands in for what Android's layouts and bindings read from a view model: its sections and rows,
// the text a row's cell shows, its simple state, and the commands its buttons are bound to — found
// here by reflection instead of through the layout files.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Core.ViewModels;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Host
{
    /// <summary>Reflection helpers shared by the screen printer and the command interpreter.</summary>
    public static class ScreenReflection
    {
        private static readonly string[] TextPropertyNames =
        {
            "Title", "MessageTitle", "Name", "Text", "Question", "QuestionText", "Header", "Label",
            "Description", "MessageContent", "Body", "Value", "LinkUrl", "PhoneNumber", "Id",
        };

        /// <summary>The table's rows by section, or for a list screen (no TableSource) the list the item command takes items from.</summary>
        public static IReadOnlyList<IReadOnlyList<object>> Sections(object viewModel)
        {
            var table = viewModel as BaseTableViewModel;
            if (table != null)
            {
                return TableSections(table)
                    .Select(s => (IReadOnlyList<object>)(s.Rows ?? Enumerable.Empty<ITableRow>()).Cast<object>().ToList())
                    .ToList();
            }

            var list = ItemList(viewModel);
            return list == null
                ? new List<IReadOnlyList<object>>()
                : new List<IReadOnlyList<object>> { list.Cast<object>().ToList() };
        }

        public static IReadOnlyList<ITableSection> TableSections(BaseTableViewModel viewModel)
        {
            var sections = viewModel.TableSource.Sections;
            return sections == null ? new List<ITableSection>() : sections.ToList();
        }

        /// <summary>The screen's public TableSource properties other than TableSource (e.g. SearchResults), by name.</summary>
        public static IEnumerable<KeyValuePair<string, TableSource>> OtherTables(BaseTableViewModel viewModel)
        {
            return viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType == typeof(TableSource) && p.Name != "TableSource")
                .Select(p => new KeyValuePair<string, TableSource>(p.Name, (TableSource)Get(viewModel, p)));
        }

        /// <summary>For a view model without a table: the public list whose items its ItemSelectedCommand takes.</summary>
        public static IEnumerable ItemList(object viewModel)
        {
            var itemType = CommandParameterType(viewModel.GetType().GetProperty("ItemSelectedCommand"));
            if (itemType == null)
            {
                return null;
            }
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.PropertyType == typeof(string))
                {
                    continue;
                }
                var enumerable = property.PropertyType.GetInterfaces().Concat(new[] { property.PropertyType })
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                if (enumerable != null && itemType.IsAssignableFrom(enumerable.GetGenericArguments()[0]))
                {
                    return Get(viewModel, property) as IEnumerable;
                }
            }
            return null;
        }

        /// <summary>T of a property typed MvxCommand&lt;T&gt; (or deriving from it); null otherwise.</summary>
        public static Type CommandParameterType(PropertyInfo property)
        {
            if (property == null)
            {
                return null;
            }
            for (var type = property.PropertyType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MvxCommand<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            return null;
        }

        /// <summary>The names of the public ICommand properties.</summary>
        public static IEnumerable<string> CommandNames(object target)
        {
            return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && typeof(ICommand).IsAssignableFrom(p.PropertyType))
                .Select(p => p.Name)
                .Distinct();
        }

        /// <summary>The public ICommand property of that name (ignoring case), or null.</summary>
        public static PropertyInfo CommandProperty(object target, string name)
        {
            return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.GetIndexParameters().Length == 0
                    && typeof(ICommand).IsAssignableFrom(p.PropertyType)
                    && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A public settable property of that name (ignoring case), or null.</summary>
        public static PropertyInfo SettableProperty(object target, string name)
        {
            return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.GetIndexParameters().Length == 0
                    && p.SetMethod != null && p.SetMethod.IsPublic
                    && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The model of an ITableModelRow&lt;T&gt;, else null.</summary>
        public static object RowModel(object row)
        {
            if (row == null)
            {
                return null;
            }
            var modelRow = row.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ITableModelRow<>));
            return modelRow == null ? null : Get(row, modelRow.GetProperty("Model"));
        }

        /// <summary>The text a cell would show for the object: a string, a simple value, or its first title-like text.</summary>
        public static string Text(object value)
        {
            if (value == null)
            {
                return null;
            }
            var text = value as string;
            if (text != null)
            {
                return text;
            }
            if (IsSimple(value.GetType()))
            {
                return Format(value);
            }
            foreach (var name in TextPropertyNames)
            {
                var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var found = Get(value, property);
                if (found != null && IsSimple(found.GetType()) && Format(found).Length > 0)
                {
                    return Format(found);
                }
            }
            // A search result shows its category's title.
            var category = value.GetType().GetProperty("Category", BindingFlags.Public | BindingFlags.Instance);
            if (category != null && !IsSimple(category.PropertyType))
            {
                return Text(Get(value, category));
            }
            var field = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(f => TextPropertyNames.Contains(f.Name) && f.FieldType == typeof(string) && f.GetValue(value) != null);
            return field != null ? (string)field.GetValue(value) : null;
        }

        /// <summary>
        /// "Name=value" for the object's readable simple public properties declared outside the
        /// MvvmCross stand-in and the tables library, and an input row's Input (so Checked, Input, Date... but not Enabled or Id).
        /// Null and empty values are left out; stopAt leaves out properties declared on that type and its bases.
        /// </summary>
        public static IEnumerable<string> SimpleState(object target, Type stopAt = null)
        {
            var skipped = new HashSet<Type>();
            for (var type = stopAt; type != null; type = type.BaseType)
            {
                skipped.Add(type);
            }
            var tablesAssembly = typeof(TableRow).Assembly;
            var mvxAssembly = typeof(MvxViewModel).Assembly;
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var declaring = property.DeclaringType;
                // A model the screen binds (e.g. the quiz's current question) shows its text.
                var isModel = property.PropertyType.Assembly == typeof(RENSARIX.Common.Models.Quiz).Assembly && property.PropertyType.IsClass;
                if (property.GetIndexParameters().Length > 0 || property.GetMethod == null
                    || !(IsSimple(property.PropertyType) || isModel) || skipped.Contains(declaring)
                    || (declaring.Assembly == tablesAssembly && property.Name != "Input") || declaring.Assembly == mvxAssembly)
                {
                    continue;
                }
                var value = isModel ? Text(Get(target, property)) : Get(target, property);
                if (value == null || (value is string && ((string)value).Length == 0))
                {
                    continue;
                }
                yield return property.Name + "=" + Short(Format(value), isModel ? 120 : 40, quote: value is string);
            }
        }

        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>Converts typed text to the type: string, bool, numbers, enums, DateTime (and their nullable forms; "null" gives null).</summary>
        public static object Convert(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(text) || text == "null")
                {
                    return null;
                }
                type = underlying;
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(DateTime))
            {
                return text == "now" ? DateTime.Now : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            }
            if (type == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public static string Short(string text, int length, bool quote = true)
        {
            if (text == null)
            {
                return string.Empty;
            }
            text = text.Replace("\r", " ").Replace("\n", " ");
            if (text.Length > length)
            {
                text = text.Substring(0, length - 1) + "…";
            }
            return quote ? "\"" + text + "\"" : text;
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static object Get(object target, PropertyInfo property)
        {
            try
            {
                return property.GetValue(target);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
