/*
 * One audit result event for an app, holding the message's to and from names, type and event,
 * success or fail time and reason, and the audit id and status.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 小程序审核结果事件 (WX_CodeAppsResult)
    /// </summary>
    public class WxCodeAppsResult : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        /// <summary>
        /// CreateTime, SuccTime and FailTime are strings, not DateTime, so they are kept unparsed.
        /// </summary>
        public string CreateTime { get; set; }
        public string MsgType { get; set; }
        public string Event { get; set; }
        public string SuccTime { get; set; }
        public string Reason { get; set; }
        public string FailTime { get; set; }
        public string codeapps_auditid { get; set; }
        /// <summary>
        /// codeapps_audit_status is an int, while codeapps_auditid is a string.
        /// </summary>
        public int codeapps_audit_status { get; set; }
    }
}
