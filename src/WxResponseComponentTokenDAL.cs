/*
 * Reads WX_ResponseComponentToken rows into WxResponseComponentToken objects through the
 * BaseDAL<T> hook, keyed on the Id column.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxResponseComponentTokenDAL : BaseDAL<WxResponseComponentToken>
    {
        public WxResponseComponentTokenDAL()
        {
            this._tableName = "WX_ResponseComponentToken";
            this._primaryKey = "Id";
        }
        protected override WxResponseComponentToken DataReaderToEntity(SqlDataReader dr)
        {
            WxResponseComponentToken u = new WxResponseComponentToken();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.component_access_token = DataConvert.ToString(dr["component_access_token"], "");
            // Uses the same 7200 fallback as WxResponseAuthorizerTokenDAL, so whenever DataConvert
            // falls back, expires_in reads 7200 rather than 0.
            u.expires_in = DataConvert.ToInt32(dr["expires_in"], 7200);
            u.AppId = DataConvert.ToString(dr["AppId"], "");
            return u;
        }
    }
}
