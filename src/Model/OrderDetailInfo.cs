/*
 * One line of an order, joined by OrderCode, with SKU and standard, prices, ordered and sent
 * counts, subtotal, commission, category and brand.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 订单明细 (Copartner_OrderDetail)
    /// </summary>
    public class OrderDetailInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string OrderCode { get; set; }
        public int SKUId { get; set; }
        public string SKUName { get; set; }
        public string ShortDesc { get; set; }
        public int StandardId { get; set; }
        public string StandardName { get; set; }
        public string StandardImage { get; set; }
        /// <summary>
        /// StandardPrice and StandardPrice1 are separate decimals.
        /// </summary>
        public decimal StandardPrice { get; set; }
        public decimal StandardPrice1 { get; set; }
        /// <summary>
        /// StandardSendCount sits beside StandardCount, and nothing here keeps it at or below the
        /// ordered count.
        /// </summary>
        public int StandardCount { get; set; }
        public int StandardSendCount { get; set; }
        /// <summary>
        /// SubPrice and SubCommission are stored values, and this class does not compute them from
        /// price times count.
        /// </summary>
        public decimal SubPrice { get; set; }
        public decimal Commission { get; set; }
        public decimal SubCommission { get; set; }
        public string Category { get; set; }
        public string Brand { get; set; }
    }
}
