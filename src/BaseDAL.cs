/*
 * Generic data access for one SQL Server table mapped to model type T. It builds INSERT, UPDATE,
 * DELETE and SELECT text from JSON objects, from the public properties of T, or from condition
 * fragments passed in by the caller, runs that text through SqlHelper, and maps rows back into T
 * or into JObject. _tableName is never assigned here, so a derived class must set it (and may
 * change _primaryKey, _sortField and _isDesc) before any call. Most methods take an optional
 * SqlTransaction: null runs on a new connection from _sqlCon, and a transaction from
 * CreateTransaction runs on that transaction's connection. The stored-procedure helpers add an
 * output @msg parameter and treat a non-empty value as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using CydeDex.utility;
using System.Configuration;
using CydeDex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeDex.DAL
{
    /// <summary>
    /// 逻辑层基类，用于特定逻辑的封装、常规sql语句的操作示例
    /// </summary>
    public class BaseDAL<T> where T : BaseModel, new()
    {
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        protected string _sqlCon = ConfigurationManager.ConnectionStrings["PSIDB"].ConnectionString;

        /// <summary>
        /// 表名
        /// </summary>
        protected string _tableName;

        /// <summary>
        /// 主键 
        /// </summary>
        protected string _primaryKey = "Id";

        /// <summary>
        /// 排序字段
        /// </summary>
        protected string _sortField = "Id";

        /// <summary>
        /// 降序排序
        /// </summary>
        protected bool _isDesc = true;

        #region 常规保存操作

        /// <summary>
        /// 保存一条记录
        /// </summary>
        /// <param name="jsonPara">参数数组</param>
        /// <returns></returns>
        public bool Insert(string jsonPara, SqlTransaction tran = null)
        {
            // Column names come straight from the JSON property names, and every value is sent as
            // its string form, so SQL Server converts types as it inserts. An object with no
            // properties returns false without touching the database.
            bool result = false;                       
            var para = JObject.Parse(jsonPara);
            if (para.Count == 0)
                return result;

            // The names array and the values array come from two separate passes over the same
            // JObject, which keeps property order, so index i in both arrays refers to the same
            // property.
            string[] propertyNames = para.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = para.Properties().Select(item => item.Value.ToString()).ToArray();
            List<string> paratemers = new List<string>();
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length];
            for (int i = 0; i < propertyNames.Length; i++)
            {
                // Example: {"Name":"a","Qty":3} gives the columns "Name,Qty", the placeholders
                // "@Name,@Qty" and the parameters @Name="a" and @Qty="3". A nested object or array
                // is sent as its JSON text.
                paratemers.Add(String.Format("@{0}", propertyNames[i]));
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }

            // The resulting text is INSERT INTO table (Name,Qty) VALUES (@Name,@Qty). The table
            // name is used as given, without a dbo. prefix.
            string sql = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", _tableName,
                 string.Join(",", propertyNames), string.Join(",", paratemers));
            // With no transaction, SqlHelper gets the connection string. With a transaction, the
            // insert runs on that transaction's connection and commits or rolls back with it.
            // Success means the returned count is above zero.
            if (tran == null)
                result = (SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, objParameters) > 0);
            else
                result = (SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, objParameters) > 0);

            return result;
        }

        /// <summary>
        /// 保存一条记录，返回创建的Id
        /// </summary>
        /// <param name="jsonPara">参数数组</param>
        /// <returns></returns>
        public object InsertRetIdentity(string jsonPara, SqlTransaction tran = null)
        {
            // result starts as a plain new object rather than null, so an empty JSON object
            // returns that object and not an id.
            object result = new object();

            var para = JObject.Parse(jsonPara);
            if (para.Count == 0)
                return result;

            string[] propertyNames = para.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = para.Properties().Select(item => item.Value.ToString()).ToArray();
            List<string> paratemers = new List<string>();
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length];
            for (int i = 0; i < propertyNames.Length; i++)
            {
                paratemers.Add(String.Format("@{0}", propertyNames[i]));
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }

            // SELECT @@IDENTITY runs in the same batch right after the INSERT, so the scalar
            // result is the identity produced on that connection. It arrives as a numeric value
            // that the caller must convert, for example with Convert.ToInt32.
            string sql = String.Format("INSERT INTO {0} ({1}) VALUES ({2})SELECT @@IDENTITY", _tableName,
                 string.Join(",", propertyNames), string.Join(",", paratemers));
            if (tran == null)
                result = SqlHelper.ExecuteScalar(_sqlCon, CommandType.Text, sql, objParameters);
            else
                result = SqlHelper.ExecuteScalar(tran, CommandType.Text, sql, objParameters);

            return result;
        }

        /// <summary>
        /// 保存一条记录
        /// </summary>
        /// <param name="obj">模型实例</param>
        /// <returns></returns>
        public bool Insert(T obj, SqlTransaction tran = null)
        {
            // Builds the insert from the public properties of the runtime type of obj, using
            // reflection, so column names must match property names exactly.
            bool result = false;
            Type type = obj.GetType();
            PropertyInfo[] properties = type.GetProperties();

            List<string> propertyNames = new List<string>();
            List<string> paratemers = new List<string>();
            List<SqlParameter> paraArray = new List<SqlParameter>();
            foreach (PropertyInfo pi in properties)
            {
                // A property named Id in any casing is always skipped so the database supplies its
                // value. This happens even when _primaryKey names another column.
                if (pi.Name.ToLower() == "id")
                {
                    continue;
                }

                // The property is fetched again by name, and its value is read from obj.
                PropertyInfo p = type.GetProperty(pi.Name);

                //属性值
                object value = p.GetValue(obj, null);

                //属性为空值
                if (value == null)
                {
                    // Null properties are left out of the column list, so those columns get their
                    // database default or NULL.
                    continue;
                }

                //Json数组则存储为字符串
                if (value.GetType() == typeof(JArray))
                {
                    // A JArray value is replaced by its JSON text so it can be sent as a string
                    // parameter.
                    value = value.ToString();
                }

                // The list names are swapped: propertyNames collects the "@Name" placeholders and
                // paratemers collects the bare column names. The format call below puts paratemers
                // in the column list and propertyNames in VALUES, so the statement still lines up.
                propertyNames.Add(String.Format("@{0}", pi.Name));
                paratemers.Add(String.Format("{0}", pi.Name));
                paraArray.Add(new SqlParameter("@" + pi.Name, value));                
            }

            // Example: a model with Id=5, Name="a" and Remark=null gives INSERT INTO table (Name)
            // VALUES (@Name).
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _tableName,
                 string.Join(",", paratemers), string.Join(",", propertyNames));
            // The transaction rule and the success test are the same as in the JSON overload.
            if (tran == null)
                result = (SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, paraArray.ToArray()) > 0);
            else
                result = (SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, paraArray.ToArray()) > 0);

            return result;
        }

        /// <summary>
        /// 保存一条记录,返回创建的Id
        /// </summary>
        /// <param name="obj">模型实例</param>
        /// <returns></returns>
        public object InsertRetIdentity(T obj, SqlTransaction tran = null)
        {
            // Combines the reflection mapping of Insert(T) with the @@IDENTITY batch of the JSON
            // InsertRetIdentity. The starting object is always replaced by the scalar result.
            object result = new object();
            Type type = obj.GetType();
            PropertyInfo[] properties = type.GetProperties();

            List<string> propertyNames = new List<string>();
            List<string> paratemers = new List<string>();
            List<SqlParameter> paraArray = new List<SqlParameter>();
            foreach (PropertyInfo pi in properties)
            {
                // Id in any casing is excluded so the identity column is generated by the
                // database, not sent.
                if (pi.Name.ToLower() == "id")
                {
                    continue;
                }

                PropertyInfo p = type.GetProperty(pi.Name);

                //属性值
                object value = p.GetValue(obj, null);

                //属性为空值
                if (value == null)
                {
                    // Null values are skipped, so those columns take their defaults.
                    continue;
                }

                //Json数组则存储为字符串
                if (value.GetType() == typeof(JArray))
                {
                    // A JArray is stored as its JSON text.
                    value = value.ToString();
                }

                // Here too propertyNames holds the placeholders and paratemers holds the column
                // names, matching the argument order of the format call below.
                propertyNames.Add(String.Format("@{0}", pi.Name));
                paratemers.Add(String.Format("{0}", pi.Name));
                paraArray.Add(new SqlParameter("@" + pi.Name, value));
            }

            // Returns the new identity for the inserted row, read in the same batch.
            string sql = String.Format("INSERT INTO {0} ({1}) VALUES ({2})SELECT @@IDENTITY", _tableName,
                 string.Join(",", paratemers), string.Join(",", propertyNames));
            if (tran == null)
                result = SqlHelper.ExecuteScalar(_sqlCon, CommandType.Text, sql, paraArray.ToArray());
            else
                result = SqlHelper.ExecuteScalar(tran, CommandType.Text, sql, paraArray.ToArray());

            return result;
        }

        /// <summary>
        /// 更新记录根据主键
        /// </summary>
        /// <param name="jsonPara">参数数组,需包含主键</param>
        /// <returns></returns>
        public bool Update(string jsonPara, SqlTransaction tran = null)
        {
            // At least two properties are required, the key plus one column to set. With fewer,
            // MyException is thrown instead of returning false.
            bool result = false;
            var para = JObject.Parse(jsonPara);
            if (para.Count < 2)
                throw new MyException("缺少参数");

            // An empty key value from GetValueExt is treated as missing and throws before any SQL
            // is built.
            string id = para.GetValueExt(_primaryKey);
            if (id == "")
                throw new MyException("缺少主键参数");

            // Every value is sent as a string, as in Insert.
            string[] propertyNames = para.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = para.Properties().Select(item => item.Value.ToString()).ToArray();
            List<string> paratemers = new List<string>();
            // objParameters is sized for all properties. The key is skipped in the loop and added
            // afterwards at index pCount, which fills exactly the last slot when the key appears
            // once. Example: {"Id":"7","Name":"x"} puts @Name at 0, pCount becomes 1, and @Id goes
            // into slot 1.
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length];
            int pCount = 0;
            for (int i = 0; i < propertyNames.Length; i++)
            {
                // The comparison ignores case, so "id" in the JSON matches a _primaryKey of "Id"
                // and is kept out of the SET list.
                if (propertyNames[i].ToLower() == _primaryKey.ToLower())
                    continue;
                // Each remaining property becomes "Col = @Col".
                paratemers.Add(String.Format("{0} = @{0}", propertyNames[i]));
                objParameters[pCount] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
                pCount++;
            }
            // The key parameter uses the casing of _primaryKey, which matches the WHERE clause
            // built below.
            objParameters[pCount] = new SqlParameter("@" + _primaryKey, id);

            // Example: UPDATE table SET Name = @Name WHERE Id = @Id.
            string sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @{2} ", _tableName, string.Join(",", paratemers), _primaryKey);
            // The result is true when at least one row matched the key.
            if (tran == null)
                result = (SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, objParameters) > 0);
            else
                result = (SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, objParameters) > 0);

            return result;
        }

        /// <summary>
        /// 更新记录根据Conditin
        /// </summary>
        /// <param name="jsonPara">参数数组</param>
        /// <returns></returns>
        public int UpdateByCondition(string jsonPara, string condition, SqlTransaction tran = null)
        {
            // Unlike Update, every JSON property is set and none is treated as a key. condition is
            // appended word for word after the SET list, so it must carry its own WHERE keyword,
            // and an empty condition updates every row. An empty JSON object returns 0 without a
            // database call.
            int result = 0;
            var para = JObject.Parse(jsonPara);
            if (para.Count < 1)
                return result;

            string[] propertyNames = para.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = para.Properties().Select(item => item.Value.ToString()).ToArray();
            List<string> paratemers = new List<string>();
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length];

            for (int i = 0; i < propertyNames.Length; i++)
            {
                // Example: {"State":"2"} with condition "WHERE OrderId = 9" gives UPDATE table SET
                // State = @State WHERE OrderId = 9.
                paratemers.Add(String.Format("{0} = @{0}", propertyNames[i]));
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }

            // Returns the affected row count itself rather than a bool.
            string sql = string.Format("UPDATE {0} SET {1} {2} ", _tableName, string.Join(",", paratemers), condition);
            if (tran == null)
                result = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, objParameters);
            else
                result = SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, objParameters);

            return result;
        }

        /// <summary>
        /// Adds each JSON value to the current value of the column with the same name, for rows
        /// matched by condition, and returns the affected row count. An empty JSON object returns 0
        /// without a call.
        /// </summary>
        public int UpdateFieldAddValue(string jsonPara, string condition, SqlTransaction tran = null)
        {
            int result = 0;
            var para = JObject.Parse(jsonPara);
            if (para.Count < 1)
                return result;

            string[] propertyNames = para.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = para.Properties().Select(item => item.Value.ToString()).ToArray();
            List<string> paratemers = new List<string>();
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length];

            for (int i = 0; i < propertyNames.Length; i++)
            {
                // Each term is "Col = Col+@Col", so {"Stock":"-2"} lowers Stock by 2 on every
                // matched row.
                paratemers.Add(String.Format("{0} = {0}+@{0}", propertyNames[i]));
                object value = propertyValues[i];
                decimal number;
                // A value that parses as a decimal under the invariant culture is sent as a
                // decimal so the addition is numeric. Example: "1,000.5" becomes 1000.5, because
                // NumberStyles.Number allows a sign, group separators and a decimal point. A value
                // that does not parse stays a string.
                if (decimal.TryParse(propertyValues[i], NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    value = number;
                objParameters[i] = new SqlParameter("@" + propertyNames[i], value);
            }

            // condition is appended word for word, as in UpdateByCondition, so it must include
            // WHERE.
            string sql = string.Format("UPDATE {0} SET {1} {2} ", _tableName, string.Join(",", paratemers), condition);
            if (tran == null)
                result = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, objParameters);
            else
                result = SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, objParameters);

            return result;
        }

        /// <summary>
        /// 更新记录,obj的属性名+主键属性名+主键值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Update(T obj, SqlTransaction tran = null)
        {
            // Updates the row whose _primaryKey column equals the key property of obj. Null
            // properties are left out, so those columns keep their stored values.
            bool result = false;
            Type type = obj.GetType();
            PropertyInfo[] properties = type.GetProperties();
            // The key is read from a property named exactly _primaryKey. GetProperty matches case
            // by default, so if T has no such property, MyException is thrown before any SQL is
            // built.
            PropertyInfo primaryKey = type.GetProperty(_primaryKey);

            if (primaryKey == null)
            {
                throw new MyException("缺少主键参数");
            }

            List<string> propertyValues = new List<string>();
            List<SqlParameter> paraArray = new List<SqlParameter>();

            foreach (PropertyInfo pi in properties)
            {
                // Both the key property and any property named id are kept out of SET, so an
                // identity Id is never written even when another column is the key.
                if (pi.Name.ToLower() == _primaryKey.ToLower() || pi.Name.ToLower() == "id")
                {
                    continue;
                }

                PropertyInfo p = type.GetProperty(pi.Name);

                //属性值
                object value = p.GetValue(obj, null);

                //属性为空值
                if (value == null)
                {
                    continue;
                }

                //Json数组则存储为字符串
                if (value.GetType() == typeof(JArray))
                {
                    // A JArray is written as its JSON text.
                    value = value.ToString();
                }

                propertyValues.Add(string.Format("{0} = @{0}", pi.Name));
                paraArray.Add(new SqlParameter("@" + pi.Name, value));
            }
            // A null key value is sent as an empty string, so it matches only rows whose key
            // equals "".
            paraArray.Add(new SqlParameter("@" + _primaryKey, primaryKey.GetValue(obj, null) ?? ""));

            // Example: UPDATE table SET Name = @Name,Qty = @Qty WHERE Id = @Id. True means at
            // least one row was changed.
            string sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @{2} ", _tableName,
                 string.Join(",", propertyValues), _primaryKey);
            if (tran == null)
                result = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, paraArray.ToArray()) > 0;
            else
                result = SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, paraArray.ToArray()) > 0;

            return result;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="primaryKeyValue">主键值</param>
        /// <returns></returns>
        public bool Delete(string primaryKeyValue, SqlTransaction tran = null)
        {
            // A null or empty key returns false without a database call.
            bool result = false;
            if (string.IsNullOrEmpty(primaryKeyValue))
                return result;

            SqlParameter[] objParameters = new SqlParameter[]{
                new SqlParameter("@"+_primaryKey,primaryKeyValue)
            };
            // Unlike the insert and update statements, delete and query statements prefix the
            // table with dbo.
            string sql = string.Format("DELETE FROM dbo.{0} WHERE {1}=@{1} ", _tableName, _primaryKey);
            if (tran == null)
                result = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, objParameters) > 0;
            else
                result = SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, objParameters) > 0;

            return result;
        }

        /// <summary>
        /// 根据条件删除记录
        /// </summary>
        /// <param name="condition">condition</param>
        /// <returns></returns>
        public int DeleteByCondition(string condition, SqlTransaction tran = null)
        {
            // Null, empty and whitespace-only conditions all take this path and report zero rows.
            if (string.IsNullOrWhiteSpace(condition))
            {
                //禁止删除全部
                return 0;
            }
            // condition is appended word for word, so it must start with WHERE and carry its
            // values in the text, because no parameters are passed.
            string sql = string.Format("DELETE FROM dbo.{0} {1}", _tableName, condition);
            if (tran == null)
                return SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.Text, sql, null);
            else
                return SqlHelper.ExecuteNonQuery(tran, CommandType.Text, sql, null);
        }

        #endregion 常规保存操作

        #region 常规查询索引

        /// <summary>
        /// 读取一条记录根据主键
        /// </summary>
        /// <param name="primaryKeyValue">主键值</param>
        /// <returns></returns>
        public T FindByPrimaryKey(string primaryKeyValue, SqlTransaction tran = null)
        {
            // T is a class, so default(T) is null. A null result means either that no key name is
            // set or that no row matched.
            T t = default(T);
            if (string.IsNullOrEmpty(_primaryKey))
                return t;

            string sqlStr = String.Format("Select * From dbo.{0} Where ({1} = @PrimaryKey)"
                , _tableName, _primaryKey);
            // The parameter is always named @PrimaryKey, whatever the key column is called.
            SqlParameter objParameter = new SqlParameter("@PrimaryKey", primaryKeyValue);

            if (tran == null)
            {
                // Without a transaction, the using block disposes the reader once the first row is
                // mapped.
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr, objParameter))
                {
                    if (dr.Read())
                    {
                        // Only the first row is mapped, even if the key matches several.
                        t = DataReaderToEntity(dr);
                    }
                }
            }
            else
            {
                // With a transaction the reader is closed explicitly, but the connection stays
                // open because it belongs to the transaction. Closing the reader lets later
                // commands run on that connection.
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr, objParameter);
                if (dr.Read())
                {
                    t = DataReaderToEntity(dr);
                }
                dr.Close();
            }
            return t;
        }

        /// <summary>
        /// 读取一条记录根据条件
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public T FindByCondition(string condition, SqlTransaction tran = null, bool isContrary = false)
        {
            // Returns the first row matching condition in _sortField order, or null when nothing
            // matches.
            T t = default(T);
            //根据排序倒序的方式，则如果设置的是反向排序，则变更
            bool desc = _isDesc;
            // isContrary reverses the class's default direction for this call only. With _isDesc
            // true and isContrary true, the row with the smallest _sortField is returned.
            if (isContrary)
                desc = !_isDesc;
            // Example: "WHERE State=1" gives Select top 1 * From dbo.table WHERE State=1 Order by
            // Id DESC.
            string sqlStr = string.Format("Select top 1 * From dbo.{0} {1} Order by {2} {3}",
                _tableName, condition, _sortField, desc ? "DESC" : "ASC");
            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    if (dr.Read())
                    {
                        t = DataReaderToEntity(dr);
                    }
                }
            }
            else
            {
                // The reader is closed by hand here so the transaction's connection can run its
                // next command.
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                if (dr.Read())
                {
                    t = DataReaderToEntity(dr);
                }
                dr.Close();
            }
            return t;
        }

        /// <summary>
        /// 获取一个列表
        /// </summary>
        /// <returns></returns>
        public List<T> List(string condition, SqlTransaction tran = null)
        {
            // Reads every row matching condition in _sortField order and maps each one through
            // DataReaderToEntity. An empty condition returns the whole table.
            T objT = default(T);
            List<T> list = new List<T>();
            string sqlStr = String.Format("Select * From dbo.{0} {1}  Order by {2} {3}"
                        , _tableName, condition, _sortField, _isDesc ? "DESC" : "ASC");

            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    while (dr.Read())
                    {
                        objT = DataReaderToEntity(dr);
                        list.Add(objT);
                    }
                }
            }
            else
            {
                // Same loop on the transaction's connection, closing the reader afterwards.
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                while (dr.Read())
                {
                    objT = DataReaderToEntity(dr);
                    list.Add(objT);
                }
                dr.Close();
            }
            return list;
        }

        /// <summary>
        /// 获取一个列表
        /// </summary>
        /// <returns></returns>
        public List<T> List(string fileds, string condition, string sortFileds, int sortType, SqlTransaction tran = null)
        {
            // Only the listed columns are selected. DataReaderToEntity catches a failure for each
            // property, so properties without a selected column keep their defaults. A sortType of
            // 1 means DESC, and any other value means ASC.
            T objT = default(T);
            List<T> list = new List<T>();
            string sqlStr = String.Format("Select {0} From dbo.{1} {2}  Order by {3} {4}"
                        , fileds, _tableName, condition, sortFileds, sortType == 1 ? "DESC" : "ASC");

            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    while (dr.Read())
                    {
                        objT = DataReaderToEntity(dr);
                        list.Add(objT);
                    }
                }
            }
            else
            {
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                while (dr.Read())
                {
                    objT = DataReaderToEntity(dr);
                    list.Add(objT);
                }
                dr.Close();
            }
            return list;
        }

        /// <summary>
        /// 获取一个列表
        /// </summary>
        /// <returns></returns>
        public JArray List(string fields, string condition, SqlTransaction tran = null)
        {
            // An empty field list returns null rather than an empty array. There is no ORDER BY,
            // so row order is left to the server.
            if (fields == "")
                return null;
            
            JArray jsonArray = new JArray();
            string sqlStr = String.Format("Select {0} From dbo.{1} {2}"
                        , fields, _tableName, condition);

            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    while (dr.Read())
                    {
                        // Each row becomes a JObject keyed by column name, with every value
                        // converted to a string.
                        jsonArray.Add(DataReaderToJObject(fields, dr));
                    }
                }
            }
            else
            {
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                while (dr.Read())
                {
                    jsonArray.Add(DataReaderToJObject(fields, dr));
                }
                dr.Close();
            }
            return jsonArray;
        }

        /// <summary>
        /// 获取下一条记录和上一条记录的ID以及对应的唯一编号
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JArray GetNextAndPre(int id, SearchCondition condition)
        {
            // Finds the records next to id within condition.ConditionStr. The first subquery takes
            // the row with the largest Id below id, and the union adds one row with an Id above
            // id. The result holds zero, one or two {Id, Code} objects, where Code is the
            // _primaryKey column, so Code repeats Id when the key is Id.
            JArray jsonArray = new JArray();
            // ConditionStr is followed directly by "AND Id<…", so it must already contain a WHERE
            // clause. Example: with id 10 and stored Ids 8, 9 and 12, the first part returns Id 9.
            string sqlStr = string.Format("SELECT {0},Code FROM (SELECT TOP 1 {0},{1} as Code FROM dbo.{2} {3} AND Id<{4} ORDER BY {0} DESC) tb union all SELECT TOP 1 {0},{1} as Code FROM dbo.{2} {3} AND Id>{4}", "Id", _primaryKey, _tableName, condition.ConditionStr, id);
            using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
            {
                while (dr.Read())
                {
                    // Id is parsed to int and Code is kept as text. This method always uses its
                    // own connection and takes no transaction.
                    jsonArray.Add(new JObject { { "Id", int.Parse(dr["Id"].ToString()) }, { "Code", dr["Code"].ToString() } });
                }
            }
            return jsonArray;
        }

        /// <summary>
        /// 获取一个分组列表
        /// "值列的函数," max,min,sum,count,avg
        /// </summary>
        /// <returns></returns>
        public JArray GroupList(string fields, List<GroupInfo> lstGroup, string condition, SqlTransaction tran = null)
        {
            // fields serves as both the leading select list and the GROUP BY list. Each GroupInfo
            // appends "GType(FiledName) as FiledName". Example: fields "Type" with a Sum group on
            // Qty gives Select Type,Sum(Qty) as Qty From dbo.table … Group By Type. An empty field
            // list or no groups returns null.
            if (fields == "" || lstGroup.Count == 0)
                return null;

            JArray jsonArray = new JArray();
            string fieldFunc = fields;
            foreach (var item in lstGroup)
            {
                fieldFunc += "," + item.GType.ToString() + "(" + item.FiledName + ") as " + item.FiledName;
            }
            string sqlStr = String.Format("Select {0} From dbo.{1} {2} Group By {3}"
                        , fieldFunc, _tableName, condition, fields);

            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    while (dr.Read())
                    {
                        // DataReaderToJObject copies every column of the row, so the aggregate
                        // columns appear under their aliases next to the grouped fields.
                        jsonArray.Add(DataReaderToJObject(fields, dr));
                    }
                }
            }
            else
            {
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                while (dr.Read())
                {
                    jsonArray.Add(DataReaderToJObject(fields, dr));
                }
                dr.Close();
            }
            return jsonArray;
        }

        /// <summary>
        /// 获取一个分组列表,支持别名的sql
        /// "值列的函数," max,min,sum,count,avg
        /// </summary>
        /// <returns></returns>
        public JArray GroupAliasList(string fields, List<GroupInfo> lstGroup, string condition, SqlTransaction tran = null)
        {
            // Works like GroupList, but an aggregate can have its own output name in
            // FileAliasName. A blank alias falls back to FiledName, so one column can be
            // aggregated twice under different names, such as Sum(Qty) as TotalQty and Max(Qty) as
            // MaxQty.
            if (fields == "" || lstGroup.Count == 0)
                return null;

            JArray jsonArray = new JArray();
            string fieldFunc = fields;
            foreach (var item in lstGroup)
            {
                if (string.IsNullOrWhiteSpace(item.FileAliasName))
                {
                    fieldFunc += "," + item.GType.ToString() + "(" + item.FiledName + ") as " + item.FiledName;
                }
                else
                {
                    // The alias decides the key of this aggregate in the returned JObject.
                    fieldFunc += "," + item.GType.ToString() + "(" + item.FiledName + ") as " + item.FileAliasName;
                }
            }
            string sqlStr = String.Format("Select {0} From dbo.{1} {2} Group By {3}"
                        , fieldFunc, _tableName, condition, fields);

            if (tran == null)
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(_sqlCon, CommandType.Text, sqlStr))
                {
                    while (dr.Read())
                    {
                        // Each grouped row is added as a JObject of string values.
                        jsonArray.Add(DataReaderToJObject(fields, dr));
                    }
                }
            }
            else
            {
                SqlDataReader dr = SqlHelper.ExecuteReader(tran, CommandType.Text, sqlStr);
                while (dr.Read())
                {
                    jsonArray.Add(DataReaderToJObject(fields, dr));
                }
                dr.Close();
            }
            return jsonArray;
        }

        /// <summary>
        /// 获取所有列表
        /// </summary>
        /// <returns></returns>
        public List<T> List(SqlTransaction tran = null)
        {
            // Passes an empty condition, which returns all rows in the default sort order.
            return List("", tran);
        }

        /// <summary>
        /// 分页列表
        /// </summary>
        /// <returns></returns>
        public List<T> List(string condition, PageInfo page)
        {
            // Runs proc_Pagination with the table, "*", the sort field and direction (1 is
            // descending), the where text, and the page index and size. The procedure's two output
            // parameters fill page.TotalRows and page.TotalPages. This method takes no
            // transaction.
            string sql = "proc_Pagination";
            SqlParameter[] paras = new SqlParameter[] { 
                        new SqlParameter("@tableName", _tableName),
                        new SqlParameter("@fields", "*"),
                        new SqlParameter("@orderField", _sortField),
                        new SqlParameter("@orderType", _isDesc?1:0),
                        new SqlParameter("@sqlWhere", condition),
                        new SqlParameter("@pageIndex", page.PageIndex),
                        new SqlParameter("@pageSize", page.PageSize),
                        new SqlParameter{
                            ParameterName="@totalRows",
                             SqlDbType= SqlDbType.Int,                            
                             Size=4,
                             Direction= ParameterDirection.Output
                        },
                        new SqlParameter{
                            ParameterName="@totalPages",
                             SqlDbType= SqlDbType.Int,                            
                             Size=4,
                             Direction= ParameterDirection.Output
                        }            
            };


            // Only the first result table is used, and its rows are mapped by ToModelInfoOf
            // instead of DataReaderToEntity.
            DataTable resultSet = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, sql, paras).Tables[0];
            List<T> listData = new List<T>();
            if (resultSet.Rows.Count > 0)
            {
                foreach (DataRow dr in resultSet.Rows)
                {
                    //转换成Model对象
                    T item = dr.ToModelInfoOf<T>();
                    listData.Add(item);
                }
            }
            // The output values are read by position: the last slot is @totalPages and the one
            // before it is @totalRows. Reordering the parameter array would break these two reads.
            page.TotalPages = int.Parse(paras[paras.Length - 1].Value.ToString());
            page.TotalRows = int.Parse(paras[paras.Length - 2].Value.ToString());
            return listData;

        }

        /// <summary>
        /// 检查记录是否存在
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public bool Exist(string condition, SqlTransaction tran = null)
        {
            // True when at least one row matches. This costs a full count(*).
            return Count(condition, tran) > 0;
        }

        /// <summary>
        /// 检查记录数
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public int Count(string condition, SqlTransaction tran = null)
        {
            // condition is appended word for word. The count is read from the string form of the
            // scalar result.
            string sqlStr = String.Format("Select count(*) From dbo.{0} {1} ", _tableName, condition);

            if (tran == null)
                return int.Parse(SqlHelper.ExecuteScalar(_sqlCon, CommandType.Text, sqlStr).ToString());
            else
                return int.Parse(SqlHelper.ExecuteScalar(tran, CommandType.Text, sqlStr).ToString());
        }

        /// <summary>
        /// 执行语句，返回第一条记录结果
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public object Scalar(string condition, string field, SqlTransaction tran = null)
        {
            // Returns the field's value from the first row matching condition. With no ORDER BY,
            // which row comes first is up to the server.
            string sqlStr = String.Format("Select top 1 {0} From dbo.{1} {2}", field, _tableName, condition);

            if (tran == null)
                return SqlHelper.ExecuteScalar(_sqlCon, CommandType.Text, sqlStr);
            else
                return SqlHelper.ExecuteScalar(tran, CommandType.Text, sqlStr);
        }

        #endregion 常规查询索引

        #region 存储过程的执行

        #region 执行非Query的存储过程-Json参数

        /// <summary>
        /// 执行存储过程
        /// 最后追加输出参数@msg
        /// </summary>
        /// <param name="jsonPara">参数</param>
        /// <param name="spName">存储过程名</param>
        /// <returns>若成功返回true</returns>
        public bool ExecuteNonQuery(JObject jsonPara, string spName, SqlTransaction tran = null)
        {
            // Each JSON property becomes an input parameter with the same name and a string value,
            // and an output @msg varchar(200) is added last. @msg is not read here: only a
            // positive affected-row count gives true, so a procedure that reports no affected rows
            // returns false.
            bool result = false;

            string[] propertyNames = jsonPara.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = jsonPara.Properties().Select(item => item.Value.ToString()).ToArray();            
            // The extra slot holds @msg. After the loop, i equals propertyNames.Length, which is
            // exactly that slot.
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length + 1];
            int i;
            for (i = 0; i < propertyNames.Length; i++)
            {
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }
            objParameters[i] = new SqlParameter("@msg",null) { Direction = ParameterDirection.Output ,Size = 200,SqlDbType = SqlDbType.VarChar};

            if (tran == null)
                result = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.StoredProcedure, spName, objParameters) > 0;
            else
                result = SqlHelper.ExecuteNonQuery(tran, CommandType.StoredProcedure, spName, objParameters) > 0;

            return result;
        }

        #endregion 执行非Query的存储过程

        #region 执行非Query的存储过程

        /// <summary>
        /// 执行数据库语句,与老架构统一
        /// </summary>
        /// <param name="iPara">参数</param>
        /// <param name="spName">存储过程名</param>
        /// <returns>若成功返回true</returns>
        public bool ExecuteNonQuery(Dictionary<string, string> iPara, string spName, out string iErrorMsg, SqlTransaction tran = null)
        {
            // A null dictionary is allowed and sends only @msg. The return value reflects the row
            // count, while iErrorMsg receives the text of @msg. Both can be set at once, for
            // example when rows changed and a message was still returned.
            bool bol = false;
            int index = 0;
            SqlParameter[] paras = new SqlParameter[(iPara == null ? 0 : iPara.Count) + 1];
            if (iPara != null)
            {
                foreach (var item in iPara)
                {
                    paras[index] = new SqlParameter("@" + item.Key, item.Value);
                    index++;
                }
            }
            // @msg always takes the last slot, whether or not the dictionary was null.
            paras[index] = new SqlParameter("@msg", null) { Direction = ParameterDirection.Output, Size = 200, SqlDbType = SqlDbType.VarChar };

            if (tran == null)
                bol = SqlHelper.ExecuteNonQuery(_sqlCon, CommandType.StoredProcedure, spName, paras) > 0;
            else
                bol = SqlHelper.ExecuteNonQuery(tran, CommandType.StoredProcedure, spName, paras) > 0;

            iErrorMsg = string.Empty;
            // The output value is read from the last slot after execution. An unset @msg comes
            // back as DBNull, whose string form is empty, so iErrorMsg stays empty.
            var result = paras[paras.Length - 1].Value;
            if (result != null && !string.IsNullOrEmpty(result.ToString()))
            {
                iErrorMsg = result.ToString();
            }

            return bol;
        }

        #endregion 执行非Query的存储过程

        #region 执行有返回数据记录的存储过程-Json参数

        /// <summary>
        /// 执行查询存储过程
        /// </summary>
        /// <param name="jsonPara">参数</param>
        /// <param name="spName">存储过程名</param>
        /// <returns>若有错误信息返回null</returns>
        public DataSet ExecuteDataset(JObject jsonPara, string spName)
        {
            // Opens its own connection and runs the procedure. It returns null whenever @msg is
            // non-empty, even if result sets came back, and otherwise returns the DataSet. The
            // finally block closes and disposes the connection on every path, including the early
            // returns.
            DataSet ds = null;
            string[] propertyNames = jsonPara.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = jsonPara.Properties().Select(item => item.Value.ToString()).ToArray(); 
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length + 1];

            int i;
            for (i = 0; i < propertyNames.Length; i++)
            {
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }
            objParameters[i] = new SqlParameter("@msg", null) { Direction = ParameterDirection.Output, Size = 200, SqlDbType = SqlDbType.VarChar };
                        
            // A new connection always starts closed, so Open always runs here.
            SqlConnection con = new SqlConnection(_sqlCon);
            if (con.State != ConnectionState.Open)
            {
                con.Open();
            }
            try
            {
                ds = SqlHelper.ExecuteDataset(con, CommandType.StoredProcedure, spName, objParameters);
                // An unset @msg is DBNull, whose string form is empty, so the DataSet is returned.
                string outMsg = objParameters[i].Value.ToString();
                if (!string.IsNullOrEmpty(outMsg))
                {
                    return null;
                }
                else
                {
                    return ds;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after either return, so the connection never outlives the call.
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
                con.Dispose();
            }
        }

        /// <summary>
        /// 执行查询存储过程
        /// </summary>
        /// <param name="jsonPara"></param>
        /// <param name="spName"></param>
        /// <param name="errormsg"></param>
        /// <returns></returns>
        public DataSet ExecuteDataset(JObject jsonPara, string spName, out string errormsg)
        {
            // Same flow as the overload above, but the @msg text is passed out in errormsg.
            // errormsg is set to "" when the DataSet is returned.
            DataSet ds = null;
            string[] propertyNames = jsonPara.Properties().Select(item => item.Name).ToArray();
            string[] propertyValues = jsonPara.Properties().Select(item => item.Value.ToString()).ToArray();
            SqlParameter[] objParameters = new SqlParameter[propertyNames.Length + 1];

            int i;
            for (i = 0; i < propertyNames.Length; i++)
            {
                objParameters[i] = new SqlParameter("@" + propertyNames[i], propertyValues[i]);
            }
            objParameters[i] = new SqlParameter("@msg", null) { Direction = ParameterDirection.Output, Size = 200, SqlDbType = SqlDbType.VarChar };
                     
            // A separate connection is opened here and released in the finally block.
            SqlConnection con = new SqlConnection(_sqlCon);
            if (con.State != ConnectionState.Open)
            {
                con.Open();
            }
            try
            {
                ds = SqlHelper.ExecuteDataset(con, CommandType.StoredProcedure, spName, objParameters);
                string outMsg = objParameters[i].Value.ToString();
                if (!string.IsNullOrEmpty(outMsg))
                {
                    // A non-empty @msg discards any result sets and returns null together with the
                    // message.
                    errormsg = outMsg;
                    return null;
                }
                else
                {
                    errormsg = "";
                    return ds;
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
                con.Dispose();
            }
        }

        #endregion 执行有返回数据记录的存储过程

        #region 执行有返回数据记录的存储过程

        /// <summary>
        /// 执行数据库语句,与新架构统一
        /// </summary>
        /// <param name="iPara">参数</param>
        /// <param name="spName">存储过程名</param>
        /// <returns>若有错误信息返回null</returns>
        public DataSet ExecuteDataset(Dictionary<string, string> iPara,
            string spName, out string iErrorMsg, SqlTransaction sqlTran = null)
        {
            // Overload that supports transactions. iErrorMsg is set first so it is empty on every
            // normal return. A null dictionary sends only @msg.
            iErrorMsg = string.Empty;
            int index = 0;
            SqlParameter[] paras = new SqlParameter[(iPara == null ? 0 : iPara.Count) + 1];
            if (iPara != null)
            {
                foreach (var item in iPara)
                {
                    paras[index] = new SqlParameter("@" + item.Key, item.Value);
                    index++;
                }
            }
            // @msg takes the last slot, and the check below reads it from there.
            paras[index] = new SqlParameter("@msg", null) { Direction = ParameterDirection.Output, Size = 200, SqlDbType = SqlDbType.VarChar};
            
            DataSet ds;

            // Without a transaction, SqlHelper uses the connection string; otherwise it uses the
            // transaction and its connection.
            if (sqlTran == null)
                ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, spName, paras);
            else
                ds = SqlHelper.ExecuteDataset(sqlTran, CommandType.StoredProcedure, spName, paras);

            // A null or empty @msg means success. Any message turns the result into null, with the
            // text in iErrorMsg.
            var result = paras[paras.Length - 1].Value;
            if (result != null && !string.IsNullOrEmpty(result.ToString()))
            {
                iErrorMsg = result.ToString();
                return null;
            }
            else
            {
                return ds;
            }
        }

        #endregion 执行有返回数据记录的存储过程

        #endregion 存储过程的执行

        #region 事务操作

        /// <summary>
        /// 创建事务对象
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public SqlTransaction CreateTransaction(string conn = null)
        {
            // Opens a new connection, from _sqlCon by default or from the given string, and begins
            // a transaction on it. The caller then owns both: it must Commit or Rollback and close
            // transaction.Connection, because nothing here releases them.
            if (conn == null)
                conn = _sqlCon;

            SqlConnection connection = new SqlConnection(conn);
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // The returned transaction is what the other methods expect in their tran parameter to
            // share this connection.
            SqlTransaction transaction = connection.BeginTransaction();

            if (transaction == null)
            {
                throw new ArgumentNullException("connection");
            }
            return transaction;
        }

        #endregion

        #region 数据集处理

        /// <summary>
        /// 将DataReader转为实体对象
        /// </summary>
        /// <param name="dr">DataReader记录</param>
        /// <returns></returns>
        protected virtual T DataReaderToEntity(SqlDataReader dr)
        {
            // Reads, for each public property of T, the column with the same name. A missing
            // column or a value that cannot be assigned throws inside the try, and that property
            // keeps its default. A database NULL arrives as DBNull.Value, so most typed properties
            // also stay at their defaults. Derived classes may override this mapping.
            T t = new T();
            PropertyInfo[] Propertys = t.GetType().GetProperties();
            foreach (PropertyInfo pi in Propertys)
            {
                try
                {
                    // SetValue needs the column's runtime type to fit the property, for example an
                    // int column for an int property. There is no conversion step.
                    pi.SetValue(t, dr[pi.Name] == null ? "" : dr[pi.Name], null);
                }
                catch { }
            }
            return t;
        }

        /// <summary>
        /// 将DataReader转为JOject
        /// </summary>
        /// <param name="dr">DataReader记录</param>
        /// <returns></returns>
        protected JObject DataReaderToJObject(string fields, SqlDataReader dr)
        {
            // Builds one JObject from every column of the current row, keyed by the trimmed column
            // name, with each value as a string. A DBNull value becomes "". A column that fails to
            // read is skipped by the empty catch.
            JObject result = new JObject();
            for (int i = 0; i < dr.FieldCount; i++)
            {
                try
                {
                    string fieldName = dr.GetName(i).Trim();
                    // The value is looked up again by name. With duplicate column names, the
                    // lookup returns the first column of that name.
                    result.SetProperty(fieldName, dr[fieldName].ToString());
                }
                catch
                {
                    //不处理,跳过
                }
            }
            return result;
        }

        #endregion 数据集处理

        #region 批量操作
        /// <summary>
        /// 使用bulkcopy执行批量插入
        /// </summary>
        public void SqlBulkCopyByDatatable(DataTable dt)
        {
            // Copies every row of dt into _tableName. UseInternalTransaction wraps each batch in
            // its own transaction, and with the default batch size the whole table is one batch,
            // so it is written all or nothing.
            using (SqlConnection connection = new SqlConnection(_sqlCon))
            {
                using (SqlBulkCopy sqlbulkCopy = new SqlBulkCopy(_sqlCon, SqlBulkCopyOptions.UseInternalTransaction))
                {
                    try
                    {
                        //数据库中的表名
                        sqlbulkCopy.DestinationTableName = _tableName;
                        // 映射字段名 DataTable列名 ,SQLServer表列名
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Each DataTable column maps to the table column with the same name,
                            // so column names in dt must match the table exactly, although their
                            // order need not.
                            sqlbulkCopy.ColumnMappings.Add(dt.Columns[i].ColumnName, dt.Columns[i].ColumnName);
                        }
                        // The bulk copy opens its own connection from _sqlCon and writes all rows
                        // in one call.
                        sqlbulkCopy.WriteToServer(dt);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        #endregion

    }


   
}
