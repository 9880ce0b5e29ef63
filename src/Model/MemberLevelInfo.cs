/*
 * Defines a membership level with a name, a numeric Level, a remark and a ReachMoney amount.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员等级 (Member_Level)
    /// </summary>
    public class MemberLevelInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// ReachMoney is a decimal, and no comparison against member spending happens in this
        /// class.
        /// </summary>
        public decimal ReachMoney { get; set; }
    }
}
