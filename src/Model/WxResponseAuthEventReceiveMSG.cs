/*
 * Stores one received authorization event: AppId, InfoType, the ticket and the authorizer appid as
 * strings. CreateTime is held as an int, not a DateTime.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 授权事件推送 (WX_ResponseAuthEventReceiveMSG)
    /// </summary>
    public class WxResponseAuthEventReceiveMSG : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string AppId { get; set; }
        public int CreateTime { get; set; }
        public string InfoType { get; set; }
        public string ComponentVerifyTicket { get; set; }
        public string AuthorizerAppid { get; set; }
    }
}
