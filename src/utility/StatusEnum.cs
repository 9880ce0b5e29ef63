namespace CydeDex.utility
{
    /// <summary>
    /// 返回消息的状态
    /// </summary>
    public enum StatusEnum
    {
        /// <summary>
        /// 失败
        /// </summary>
        failed
    }
}
