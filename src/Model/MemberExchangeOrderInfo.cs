/*
 * An exchange order record holding amounts of points and service points, money, payment type,
 * supplier and the staff user who added it.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员积分兑换订单 (Member_ExchangeOrder)
    /// </summary>
    public class MemberExchangeOrderInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int Points { get; set; }
        public int ServicePoints { get; set; }
        public string OrderCode { get; set; }
        public int MemberId { get; set; }
        public string Details { get; set; }
        public decimal OrderMoney { get; set; }
        /// <summary>
        /// PartnerId and PayType are ints that read 0 when not set.
        /// </summary>
        public int PartnerId { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        /// <summary>
        /// PayType is an int code, and its meaning is not defined in this class.
        /// </summary>
        public int PayType { get; set; }
        public string Supplier { get; set; }
        public string Remark { get; set; }
    }
}
