/*
 * A bag held by a member: BagId with BagName, expiry, source and source order, BagUid and shop.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员已购权益礼包 (Member_UserRightsBags)
    /// </summary>
    public class MemberUserRightsBagsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// ExpireDate is non-nullable, so an unset expiry reads DateTime.MinValue.
        /// </summary>
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// Source is an int code whose values are not defined here.
        /// </summary>
        public int Source { get; set; }
        public string BagName { get; set; }
        public string SourceOrder { get; set; }
        public string BagUid { get; set; }
        public int ShopId { get; set; }
        public string ShopName { get; set; }
    }
}
