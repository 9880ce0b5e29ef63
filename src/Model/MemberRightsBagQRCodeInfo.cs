/*
 * Holds four QR code strings for one company, one per numbered property.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员权益礼包二维码 (Member_RightsBagQRCode)
    /// </summary>
    public class MemberRightsBagQRCodeInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// The numeric suffixes are only part of the property names, and nothing here links one
        /// code to another.
        /// </summary>
        public string QRCode1496 { get; set; }
        public string QRCode1884 { get; set; }
        public string QRCode4092 { get; set; }
        public string QRCode540 { get; set; }
    }
}
