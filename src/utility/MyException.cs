using System;

namespace CydeDex.utility
{
    /// <summary>
    /// 业务异常，消息可直接提示给用户
    /// </summary>
    public class MyException : Exception
    {
        /// <summary>
        /// 以消息创建
        /// </summary>
        public MyException(string message) : base(message)
        {
        }
    }
}
