/*
 * Links a zol_doc_id to a material_uuid for one author_appid and CompanyCode, with create_time and
 * update_time; plain properties only.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// ZOL素材 (WX_ZOLMaterial)
    /// </summary>
    public class WxZOLMaterial : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string author_appid { get; set; }
        public string zol_doc_id { get; set; }
        public string material_uuid { get; set; }
        public DateTime create_time { get; set; }
        public DateTime update_time { get; set; }
    }
}
