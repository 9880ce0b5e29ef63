/*
 * Defines a voucher with a name, a remark, the bag and category it belongs to, and an int
 * FaceValue.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 代金券 (Member_Vouchers)
    /// </summary>
    public class MemberVouchersInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public int BagId { get; set; }
        public string BagName { get; set; }
        public int CateId { get; set; }
        public string CateName { get; set; }
        /// <summary>
        /// FaceValue is an int, so it holds whole amounts only.
        /// </summary>
        public int FaceValue { get; set; }
    }
}
