/*
 * Holds one authorizer's profile as plain properties, keyed by authorization_appid and
 * CompanyCode; it has no behaviour of its own.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 授权方信息 (WX_ResponseAuthorizerInfo)
    /// </summary>
    public class WxResponseAuthorizerInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string nick_name { get; set; }
        /// <summary>
        /// service_type_info, verify_type_info, business_info, miniprograminfo and func_info are
        /// typed as string, so any structured value in them is kept as text.
        /// </summary>
        public string service_type_info { get; set; }
        public string verify_type_info { get; set; }
        public string user_name { get; set; }
        public string principal_name { get; set; }
        public string business_info { get; set; }
        public string alias { get; set; }
        public string qrcode_url { get; set; }
        public string authorization_appid { get; set; }
        public string signature { get; set; }
        public string miniprograminfo { get; set; }
        public string func_info { get; set; }
        /// <summary>
        /// is_codeapps is int, so ToModelInfoOf sets it only from an Int32 column value.
        /// </summary>
        public int is_codeapps { get; set; }
    }
}
