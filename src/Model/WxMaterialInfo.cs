/*
 * Carries one material's MediaId with a LocalUrl and a WxUrl as plain auto-properties, with no
 * behaviour.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 永久素材 (WX_Material)
    /// </summary>
    public class WxMaterialInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string MediaId { get; set; }
        public string LocalUrl { get; set; }
        public string WxUrl { get; set; }
    }
}
