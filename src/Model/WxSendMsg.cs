/*
 * Holds one outgoing message record: its targeting (is_to_all, tag_id, touser, target_type), type,
 * ids, content, preview content, status fields and the returned errcode and errmsg.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 群发消息 (WX_SendMsg)
    /// </summary>
    public class WxSendMsg : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        /// <summary>
        /// is_to_all is typed as string, while msg_status, msg_send_status and msg_local_media_id
        /// are int.
        /// </summary>
        public string is_to_all { get; set; }
        public string tag_id { get; set; }
        public string touser { get; set; }
        public string type { get; set; }
        public string msg_id { get; set; }
        public string msg_data_id { get; set; }
        public string msg_content { get; set; }
        public string msg_preview_content { get; set; }
        public int msg_status { get; set; }
        public string target_type { get; set; }
        /// <summary>
        /// errcode and errmsg are both kept as strings.
        /// </summary>
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public int msg_send_status { get; set; }
        public int msg_local_media_id { get; set; }
    }
}
