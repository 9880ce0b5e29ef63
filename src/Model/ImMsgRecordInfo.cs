/*
 * One chat message record, with the sender and receiver held twice, as fromUserId/toUserId and as
 * FromId/ToId.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员IM聊天记录 (Member_ImMsgRecord)
    /// </summary>
    public class ImMsgRecordInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string fromUserId { get; set; }
        public string toUserId { get; set; }
        public string msgUID { get; set; }
        public string objectName { get; set; }
        public string content { get; set; }
        public string channelType { get; set; }
        public string sensitiveType { get; set; }
        /// <summary>
        /// source is an int that reads 0 until set.
        /// </summary>
        public int source { get; set; }
        /// <summary>
        /// msgTimestamp is a long, not a DateTime, so it is kept apart from DateAdded.
        /// </summary>
        public long msgTimestamp { get; set; }
        public string FromId { get; set; }
        public string ToId { get; set; }
    }
}
