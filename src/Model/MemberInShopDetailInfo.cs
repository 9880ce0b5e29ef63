/*
 * Per-shop totals for a member: points, service points, order count and money, last consumption
 * date and assigned KF.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员门店明细 (Member_InShopDetail)
    /// </summary>
    public class MemberInShopDetailInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int MemberId { get; set; }
        public int ShopId { get; set; }
        public string ShopName { get; set; }
        public int KFId { get; set; }
        public string KFName { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        /// <summary>
        /// Points is an int here, while MemberInfo.Points is a decimal.
        /// </summary>
        public int Points { get; set; }
        public int ServicePoints { get; set; }
        public int TotalOrderCount { get; set; }
        public decimal TotalOrderMoney { get; set; }
        /// <summary>
        /// LastConsumerDate is non-nullable, so it reads DateTime.MinValue unless set.
        /// </summary>
        public DateTime LastConsumerDate { get; set; }
    }
}
