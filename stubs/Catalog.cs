// Part of the stand-in for SQL Server: one in-memory SQLite database per catalog, the rewriting of the
// T-SQL that SQLite lacks, statement execution and the SQL Server column types of the results.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace CydeDex.Stubs
{
    internal class Column
    {
        public string Name;
        public TdsType Type;
        public bool Identity;
    }

    /// <summary>
    /// What one statement gave: a result set (Columns not null), or the rows it affected with its DONE CurCmd
    /// (0 = no count).
    /// </summary>
    internal class StatementResult
    {
        public List<Column> Columns;
        public readonly List<object[]> Rows = new List<object[]>();
        public int Affected;
        public int CurCmd;
    }

    /// <summary>
    /// An error that goes to the client as a SQL Server ERROR token with this number.
    /// </summary>
    internal class SqlServerError : Exception
    {
        public readonly int Number;

        public SqlServerError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>
    /// One catalog: a SQLite in-memory database made from schema.sql, and the lock its requests and transactions hold.
    /// </summary>
    internal class Catalog
    {
        public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        private readonly SqliteConnection _db;
        private readonly Dictionary<string, List<(string Name, string Type, bool Identity)>> _tables =
            new Dictionary<string, List<(string, string, bool)>>(StringComparer.OrdinalIgnoreCase);

        public Catalog()
        {
            _db = new SqliteConnection("Data Source=:memory:");
            _db.Open();
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
            foreach (string stmt in Sql.Split(Sql.TranslateSchema(schema)))
                Execute(Sql.RewriteTop(stmt));
        }

        public void Execute(string sql)
        {
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs batch or procedure text statement by statement, handing each outcome to onResult.
        /// SET @Name = expr stores SELECT expr in vars; any other SET (a session option) is ignored.
        /// </summary>
        public void RunText(string text, Dictionary<string, object> vars, Action<StatementResult> onResult)
        {
            foreach (string stmt in Sql.Split(Sql.Translate(text)))
            {
                Match set = Regex.Match(stmt, @"^SET\s+@(\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (set.Success)
                {
                    List<object[]> rows = Run("SELECT " + set.Groups[2].Value, vars).Rows;
                    vars[set.Groups[1].Value] = rows.Count == 0 || rows[0][0] is DBNull ? null : rows[0][0];
                }
                else if (!Regex.IsMatch(stmt, @"^SET\s", RegexOptions.IgnoreCase))
                {
                    onResult(Run(stmt, vars));
                }
            }
        }

        /// <summary>Runs one translated statement with the variables bound by name (a missing one binds NULL).</summary>
        public StatementResult Run(string stmt, Dictionary<string, object> vars)
        {
            stmt = Sql.RewriteTop(stmt);
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = stmt;
                foreach (string name in Sql.ParameterNames(stmt))
                    cmd.Parameters.AddWithValue(name, Values.ToSqlite(vars.TryGetValue(name.Substring(1), out object v) ? v : null));
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (r.FieldCount == 0)
                    {
                        string verb = Regex.Match(stmt, @"^\w+").Value.ToUpperInvariant();
                        if (verb == "WITH") // the statement its common table expressions lead into: the first verb outside parentheses
                            verb = Regex.Match(Regex.Replace(stmt, @"\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)", ""), @"\b(INSERT|UPDATE|DELETE|SELECT)\b", RegexOptions.IgnoreCase).Value.ToUpperInvariant();
                        int curCmd = verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0;
                        return new StatementResult { Affected = r.RecordsAffected, CurCmd = curCmd };
                    }
                    return Read(r);
                }
            }
        }

        /// <summary>
        /// Reads all rows; a column taken straight from a table gets its declared type, any other is typed from its
        /// values: all in the stored date form → DATETIME, all integers → INT (BIGINT past int's range),
        /// any real → DECIMAL(38,4), else (or all NULL) → NVARCHAR.
        /// </summary>
        private StatementResult Read(SqliteDataReader r)
        {
            var rs = new StatementResult { Columns = new List<Column>(), CurCmd = 0xC1 };
            DataTable schema = r.GetSchemaTable();
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                    row[i] = r.GetValue(i);
                rs.Rows.Add(row);
            }
            for (int i = 0; i < r.FieldCount; i++)
            {
                var origin = (schema.Rows[i]["BaseTableName"] as string, schema.Rows[i]["BaseColumnName"] as string);
                var declared = origin.Item1 == null || origin.Item2 == null ? default
                    : TableInfo(origin.Item1).FirstOrDefault(c => c.Name.Equals(origin.Item2, StringComparison.OrdinalIgnoreCase));
                rs.Columns.Add(new Column
                {
                    Name = r.GetName(i),
                    Type = declared.Type != null ? DeclaredType(declared.Type) : InferType(rs.Rows, i),
                    Identity = declared.Identity
                });
            }
            return rs;
        }

        private static TdsType DeclaredType(string declared)
        {
            string d = declared.ToUpperInvariant();
            if (d.Contains("BIGINT"))
                return TdsType.BigInt;
            if (d.Contains("INT"))
                return TdsType.Int;
            if (d.StartsWith("BIT"))
                return TdsType.Bit;
            if (d.Contains("DEC") || d.Contains("NUMERIC"))
            {
                Match m = Regex.Match(d, @"\((\d+)\s*(?:,\s*(\d+))?\)");
                return m.Success ? TdsType.Decimal(int.Parse(m.Groups[1].Value), m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0) : TdsType.Decimal(18, 0);
            }
            if (d.Contains("MONEY"))
                return TdsType.Decimal(19, 4);
            if (d.Contains("FLOAT") || d.Contains("REAL") || d.Contains("DOUB"))
                return TdsType.Float;
            if (d.Contains("DATE") || d.Contains("TIME"))
                return TdsType.DateTime;
            return TdsType.Text;
        }

        private static TdsType InferType(List<object[]> rows, int i)
        {
            var values = rows.Select(row => row[i]).Where(v => !(v is DBNull)).ToList();
            if (values.Count > 0 && values.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")))
                return TdsType.DateTime;
            if (values.Count == 0 || values.Any(v => !(v is long) && !(v is double)))
                return TdsType.Text;
            if (values.Any(v => v is double))
                return TdsType.Decimal(38, 4);
            return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? TdsType.Int : TdsType.BigInt;
        }

        /// <summary>A table's columns with their declared types; the INTEGER PRIMARY KEY column is its identity.</summary>
        private List<(string Name, string Type, bool Identity)> TableInfo(string table)
        {
            if (_tables.TryGetValue(table, out var columns))
                return columns;
            columns = new List<(string, string, bool)>();
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type, pk FROM pragma_table_info(@t)";
                cmd.Parameters.AddWithValue("@t", table);
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                        columns.Add((r.GetString(0), r.GetString(1), r.GetInt64(2) == 1 && r.GetString(1).Equals("INTEGER", StringComparison.OrdinalIgnoreCase)));
                }
            }
            if (columns.Count > 0)
                _tables[table] = columns;
            return columns;
        }

        /// <summary>The result sets SqlBulkCopy asks for first: @@trancount, the table's columns, their collations.</summary>
        public List<StatementResult> BulkMetadata(string table, bool inTransaction)
        {
            var tranCount = new StatementResult { Columns = new List<Column>() };
            tranCount.Columns.Add(new Column { Name = "", Type = TdsType.Int });
            tranCount.Rows.Add(new object[] { inTransaction ? 1L : 0L });
            StatementResult columns = Run("SELECT * FROM " + table + " LIMIT 0", new Dictionary<string, object>());
            var collations = new StatementResult { Columns = new List<Column>() };
            foreach (string name in new[] { "colid", "name", "tds_collation", "collation_name" })
                collations.Columns.Add(new Column { Name = name, Type = name == "colid" ? TdsType.Int : TdsType.Text });
            for (int i = 0; i < columns.Columns.Count; i++)
                collations.Rows.Add(new object[] { (long)i + 1, columns.Columns[i].Name, null, null });
            return new List<StatementResult> { tranCount, columns, collations };
        }
    }

    /// <summary>
    /// Rewrites the T-SQL that SQLite lacks and splits text into statements.
    /// </summary>
    internal static class Sql
    {
        private const RegexOptions CI = RegexOptions.IgnoreCase;

        /// <summary>
        /// dbo. prefixes → none; "…)SELECT @@IDENTITY" → "…);SELECT last_insert_rowid()";
        /// GETDATE() → local time in the stored form; a literal 'M/d/yyyy H:mm:ss' → the stored form.
        /// </summary>
        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\[?\bdbo\]?\.", "", CI);
            sql = Regex.Replace(sql, @"\)\s*SELECT\s+@@IDENTITY", ");SELECT @@IDENTITY", CI);
            sql = Regex.Replace(sql, "@@IDENTITY", "last_insert_rowid()", CI);
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", CI);
            return Regex.Replace(sql, @"'([^']*)'", m => "'" + (StoredDate(m.Groups[1].Value) ?? m.Groups[1].Value) + "'");
        }

        /// <summary>Schema text: also "INT IDENTITY(1,1) PRIMARY KEY" → "INTEGER PRIMARY KEY AUTOINCREMENT" and "(MAX)" → none.</summary>
        public static string TranslateSchema(string sql)
        {
            sql = Regex.Replace(sql, @"\b(BIG)?INT\s+(NOT\s+NULL\s+)?IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY",
                "INTEGER PRIMARY KEY AUTOINCREMENT", CI);
            sql = Regex.Replace(sql, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "", CI);
            sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", CI);
            return Translate(sql);
        }

        /// <summary>'M/d/yyyy H:mm:ss' (DateTime.ToString() in the invariant culture) in the stored form, else null.</summary>
        public static string StoredDate(string s)
        {
            if (!Regex.IsMatch(s, @"^\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2}(\.\d+)?)?)?$"))
                return null;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)
                ? dt.ToString(Values.DateFormat, CultureInfo.InvariantCulture) : null;
        }

        /// <summary>Splits at ';' outside quotes, brackets and comments; drops leading comments and empty statements.</summary>
        public static List<string> Split(string sql)
        {
            var list = new List<string>();
            int start = 0;
            for (int i = 0; i <= sql.Length; i++)
            {
                if (i == sql.Length || sql[i] == ';')
                {
                    string stmt = Regex.Replace(sql.Substring(start, i - start), @"^(\s+|--[^\n]*|/\*.*?\*/)*", "", RegexOptions.Singleline).TrimEnd();
                    if (stmt != "")
                        list.Add(stmt);
                    start = i + 1;
                    continue;
                }
                char c = sql[i];
                int j = i;
                if (c == '\'' || c == '"' || c == '[')
                    j = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                    j = sql.IndexOf('\n', i);
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                    j = sql.IndexOf("*/", i + 2) is int k && k >= 0 ? k + 1 : -1;
                i = j < 0 ? sql.Length - 1 : j;
            }
            return list;
        }

        /// <summary>The distinct @names of a statement, outside string literals.</summary>
        public static IEnumerable<string> ParameterNames(string stmt)
        {
            return Regex.Matches(Regex.Replace(stmt, @"'[^']*'", "''"), @"(?<![@\w])@\w+").Select(m => m.Value).Distinct();
        }

        /// <summary>
        /// SELECT TOP n … → SELECT … LIMIT n, the LIMIT put at the end of that SELECT (the closing parenthesis,
        /// a UNION or the end); a SELECT that is part of a UNION is wrapped as SELECT * FROM (… LIMIT n).
        /// </summary>
        public static string RewriteTop(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?\s+", CI)).Success)
            {
                int bodyStart = m.Index + m.Length, end = ScopeEnd(s, bodyStart);
                string body = "SELECT " + m.Groups[1].Value + s.Substring(bodyStart, end - bodyStart).TrimEnd() + " LIMIT " + m.Groups[2].Value;
                if (Regex.IsMatch(s.Substring(0, m.Index), @"\bUNION(\s+ALL)?\s*$", CI) || Regex.IsMatch(s.Substring(end), @"^UNION\b", CI))
                    body = "SELECT * FROM (" + body + ")";
                s = s.Substring(0, m.Index) + body + (end < s.Length && s[end] != ')' ? " " : "") + s.Substring(end);
            }
            return s;
        }

        private static int ScopeEnd(string s, int i)
        {
            int depth = 0;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'')
                {
                    i = s.IndexOf('\'', i + 1);
                    if (i < 0)
                        return s.Length;
                }
                else if (c == '(')
                    depth++;
                else if (c == ')' && depth-- == 0)
                    return i;
                else if (depth == 0 && string.Compare(s, i, "UNION", 0, 5, StringComparison.OrdinalIgnoreCase) == 0
                    && (i == 0 || !char.IsLetterOrDigit(s[i - 1])) && (i + 5 == s.Length || !char.IsLetterOrDigit(s[i + 5])))
                    return i;
            }
            return s.Length;
        }
    }
}
