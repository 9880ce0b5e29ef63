// Part of the stand-in for SQL Server: runs stored procedures.
// proc_Pagination is done here from its parameters. Any other procedure is the file procedures/<name>.sql
// (name matched case-insensitively, schema prefix dropped), run by these rules:
// - statements are separated by ';' outside quotes and comments;
// - SET @Name = <expression> evaluates SELECT <expression> with the current bindings and stores the value as
//   variable / output parameter @Name; any other SET statement (a session option) is ignored;
// - every other statement runs on SQLite with the call's parameters and the variables bound by name (@Name,
//   case-insensitive; a name with no value binds NULL); each statement that returns columns gives one result set,
//   even with no rows; values keep the type the client sent them in: the library sends most as strings, which
//   SQLite compares with a number literal as text ('0' <= 0 is false), so CAST such a parameter where no column's
//   affinity converts it;
// - the text gets the same rewriting as batches (dbo., TOP n, @@IDENTITY, GETDATE(), 'M/d/yyyy …' dates);
// - the whole procedure runs under the catalog lock inside a SAVEPOINT that is rolled back if a statement fails
//   (the error then goes back to the caller);
// - each output parameter comes back with the final value of the variable of its name (NULL if none was set).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CydeDex.Stubs
{
    internal static class Procedures
    {
        public static void Run(Catalog catalog, string name, Dictionary<string, object> vars, Action<StatementResult> onResult)
        {
            name = name.Replace("[", "").Replace("]", "");
            name = name.Substring(name.LastIndexOf('.') + 1);
            if (name.Equals("proc_Pagination", StringComparison.OrdinalIgnoreCase))
            {
                Pagination(catalog, vars, onResult);
                return;
            }
            string dir = Path.Combine(AppContext.BaseDirectory, "procedures");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.sql")
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)) : null;
            if (file == null)
                throw new SqlServerError(2812, "Could not find stored procedure '" + name + "'.");
            catalog.Execute("SAVEPOINT proc");
            try
            {
                catalog.RunText(File.ReadAllText(file), vars, onResult);
            }
            catch
            {
                catalog.Execute("ROLLBACK TO proc");
                catalog.Execute("RELEASE proc");
                throw;
            }
            catalog.Execute("RELEASE proc");
        }

        /// <summary>
        /// @fields of @tableName @sqlWhere ordered by @orderField (@orderType 1 = DESC), page @pageIndex (from 1) of
        /// @pageSize rows; sets @totalRows and @totalPages (rounded up).
        /// </summary>
        private static void Pagination(Catalog catalog, Dictionary<string, object> vars, Action<StatementResult> onResult)
        {
            string table = Values.ToText(vars["tableName"]), where = vars["sqlWhere"] == null ? "" : Values.ToText(vars["sqlWhere"]);
            string order = Values.ToText(vars["orderField"]) + (Values.ToInt64(vars["orderType"]) == 1 ? " DESC" : " ASC");
            long index = Values.ToInt64(vars["pageIndex"]), size = Values.ToInt64(vars["pageSize"]);
            var none = new Dictionary<string, object>();
            long total = Values.ToInt64(catalog.Run(Sql.Translate("SELECT count(*) FROM " + table + " " + where), none).Rows[0][0]);
            onResult(catalog.Run(Sql.Translate(string.Format("SELECT {0} FROM {1} {2} ORDER BY {3} LIMIT {4} OFFSET {5}",
                Values.ToText(vars["fields"]), table, where, order, size, (index - 1) * size)), none));
            vars["totalRows"] = total;
            vars["totalPages"] = (total + size - 1) / size;
        }
    }
}
