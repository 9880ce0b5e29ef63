/*
 * One mass send record, holding title, type, media id, result text, and the SentCount and
 * ErrorCount totals.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 群发消息历史 (WX_MsgSendHistory)
    /// </summary>
    public class MsgSendHistoryInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string Title { get; set; }
        public string MsgType { get; set; }
        public string MediaId { get; set; }
        /// <summary>
        /// Result is a single text field, and nothing here parses it.
        /// </summary>
        public string Result { get; set; }
        public int SentCount { get; set; }
        /// <summary>
        /// MsgId is a long, wider than the int Id.
        /// </summary>
        public long MsgId { get; set; }
        public int ErrorCount { get; set; }
        public string SentContent { get; set; }
    }
}
