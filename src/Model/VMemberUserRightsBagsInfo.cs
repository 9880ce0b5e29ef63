/*
 * A read shape that combines a held bag with the member's RealName and Phone and the bag's Price.
 * Its other fields match MemberUserRightsBagsInfo, without ShopId and ShopName.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员权益礼包视图 (v_MemberUserRightsBags)
    /// </summary>
    public class VMemberUserRightsBagsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        public string RealName { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// ExpireDate reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime ExpireDate { get; set; }
        public int Source { get; set; }
        public string BagName { get; set; }
        public decimal Price { get; set; }
        public string SourceOrder { get; set; }
        public string BagUid { get; set; }
    }
}
