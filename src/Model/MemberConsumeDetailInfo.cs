/*
 * One product line of a member's consumption, holding product, category and root category, prices,
 * points, count and returns, tied to an order by OrderCode and to a member by MemberId.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员消费明细 (Member_ConsumeDetail)
    /// </summary>
    public class MemberConsumeDetailInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string OrderCode { get; set; }
        public string Brand { get; set; }
        public int CategoryId { get; set; }
        public int MemberId { get; set; }
        public string CategoryName { get; set; }
        public int RootCateId { get; set; }
        /// <summary>
        /// ProPrice and ProPrice1 are separate decimals, and nothing here derives one from the
        /// other or from ProCount.
        /// </summary>
        public decimal ProPrice { get; set; }
        public int ProPoints { get; set; }
        public int ProId { get; set; }
        public string ProName { get; set; }
        public int ProCount { get; set; }
        public decimal ProPrice1 { get; set; }
        public int Status { get; set; }
        public string SNCode { get; set; }
        /// <summary>
        /// ReturnCount and ReturnPoints are stored as given, with no check against ProCount or
        /// ProPoints.
        /// </summary>
        public int ReturnCount { get; set; }
        public int ReturnPoints { get; set; }
    }
}
