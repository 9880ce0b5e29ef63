/*
 * Maps a ServiceType string to a ServicePoints int for one company.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员服务积分配置 (Member_ServicePointsConfig)
    /// </summary>
    public class MemberServicePointsConfigInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string ServiceType { get; set; }
        /// <summary>
        /// ServicePoints reads 0 until set.
        /// </summary>
        public int ServicePoints { get; set; }
    }
}
