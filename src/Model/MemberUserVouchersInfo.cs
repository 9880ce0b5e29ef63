/*
 * A voucher issued to a member, with voucher and bag ids and their names, the voucher number,
 * status, send type, the order it was used on, and expiry.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员代金券 (Member_UserVouchers)
    /// </summary>
    public class MemberUserVouchersInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int BagId { get; set; }
        public int MemberId { get; set; }
        public int VoucherId { get; set; }
        public string VoucherNum { get; set; }
        public int Status { get; set; }
        public int SendType { get; set; }
        public string UseOrder { get; set; }
        /// <summary>
        /// UseDate is the only nullable date here, so null means no use date is recorded.
        /// ExpireDate reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime? UseDate { get; set; }
        public string BagName { get; set; }
        public string VoucherName { get; set; }
        public string SourceOrder { get; set; }
        public DateTime ExpireDate { get; set; }
        public string BagUid { get; set; }
    }
}
