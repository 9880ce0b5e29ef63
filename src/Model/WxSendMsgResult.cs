/*
 * Stores one send-result event: the sender and receiver names, event and message type, MsgID,
 * Status, four int counters, and the per-article review and reprint fields. All of these are kept
 * as strings except the counters.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 群发结果事件 (WX_SendMsgResult)
    /// </summary>
    public class WxSendMsgResult : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        /// <summary>
        /// CreateTime is a string here, unlike the int CreateTime in WxResponseAuthEventReceiveMSG.
        /// </summary>
        public string CreateTime { get; set; }
        public string MsgType { get; set; }
        public string Event { get; set; }
        public string MsgID { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// TotalCount, FilterCount, SentCount and ErrorCount are int, so ToModelInfoOf fills them
        /// only from Int32 column values.
        /// </summary>
        public int TotalCount { get; set; }
        public int FilterCount { get; set; }
        public int SentCount { get; set; }
        public int ErrorCount { get; set; }
        public string ResultList { get; set; }
        public string ArticleIdx { get; set; }
        public string UserDeclareState { get; set; }
        public string AuditState { get; set; }
        public string OriginalArticleUrl { get; set; }
        public string OriginalArticleType { get; set; }
        public string CanReprint { get; set; }
        public string NeedReplaceContent { get; set; }
        public string NeedShowReprintSource { get; set; }
        public string CheckState { get; set; }
    }
}
