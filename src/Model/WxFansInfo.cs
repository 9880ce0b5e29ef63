/*
 * One follower profile for an authorized app, holding the subscribe flag, openid and unionid,
 * nickname, sex, location, language, avatar URL, remark, group and tag ids, and subscribe scene
 * details.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 公众号粉丝 (WX_Fans)
    /// </summary>
    public class WxFansInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        /// <summary>
        /// subscribe and sex are ints, while every other field, including subscribe_time and
        /// groupid, is a string.
        /// </summary>
        public int subscribe { get; set; }
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string language { get; set; }
        public string headimgurl { get; set; }
        public string subscribe_time { get; set; }
        public string unionid { get; set; }
        public string remark { get; set; }
        public string groupid { get; set; }
        /// <summary>
        /// tagid_list is one string, and no list is parsed from it here.
        /// </summary>
        public string tagid_list { get; set; }
        public string subscribe_scene { get; set; }
        public string qr_scene { get; set; }
        public string qr_scene_str { get; set; }
    }
}
