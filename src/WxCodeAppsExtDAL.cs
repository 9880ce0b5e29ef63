/*
 * Maps WX_CodeApps_Ext rows, keyed by Id, to WxCodeAppsExt objects, using the same columns and
 * conversions as WxCodeAppsDAL but against a separate table.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxCodeAppsExtDAL : BaseDAL<WxCodeAppsExt>
    {
        public WxCodeAppsExtDAL()
        {
            this._tableName = "WX_CodeApps_Ext";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Copies the current row field by field through DataConvert with no derived values; every
        /// named column must exist in the result set, or the SqlDataReader indexer throws.
        /// </summary>
        protected override WxCodeAppsExt DataReaderToEntity(SqlDataReader dr)
        {
            WxCodeAppsExt aInfo = new WxCodeAppsExt();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.template_id = DataConvert.ToString(dr["template_id"]);
            aInfo.ext_json = DataConvert.ToString(dr["ext_json"]);
            aInfo.user_version = DataConvert.ToString(dr["user_version"]);
            aInfo.user_desc = DataConvert.ToString(dr["user_desc"]);
            aInfo.commit_json = DataConvert.ToString(dr["commit_json"]);
            aInfo.auditid = DataConvert.ToString(dr["auditid"]);
            aInfo.audit_json = DataConvert.ToString(dr["audit_json"]);
            // Apart from Id, is_audit_status is the only column converted to an integer.
            aInfo.is_audit_status = DataConvert.ToInt32(dr["is_audit_status"]);
            return aInfo;
        }
    }
}
