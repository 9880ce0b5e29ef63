/*
 * A property bag for one authorization record that pairs a CompanyCode with an AppId and holds its
 * tokens, profile strings and status. It adds no logic beyond what BaseModel supplies.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 公众号授权信息 (WX_AuthorizeInfo)
    /// </summary>
    public class AuthorizeInfoInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string AppId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// A bare int; the object stores no separate expiry timestamp, only this number and
        /// DateAdded.
        /// </summary>
        public int TokenExpiresIn { get; set; }
        public string Alias { get; set; }
        /// <summary>
        /// BusinessInfo, FuncInfo, MiniProgramInfo, ServiceTypeInfo and VerifyTypeInfo are plain
        /// strings, and nothing here parses them.
        /// </summary>
        public string BusinessInfo { get; set; }
        public string FuncInfo { get; set; }
        public string HeadImg { get; set; }
        public string MiniProgramInfo { get; set; }
        public string NickName { get; set; }
        public string PrincipalName { get; set; }
        public string QrCodeUrl { get; set; }
        public string ServiceTypeInfo { get; set; }
        public string Signature { get; set; }
        public string UserName { get; set; }
        public string VerifyTypeInfo { get; set; }
        /// <summary>
        /// Status reads 0 until assigned.
        /// </summary>
        public int Status { get; set; }
    }
}
