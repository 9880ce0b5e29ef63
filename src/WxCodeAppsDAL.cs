/*
 * Maps WX_CodeApps rows, keyed by Id, to WxCodeApps objects. Every column passes through
 * DataConvert: the JSON payload columns stay raw strings and is_audit_status becomes an int.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxCodeAppsDAL : BaseDAL<WxCodeApps>
    {
        public WxCodeAppsDAL()
        {
            this._tableName = "WX_CodeApps";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Reads the reader's current row; each named column must be present in the result set, or
        /// the indexer throws IndexOutOfRangeException.
        /// </summary>
        protected override WxCodeApps DataReaderToEntity(SqlDataReader dr)
        {
            WxCodeApps aInfo = new WxCodeApps();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.template_id = DataConvert.ToString(dr["template_id"]);
            aInfo.ext_json = DataConvert.ToString(dr["ext_json"]);
            aInfo.user_version = DataConvert.ToString(dr["user_version"]);
            aInfo.user_desc = DataConvert.ToString(dr["user_desc"]);
            aInfo.commit_json = DataConvert.ToString(dr["commit_json"]);
            // auditid is kept as a string, not converted to a number.
            aInfo.auditid = DataConvert.ToString(dr["auditid"]);
            aInfo.audit_json = DataConvert.ToString(dr["audit_json"]);
            aInfo.is_audit_status = DataConvert.ToInt32(dr["is_audit_status"]);
            return aInfo;
        }
    }
}
