/*
 * Maps a zol_doc_id and material_uuid to a media_id for one author_appid and CompanyCode; plain
 * properties only.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// ZOL素材与平台media_id对应 (WX_ZOLMaterialID)
    /// </summary>
    public class WxZOLMaterialID : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string zol_doc_id { get; set; }
        public string material_uuid { get; set; }
        public string media_id { get; set; }
    }
}
