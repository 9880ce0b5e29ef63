/*
 * One product right granted to a member from a bag, with RestCount remaining out of TotalCount
 * until ExpireDate.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员权益服务 (Member_UserRights)
    /// </summary>
    public class MemberUserRightsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// RestCount and TotalCount are independent ints, and nothing here stops RestCount from
        /// exceeding TotalCount or going negative.
        /// </summary>
        public int RestCount { get; set; }
        public int TotalCount { get; set; }
        public int ProId { get; set; }
        public string ProName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string SourceOrder { get; set; }
        public string BagUid { get; set; }
    }
}
