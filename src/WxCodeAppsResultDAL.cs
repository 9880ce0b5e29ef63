/*
 * Maps WX_CodeAppsResult rows, keyed by Id, to WxCodeAppsResult objects. Apart from Id, DateAdded
 * and codeapps_audit_status, every column, time fields included, is kept as a string via
 * DataConvert.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxCodeAppsResultDAL : BaseDAL<WxCodeAppsResult>
    {
        public WxCodeAppsResultDAL()
        {
            this._tableName = "WX_CodeAppsResult";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Works on the current row of a reader that has already been advanced, and returns a new
        /// entity on each call.
        /// </summary>
        protected override WxCodeAppsResult DataReaderToEntity(SqlDataReader dr)
        {
            WxCodeAppsResult aInfo = new WxCodeAppsResult();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.ToUserName = DataConvert.ToString(dr["ToUserName"]);
            aInfo.FromUserName = DataConvert.ToString(dr["FromUserName"]);
            // CreateTime, SuccTime and FailTime stay as text, so any comparison or arithmetic on
            // them needs a later conversion.
            aInfo.CreateTime = DataConvert.ToString(dr["CreateTime"]);
            aInfo.MsgType = DataConvert.ToString(dr["MsgType"]);
            aInfo.Event = DataConvert.ToString(dr["Event"]);
            aInfo.SuccTime = DataConvert.ToString(dr["SuccTime"]);
            aInfo.Reason = DataConvert.ToString(dr["Reason"]);
            aInfo.FailTime = DataConvert.ToString(dr["FailTime"]);
            aInfo.codeapps_auditid = DataConvert.ToString(dr["codeapps_auditid"]);
            aInfo.codeapps_audit_status = DataConvert.ToInt32(dr["codeapps_audit_status"]);

            return aInfo;
        }
    }
}
