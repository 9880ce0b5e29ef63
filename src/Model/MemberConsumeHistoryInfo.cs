/*
 * An order-level consumption record: order code and date, money, deposit, three kinds of discount,
 * points earned, and the shop and staff user who entered it.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员消费记录 (Member_ConsumeHistory)
    /// </summary>
    public class MemberConsumeHistoryInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int Points { get; set; }
        public int ServicePoints { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// OrderDate is separate from DateAdded, and both are non-nullable, so each reads
        /// DateTime.MinValue until set.
        /// </summary>
        public DateTime OrderDate { get; set; }
        public int Source { get; set; }
        public int MemberId { get; set; }
        public string Details { get; set; }
        public decimal OrderMoney { get; set; }
        /// <summary>
        /// Phone and VipCardNum sit beside MemberId as independent strings, and nothing here keeps
        /// them in step with the member.
        /// </summary>
        public string Phone { get; set; }
        public string VipCardNum { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        public int ShopId { get; set; }
        public string ShopName { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// DepositMoney, Discount, VoucherDiscount and VipDiscount are independent decimals, and no
        /// property computes a net amount from them and OrderMoney.
        /// </summary>
        public decimal DepositMoney { get; set; }
        public decimal Discount { get; set; }
        public decimal VoucherDiscount { get; set; }
        public decimal VipDiscount { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// MemberStatus is a second int status next to Status.
        /// </summary>
        public int MemberStatus { get; set; }
    }
}
