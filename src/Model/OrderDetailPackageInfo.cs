/*
 * One component of a package line, holding the order's SKU and standard plus a ZGJ product with
 * its prices and its ordered and sent counts.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 套餐订单明细 (Copartner_OrderDetail_4Package)
    /// </summary>
    public class OrderDetailPackageInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        /// <summary>
        /// Unlike OrderDetailInfo, this class has no CompanyCode, so OrderCode is its only link to
        /// the order.
        /// </summary>
        public string OrderCode { get; set; }
        public int SKUId { get; set; }
        public int StandardId { get; set; }
        public int StandardCount { get; set; }
        public int ZGJProId { get; set; }
        public string ZGJProName { get; set; }
        public decimal ZGJProPrice { get; set; }
        public decimal ZGJProPrice1 { get; set; }
        public int ZGJProCount { get; set; }
        /// <summary>
        /// ZGJProSendCount is independent of ZGJProCount, with no bound enforced.
        /// </summary>
        public int ZGJProSendCount { get; set; }
    }
}
