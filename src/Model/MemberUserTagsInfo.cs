/*
 * Links a member to a tag by MemberId and TagId and carries the tag's name and color alongside.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员标签关系 (Member_UserTags)
    /// </summary>
    public class MemberUserTagsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public int MemberId { get; set; }
        public int TagId { get; set; }
        /// <summary>
        /// TagName and TagColor are held on this object, independent of MemberTagsInfo.
        /// </summary>
        public string TagName { get; set; }
        public string TagColor { get; set; }
    }
}
