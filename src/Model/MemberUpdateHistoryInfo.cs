/*
 * One change entry for a member, holding the UpdateContent text, the member id and the staff user
 * who made the change.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员变更历史 (Member_UpdateHistory)
    /// </summary>
    public class MemberUpdateHistoryInfo : BaseModel
    {
        /// <summary>
        /// Id is the record's own key, separate from MemberId.
        /// </summary>
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// UpdateContent is a single string, and no structured diff is kept.
        /// </summary>
        public string UpdateContent { get; set; }
        public int MemberId { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
    }
}
