/*
 * One API call log entry, holding URL, caller IP, parameters, result, token and a Type int.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 接口日志 (Member_SysLog)
    /// </summary>
    public class SysLogInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string ApiUrl { get; set; }
        public string IP { get; set; }
        /// <summary>
        /// Para and Result are single strings holding whatever text was assigned.
        /// </summary>
        public string Para { get; set; }
        public string Result { get; set; }
        public string Token { get; set; }
        public int Type { get; set; }
    }
}
