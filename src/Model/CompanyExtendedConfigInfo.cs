/*
 * A per-company settings row holding three integer settings beside Id, DateAdded and CompanyCode.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 公司扩展配置 (CompanyExtendedConfig)
    /// </summary>
    public class CompanyExtendedConfigInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// All three settings are ints that read 0 until assigned.
        /// </summary>
        public int ChangeKFWithOrder { get; set; }
        public int AccessControl { get; set; }
        public int FixedLevel { get; set; }
    }
}
