/*
 * Holds one article material: title, author, digest, content, source URL, thumbnail and comment
 * settings, with media_id and url kept as strings; plain properties only, no behaviour.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 图文素材 (WX_MaterialDetail)
    /// </summary>
    public class WxMaterialDetail : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string title { get; set; }
        public string thumb_media_id { get; set; }
        public string author { get; set; }
        public string digest { get; set; }
        /// <summary>
        /// show_cover_pic, need_open_comment and only_fans_can_comment are int, so ToModelInfoOf
        /// sets them only from Int32 column values; a bit or bool column leaves them 0.
        /// </summary>
        public int show_cover_pic { get; set; }
        public string content { get; set; }
        public string content_source_url { get; set; }
        public string media_id { get; set; }
        public string url { get; set; }
        public string thumb_url { get; set; }
        public int need_open_comment { get; set; }
        public int only_fans_can_comment { get; set; }
    }
}
