/*
 * Keeps a component_access_token with its expires_in and AppId, plus the row's Id and DateAdded;
 * no behaviour.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 第三方平台令牌 (WX_ResponseComponentToken)
    /// </summary>
    public class WxResponseComponentToken : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string component_access_token { get; set; }
        public int expires_in { get; set; }
        public string AppId { get; set; }
    }
}
