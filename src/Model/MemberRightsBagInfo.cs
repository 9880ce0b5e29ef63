/*
 * A rights bag offered for sale, with name, price, validity, linked product, visibility and
 * purchase limit. Its services, point rules, discount rules and vouchers are each held as one
 * string.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员权益礼包 (Member_RightsBag)
    /// </summary>
    public class MemberRightsBagInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Services { get; set; }
        public string PointRules { get; set; }
        public string DiscountRules { get; set; }
        public string Vouchers { get; set; }
        public int ProId { get; set; }
        /// <summary>
        /// ValidDate is an int, not a date, and no unit is stored with it.
        /// </summary>
        public int ValidDate { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// IsVisible and GzhBuyLimit are ints that default to 0.
        /// </summary>
        public int IsVisible { get; set; }
        public string OtherServices { get; set; }
        public int GzhBuyLimit { get; set; }
    }
}
