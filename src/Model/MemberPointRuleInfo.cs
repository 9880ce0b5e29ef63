/*
 * A points rule that gives PointsGive for a ReachMoney amount, scoped to a category through
 * CateId, CateName or the Cates string, and capped by an upper limit.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员积分规则 (Member_PointRule)
    /// </summary>
    public class MemberPointRuleInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int PointsGive { get; set; }
        public decimal ReachMoney { get; set; }
        public int CateId { get; set; }
        public string CateName { get; set; }
        public string Cates { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// PointsGiveUpperLimit is an int that defaults to 0, and this class does not decide what 0
        /// means.
        /// </summary>
        public int PointsGiveUpperLimit { get; set; }
    }
}
