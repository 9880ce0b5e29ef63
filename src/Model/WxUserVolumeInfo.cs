/*
 * Holds one day's user counts for an author_appid and a user_source: new_user, cancel_user and
 * cumulate_user, with no logic.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 用户增减数据 (WX_UserVolumeInfo)
    /// </summary>
    public class WxUserVolumeInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        /// <summary>
        /// ref_date is a DateTime, so ToModelInfoOf fills it only from a datetime column.
        /// </summary>
        public DateTime ref_date { get; set; }
        public string user_source { get; set; }
        public int new_user { get; set; }
        public int cancel_user { get; set; }
        public int cumulate_user { get; set; }
    }
}
