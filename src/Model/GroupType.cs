namespace CydeDex.Model
{
    /// <summary>
    /// 分组统计函数，成员名即 SQL 函数名
    /// </summary>
    public enum GroupType
    {
        max,
        min,
        sum,
        count,
        avg
    }
}
