/*
 * Holds one article of a ZOL material: title, author, digest, content, source URL, a short title
 * and first image, its article_index and the material_uuid it belongs under.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// ZOL图文素材 (WX_ZOLMaterialDetail)
    /// </summary>
    public class WxZOLMaterialDetail : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string title { get; set; }
        public string author { get; set; }
        public string digest { get; set; }
        public int show_cover_pic { get; set; }
        public string content { get; set; }
        public string content_source_url { get; set; }
        public string zol_short_title { get; set; }
        public string zol_firstImg { get; set; }
        /// <summary>
        /// article_index and show_cover_pic are int.
        /// </summary>
        public int article_index { get; set; }
        public string material_uuid { get; set; }
    }
}
