/*
 * One payment part of an order, linked only by OrderCode, with amount, type, proof and
 * description.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 订单支付明细 (Copartner_Order_PayDetail)
    /// </summary>
    public class OrderPayDetailInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// Amount is an int, so only whole values fit.
        /// </summary>
        public int Amount { get; set; }
        public int PayType { get; set; }
        public string Proof { get; set; }
        public string PayDesc { get; set; }
    }
}
