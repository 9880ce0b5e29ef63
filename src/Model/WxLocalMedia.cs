/*
 * A media file stored locally for an app, holding group and media uuids, type, url, original and
 * local file names, relative path, dimensions, size, duration and media_id.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 本地媒体文件 (WX_LocalMedia)
    /// </summary>
    public class WxLocalMedia : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string group_uuid { get; set; }
        public string media_uuid { get; set; }
        public string media_type { get; set; }
        public string url { get; set; }
        public string file_name { get; set; }
        public string file_local_name { get; set; }
        public string file_relative_path { get; set; }
        /// <summary>
        /// width, height and size are longs, while time_len is a string.
        /// </summary>
        public long width { get; set; }
        public long height { get; set; }
        public long size { get; set; }
        public string time_len { get; set; }
        /// <summary>
        /// media_id is a separate string from media_uuid.
        /// </summary>
        public string media_id { get; set; }
    }
}
