/*
 * Pairs a material_uuid with a media_id and media_type for one author_appid and CompanyCode; every
 * member is a plain auto-property with no checks.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 本地素材与平台media_id对应 (WX_LocalMediaID)
    /// </summary>
    public class WxLocalMediaID : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string material_uuid { get; set; }
        public string media_id { get; set; }
        public string media_type { get; set; }
    }
}
