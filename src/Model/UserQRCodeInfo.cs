/*
 * Pairs a user's UserId with a QR code string plus name and phone.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 登录用户二维码 (Member_LoginUser_QRCode)
    /// </summary>
    public class UserQRCodeInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        /// <summary>
        /// QRCode is a plain string.
        /// </summary>
        public string QRCode { get; set; }
        public string RealName { get; set; }
        public string Phone { get; set; }
        public int UserId { get; set; }
    }
}
