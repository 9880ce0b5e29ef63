/*
 * Records an authorized appid for a company, with an is_codeapps flag and a Type int.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 公众号授权 (WX_ResponseAuthorizerInfo, WXAuth)
    /// </summary>
    public class WXAuthInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string authorization_appid { get; set; }
        /// <summary>
        /// is_codeapps is an int flag that defaults to 0.
        /// </summary>
        public int is_codeapps { get; set; }
        public int Type { get; set; }
    }
}
