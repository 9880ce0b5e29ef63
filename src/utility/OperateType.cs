namespace CydeDex.utility
{
    /// <summary>
    /// 查询条件的比较方式
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 等于（文本值）
        /// </summary>
        等于,

        /// <summary>
        /// 等于（文本值）
        /// </summary>
        Equal,

        /// <summary>
        /// 大于（文本值）
        /// </summary>
        大于,

        /// <summary>
        /// 等于（整数值，不加引号）
        /// </summary>
        Integer
    }
}
