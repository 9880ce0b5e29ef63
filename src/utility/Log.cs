/*
 * Writes INFO and ERROR entries to standard error as single lines stamped with local time, level
 * and the caller's type name; both public methods go through Write.
 */
using System;

namespace CydeDex.utility
{
    /// <summary>
    /// 日志：每条一行写到标准错误
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 记录信息
        /// </summary>
        public static void Info(Type type, string message)
        {
            Write("INFO", type, message, null);
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        public static void Error(Type type, string message, Exception ex = null)
        {
            Write("ERROR", type, message, ex);
        }

        private static void Write(string level, Type type, string message, Exception ex)
        {
            // type must not be null, since FullName is read without a check.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}", DateTime.Now, level, type.FullName, message);
            if (ex != null)
                line += " | " + ex.GetType().FullName + ": " + ex.Message;
            // Carriage returns and line feeds, including any inside the exception message, become
            // spaces so each entry stays on one line.
            Console.Error.WriteLine(line.Replace("\r", " ").Replace("\n", " "));
        }
    }
}
