/*
 * Stores one authorizer's access and refresh tokens together with expires_in and the int fields
 * IsDefault, IsStatus and is_code_apps, keyed by authorizer_appid and CompanyCode; plain
 * properties only.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 授权方令牌 (WX_ResponseAuthorizerToken)
    /// </summary>
    public class WxResponseAuthorizerToken : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string authorizer_appid { get; set; }
        public string authorizer_access_token { get; set; }
        public int expires_in { get; set; }
        public string authorizer_refresh_token { get; set; }
        public int IsDefault { get; set; }
        public int IsStatus { get; set; }
        public int is_code_apps { get; set; }
    }
}
