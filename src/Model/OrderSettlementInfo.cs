/*
 * Settlement for one order and partner, holding order and payment dates, the payment transaction
 * id, a settlement deadline, and the order, settlement and commission amounts.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 订单结算 (Copartner_Order_Settlement)
    /// </summary>
    public class OrderSettlementInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string OrderCode { get; set; }
        public int PartnerId { get; set; }
        public string PartnerName { get; set; }
        public DateTime DateOfOrder { get; set; }
        /// <summary>
        /// All three dates are non-nullable, so an unset one reads DateTime.MinValue.
        /// </summary>
        public DateTime DateOfWxPay { get; set; }
        public string TransactionIdOfWxPay { get; set; }
        public DateTime DeadLineOfSettlement { get; set; }
        /// <summary>
        /// The three amounts are stored independently, and no property derives one from the others.
        /// </summary>
        public decimal AmountOfMoney4Order { get; set; }
        public decimal AmountOfMoney4Settlement { get; set; }
        public decimal AmountOfMoney4Commission { get; set; }
    }
}
