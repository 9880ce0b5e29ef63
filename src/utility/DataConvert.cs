/*
 * Lenient converters that turn database or loose values into int, long, decimal, DateTime or
 * string, returning a default instead of throwing. The numeric ones all go through TryGetNumber to
 * a decimal, then round and range-check it. ToModelInfoOf builds a model from a DataRow by
 * matching column names to property names.
 */
using System;
using System.Data;
using System.Reflection;

namespace CydeDex.utility
{
    /// <summary>
    /// 数据类型转换：null、DBNull 或无法转换时返回默认值
    /// </summary>
    public static class DataConvert
    {
        /// <summary>
        /// 转为 int，失败返回 0
        /// </summary>
        public static int ToInt32(this object value)
        {
            // Only this overload and the one-argument ToDecimal are extension methods; the
            // two-argument and long overloads must be called statically.
            return ToInt32(value, 0);
        }

        /// <summary>
        /// 转为 int，失败返回默认值；带小数时四舍六入五成双
        /// </summary>
        public static int ToInt32(object value, int defaultValue)
        {
            decimal number;
            if (!TryGetNumber(value, out number))
                return defaultValue;
            // decimal.Round rounds halves to even: 2.5 becomes 2, 3.5 becomes 4 and 2.6 becomes 3.
            number = decimal.Round(number);
            // Out-of-range values return the default rather than overflow: "3000000000" gives 0
            // from ToInt32(value).
            return number >= int.MinValue && number <= int.MaxValue ? (int)number : defaultValue;
        }

        /// <summary>
        /// 转为 long，失败返回 0
        /// </summary>
        public static long ToInt64(object value)
        {
            return ToInt64(value, 0);
        }

        /// <summary>
        /// 转为 long，失败返回默认值；带小数时四舍六入五成双
        /// </summary>
        public static long ToInt64(object value, long defaultValue)
        {
            decimal number;
            if (!TryGetNumber(value, out number))
                return defaultValue;
            number = decimal.Round(number);
            // Same rounding and range rule as ToInt32, but against the long limits.
            return number >= long.MinValue && number <= long.MaxValue ? (long)number : defaultValue;
        }

        /// <summary>
        /// 转为 decimal，失败返回 0
        /// </summary>
        public static decimal ToDecimal(this object value)
        {
            return ToDecimal(value, 0);
        }

        /// <summary>
        /// 转为 decimal，失败返回默认值
        /// </summary>
        public static decimal ToDecimal(object value, decimal defaultValue)
        {
            decimal number;
            return TryGetNumber(value, out number) ? number : defaultValue;
        }

        /// <summary>
        /// 转为 DateTime，失败返回 DateTime.MinValue
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            DateTime result;
            if (value == null || value is DBNull)
                return DateTime.MinValue;
            // Strings are parsed with the current culture; unparseable text gives MinValue.
            if (value is string)
                return DateTime.TryParse((string)value, out result) ? result : DateTime.MinValue;
            try
            {
                // Other types go through Convert: a DateTime passes through, while an int throws
                // InvalidCastException, which the catch turns into MinValue.
                return Convert.ToDateTime(value);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 转为 string，null 或 DBNull 返回 ""
        /// </summary>
        public static string ToString(object value)
        {
            return ToString(value, "");
        }

        /// <summary>
        /// 转为 string，null 或 DBNull 返回默认值
        /// </summary>
        public static string ToString(object value, string defaultValue)
        {
            // Anything that is not null or DBNull uses its own ToString, so numbers and dates are
            // formatted with the current culture.
            return value == null || value is DBNull ? defaultValue : value.ToString();
        }

        /// <summary>
        /// 按同名列填充新建实体的可写公共属性，跳过 DBNull 和类型不符的值
        /// </summary>
        public static T ToModelInfoOf<T>(this DataRow row) where T : new()
        {
            T model = new T();
            foreach (PropertyInfo pi in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Read-only properties, indexers and properties with no same-named column are
                // skipped, so they keep their constructor values.
                if (pi.GetSetMethod() == null || pi.GetIndexParameters().Length > 0 || !row.Table.Columns.Contains(pi.Name))
                    continue;
                object value = row[pi.Name];
                // A Nullable<int> property is matched against int, so an int column can fill it.
                Type type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                // No conversion is done: DBNull fails this test, and so does an Int64 value for an
                // int property, leaving the property at its default.
                if (type.IsInstanceOfType(value))
                    pi.SetValue(model, value, null);
            }
            return model;
        }

        /// <summary>
        /// 取数值：文本按 decimal 解析，其他值用 Convert；null、DBNull 或无法转换返回 false
        /// </summary>
        private static bool TryGetNumber(object value, out decimal number)
        {
            // An out parameter must be assigned on every path, and 0 is the value on failure.
            number = 0;
            if (value == null || value is DBNull)
                return false;
            if (value is string)
                return decimal.TryParse((string)value, out number);
            try
            {
                // A bool true converts to 1, while a DateTime or a NaN double throws and is
                // caught, returning false.
                number = Convert.ToDecimal(value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
