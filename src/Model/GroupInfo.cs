namespace CydeDex.Model
{
    /// <summary>
    /// 分组统计列：GType(FiledName) as FiledName 或 FileAliasName
    /// </summary>
    public class GroupInfo
    {
        public GroupType GType { get; set; }
        public string FiledName { get; set; }
        public string FileAliasName { get; set; }
    }
}
