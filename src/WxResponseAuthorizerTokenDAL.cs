/*
 * Maps rows of WX_ResponseAuthorizerToken onto WxResponseAuthorizerToken objects for BaseDAL<T>.
 * The constructor sets the inherited table and key names, and DataReaderToEntity converts the
 * current reader row column by column.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxResponseAuthorizerTokenDAL : BaseDAL<WxResponseAuthorizerToken>
    {
        public WxResponseAuthorizerTokenDAL()
        {
            this._tableName = "WX_ResponseAuthorizerToken";
            this._primaryKey = "Id";
        }

        protected override WxResponseAuthorizerToken DataReaderToEntity(SqlDataReader dr)
        {
            WxResponseAuthorizerToken u = new WxResponseAuthorizerToken();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.authorizer_appid = DataConvert.ToString(dr["authorizer_appid"], "");
            u.authorizer_access_token = DataConvert.ToString(dr["authorizer_access_token"], "");
            // The fallback here is 7200, not the 0 used for the other integer columns. So whenever
            // DataConvert falls back, expires_in comes out as 7200 while IsDefault, IsStatus and
            // is_code_apps come out as 0.
            u.expires_in = DataConvert.ToInt32(dr["expires_in"], 7200);
            u.authorizer_refresh_token = DataConvert.ToString(dr["authorizer_refresh_token"], "");
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.IsDefault = DataConvert.ToInt32(dr["IsDefault"], 0);
            u.IsStatus = DataConvert.ToInt32(dr["IsStatus"], 0);
            u.is_code_apps = DataConvert.ToInt32(dr["is_code_apps"], 0);
            return u;
        }
    }
}
