/*
 * Describes one media file record: its media_type, media_id, url, file name, dimensions and size,
 * with time_len kept as text; plain properties only.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 平台媒体文件 (WX_Media)
    /// </summary>
    public class WxMedia : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string media_type { get; set; }
        public string media_id { get; set; }
        public string url { get; set; }
        public string file_name { get; set; }
        /// <summary>
        /// width, height and size are long, so ToModelInfoOf fills them only from Int64 column
        /// values and leaves them 0 otherwise.
        /// </summary>
        public long width { get; set; }
        public long height { get; set; }
        public long size { get; set; }
        public string time_len { get; set; }
    }
}
