/*
 * One code submission for an authorized app, holding template id, ext JSON, version and
 * description, the commit and audit JSON texts, the audit id and an int audit status.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 小程序代码提交 (WX_CodeApps)
    /// </summary>
    public class WxCodeApps : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string template_id { get; set; }
        /// <summary>
        /// The *_json properties hold raw text, and nothing here parses them.
        /// </summary>
        public string ext_json { get; set; }
        public string user_version { get; set; }
        public string user_desc { get; set; }
        public string commit_json { get; set; }
        public string auditid { get; set; }
        public string audit_json { get; set; }
        /// <summary>
        /// is_audit_status reads 0 until set.
        /// </summary>
        public int is_audit_status { get; set; }
    }
}
