/*
 * Collects comparison strings as they are added and joins them with AND into a WHERE clause read
 * from ConditionStr.
 */
using System.Collections.Generic;
using System.Globalization;

namespace CydeDex.utility
{
    /// <summary>
    /// 查询条件，生成完整的 WHERE 子句
    /// </summary>
    public class SearchCondition
    {
        private readonly List<string> _conditions = new List<string>();

        /// <summary>
        /// 添加一个条件（各条件以 AND 连接）
        /// </summary>
        /// <param name="field">字段名，原样写入</param>
        /// <param name="value">值：文本加引号，Integer 须为整数</param>
        /// <param name="type">比较方式</param>
        public void AddCondition(string field, string value, OperateType type)
        {
            switch (type)
            {
                case OperateType.Integer:
                    // Parsing and reformatting means only an optional sign and digits reach the
                    // SQL; "12a" throws FormatException and adds nothing.
                    _conditions.Add(field + "=" + long.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    break;
                case OperateType.大于:
                    _conditions.Add(field + ">" + Quote(value));
                    break;
                case OperateType.等于:
                case OperateType.Equal:
                    _conditions.Add(field + "=" + Quote(value));
                    // Other OperateType values fall through the switch and add no condition at
                    // all.
                    break;
            }
        }

        /// <summary>
        /// 完整的 WHERE 子句（" WHERE a AND b"）；无条件时为 ""
        /// </summary>
        public string ConditionStr
        {
            // The leading space lets the clause be appended straight after a table name, e.g. "
            // WHERE a=1 AND b>'x'".
            get { return _conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", _conditions); }
        }

        private static string Quote(string value)
        {
            // Doubling quotes turns O'Neil into 'O''Neil'; null becomes ''.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }
    }
}
