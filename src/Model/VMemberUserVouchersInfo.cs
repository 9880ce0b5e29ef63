/*
 * A member voucher joined with its FaceValue. It lacks the BagName, SourceOrder and BagUid of
 * MemberUserVouchersInfo.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员代金券视图 (v_MemberUserVouchers)
    /// </summary>
    public class VMemberUserVouchersInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        public int VoucherId { get; set; }
        public string VoucherName { get; set; }
        public string VoucherNum { get; set; }
        public int Status { get; set; }
        public int SendType { get; set; }
        public string UseOrder { get; set; }
        /// <summary>
        /// UseDate is non-nullable here, so an unset use date reads DateTime.MinValue, whereas
        /// MemberUserVouchersInfo uses null.
        /// </summary>
        public DateTime UseDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public int FaceValue { get; set; }
    }
}
