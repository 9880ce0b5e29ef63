namespace CydeDex.Model
{
    /// <summary>
    /// 会员状态变更日志 (Member_StateChangeLog)
    /// </summary>
    public class MemberStateChangeLogInfo : BaseModel
    {
        public int Id { get; set; }
    }
}
