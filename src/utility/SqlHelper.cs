/*
 * Wraps ADO.NET calls against SQL Server. The connection-string overloads open their own
 * connection and close it on return, while the transaction overloads run on transaction.Connection
 * and leave it open. Every public method funnels into a private worker that builds the command
 * with PrepareCommand, and afterwards the workers clear the command's parameters so the same
 * SqlParameter objects can be reused.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CydeDex.utility
{
    /// <summary>
    /// SQL Server 数据访问帮助类
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// 执行命令，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // Returns -1 when no row count is reported, for example under SET NOCOUNT ON or
                // for a SELECT.
                return ExecuteNonQuery(conn, null, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 在事务中执行命令，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // The transaction must still be open; its connection is reused and is not closed here.
            return ExecuteNonQuery(transaction.Connection, transaction, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 执行命令，返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // Returns null when there are no rows and DBNull.Value when the first column is
                // NULL.
                return ExecuteScalar(conn, null, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 在事务中执行命令，返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return ExecuteScalar(transaction.Connection, transaction, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 执行命令，返回 DataReader；关闭 DataReader 时一并关闭连接
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // No using block: the connection has to outlive this method, since the returned reader
            // still reads from it.
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                // CloseConnection closes the connection when the caller disposes the reader, so
                // the caller must always dispose it.
                return ExecuteReader(conn, null, commandType, commandText, commandParameters, CommandBehavior.CloseConnection);
            }
            catch
            {
                // If opening or executing fails, no reader owns the connection yet, so it is
                // disposed here before the exception is rethrown.
                conn.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 在事务中执行命令，返回 DataReader
        /// </summary>
        public static SqlDataReader ExecuteReader(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // CommandBehavior.Default leaves the transaction's connection open after the reader
            // closes.
            return ExecuteReader(transaction.Connection, transaction, commandType, commandText, commandParameters, CommandBehavior.Default);
        }

        /// <summary>
        /// 执行命令，每个结果集填充为一个 DataTable
        /// </summary>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // Fill yields one DataTable for each result set, named Table, Table1 and so on.
                return ExecuteDataset(conn, null, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 在已打开的连接上执行命令，每个结果集填充为一个 DataTable
        /// </summary>
        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return ExecuteDataset(connection, null, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 在事务中执行命令，每个结果集填充为一个 DataTable
        /// </summary>
        public static DataSet ExecuteDataset(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return ExecuteDataset(transaction.Connection, transaction, commandType, commandText, commandParameters);
        }

        private static int ExecuteNonQuery(SqlConnection conn, SqlTransaction tran, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = PrepareCommand(conn, tran, commandType, commandText, commandParameters))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                finally
                {
                    // A SqlParameter can belong to only one command's collection at a time;
                    // clearing it lets the caller add the same objects to another command without
                    // an ArgumentException.
                    cmd.Parameters.Clear();
                }
            }
        }

        private static object ExecuteScalar(SqlConnection conn, SqlTransaction tran, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = PrepareCommand(conn, tran, commandType, commandText, commandParameters))
            {
                try
                {
                    return cmd.ExecuteScalar();
                }
                finally
                {
                    cmd.Parameters.Clear();
                }
            }
        }

        private static SqlDataReader ExecuteReader(SqlConnection conn, SqlTransaction tran, CommandType commandType, string commandText, SqlParameter[] commandParameters, CommandBehavior behavior)
        {
            // No using block here: the command must outlive this method, because the returned
            // reader is still reading through it.
            SqlCommand cmd = PrepareCommand(conn, tran, commandType, commandText, commandParameters);
            SqlDataReader reader = cmd.ExecuteReader(behavior);
            // 输出参数要到 DataReader 关闭后才有值，有输出参数时不能清空
            bool inputOnly = true;
            foreach (SqlParameter p in cmd.Parameters)
            {
                if (p.Direction != ParameterDirection.Input)
                    inputOnly = false;
            }
            // Input parameters can be cleared at once; any output or return parameter keeps the
            // collection intact until the reader closes.
            if (inputOnly)
                cmd.Parameters.Clear();
            return reader;
        }

        private static DataSet ExecuteDataset(SqlConnection conn, SqlTransaction tran, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = PrepareCommand(conn, tran, commandType, commandText, commandParameters))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                try
                {
                    DataSet ds = new DataSet();
                    // Fill does the reading, so parameters are cleared only in finally, after it
                    // completes or throws.
                    da.Fill(ds);
                    return ds;
                }
                finally
                {
                    cmd.Parameters.Clear();
                }
            }
        }

        private static SqlCommand PrepareCommand(SqlConnection conn, SqlTransaction tran, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            // With a null tran the command runs outside any transaction, which the
            // connection-string overloads rely on.
            SqlCommand cmd = new SqlCommand(commandText, conn, tran);
            cmd.CommandType = commandType;
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    // 值为 null 的输入参数 SqlClient 不会发送，改为 DBNull
                    if (p.Value == null && (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput))
                        p.Value = DBNull.Value;
                    // The caller's parameter objects are changed in place by the DBNull step above
                    // and then attached to this command.
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }
    }
}
