/*
 * Holds one group record as plain settable properties with no logic; DataConvert.ToModelInfoOf can
 * fill it from a DataRow whose column names match these property names.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 本地媒体分组 (WX_LocalMediaGroup)
    /// </summary>
    public class WxLocalMediaGroup : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string group_name { get; set; }
        public string group_uuid { get; set; }
        public string group_type { get; set; }
    }
}
