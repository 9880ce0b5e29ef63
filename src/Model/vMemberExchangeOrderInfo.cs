/*
 * Read-only shape for one row of the exchange order view: points, order code and details, plus
 * member, level, branch and the adding user's name. It has no behaviour.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 积分兑换订单视图 (v_MemberExchangeOrder)
    /// </summary>
    public class vMemberExchangeOrderInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// Points, MemberId, PartnerId, UserIdAdded and BranchId are int, so ToModelInfoOf skips
        /// them unless the column values are Int32.
        /// </summary>
        public int Points { get; set; }
        public string OrderCode { get; set; }
        public int MemberId { get; set; }
        public string Details { get; set; }
        public int PartnerId { get; set; }
        public string Phone { get; set; }
        public string RealName { get; set; }
        public string VIPCardNum { get; set; }
        public DateTime JoinDate { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        public string LevelName { get; set; }
        public string Remark { get; set; }
        public int BranchId { get; set; }
        public string BranchName { get; set; }
    }
}
