/*
 * Records one use of a rights bag benefit: the bag and product, the number exchanged, the member,
 * the branch and the staff user.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员权益使用记录 (Member_RightsUseRecord)
    /// </summary>
    public class MemberRightsUseRecordInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        public int ProId { get; set; }
        /// <summary>
        /// ExchangeCount is a plain int with no lower or upper bound enforced.
        /// </summary>
        public int ExchangeCount { get; set; }
        public string Remark { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        public int BranchId { get; set; }
        public string BranchName { get; set; }
        public string ExchangeOrder { get; set; }
        /// <summary>
        /// BagUid is a string stored alongside the int BagId, and nothing here checks that the two
        /// agree.
        /// </summary>
        public string BagUid { get; set; }
    }
}
