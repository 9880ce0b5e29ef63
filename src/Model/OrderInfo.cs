/*
 * The order header, holding code, batch, customer and partner, money amounts, status, receiver and
 * address, payment types, shipping details and liquidation state. OrderMoney, TransFee, FinalMoney
 * and Commission are stored side by side, and no property derives FinalMoney from the others.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 订单 (Copartner_Order)
    /// </summary>
    public class OrderInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// BatchId is a long, unlike the int ids.
        /// </summary>
        public long BatchId { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int PartnerId { get; set; }
        public string PartnerName { get; set; }
        public decimal OrderMoney { get; set; }
        public decimal TransFee { get; set; }
        public decimal FinalMoney { get; set; }
        public decimal Commission { get; set; }
        /// <summary>
        /// OrderStatus is an int code, and OrderStatusFlowInfo records its steps separately.
        /// </summary>
        public int OrderStatus { get; set; }
        public string Message { get; set; }
        public string Receiver { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public int PayType { get; set; }
        public int OtherPayType { get; set; }
        public string ExpressName { get; set; }
        public string ExpressNum { get; set; }
        /// <summary>
        /// ExpressTracks is one string. ExpressDate is non-nullable and reads DateTime.MinValue
        /// until set.
        /// </summary>
        public string ExpressTracks { get; set; }
        public DateTime ExpressDate { get; set; }
        public int LiquidatedStatus { get; set; }
        public string PrePayId { get; set; }
        /// <summary>
        /// IsPartnerOrder is an int flag.
        /// </summary>
        public int IsPartnerOrder { get; set; }
    }
}
