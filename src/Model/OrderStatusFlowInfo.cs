/*
 * One step in an order's status history, holding an OrderStatus int and a FlowDesc text and joined
 * to the order by OrderCode.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 订单状态流转 (Copartner_Order_StatusFlow)
    /// </summary>
    public class OrderStatusFlowInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string OrderCode { get; set; }
        public int OrderStatus { get; set; }
        public string FlowDesc { get; set; }
    }
}
