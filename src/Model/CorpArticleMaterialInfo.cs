/*
 * Holds one company article as plain properties: title, author, body, cover picture and a forward
 * counter.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 企业文章素材 (corp_article_material)
    /// </summary>
    public class CorpArticleMaterialInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string title { get; set; }
        public string author { get; set; }
        public string content { get; set; }
        public string cover_pic { get; set; }
        /// <summary>
        /// forward_times starts at 0 on a new object, and nothing here increments it.
        /// </summary>
        public int forward_times { get; set; }
    }
}
