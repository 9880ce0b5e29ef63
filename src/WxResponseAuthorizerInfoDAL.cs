/*
 * Maps rows of the WX_ResponseAuthorizerInfo table onto WxResponseAuthorizerInfo objects for the
 * generic BaseDAL<T>. The constructor fills the inherited table-name and key fields.
 * DataReaderToEntity turns the reader's current row into one entity, converting each column
 * through DataConvert with an explicit fallback value.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxResponseAuthorizerInfoDAL : BaseDAL<WxResponseAuthorizerInfo>
    {
        public WxResponseAuthorizerInfoDAL()
        {
            this._tableName = "WX_ResponseAuthorizerInfo";
            this._primaryKey = "Id";
        }
        /// <summary>
        /// Each column is looked up by name, so any query whose rows reach this method must select
        /// every column read here. SqlDataReader's indexer throws for a name it does not have.
        /// </summary>
        protected override WxResponseAuthorizerInfo DataReaderToEntity(SqlDataReader dr)
        {
            WxResponseAuthorizerInfo u = new WxResponseAuthorizerInfo();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.nick_name = DataConvert.ToString(dr["nick_name"], "");
            u.service_type_info = DataConvert.ToString(dr["service_type_info"], "");
            u.verify_type_info = DataConvert.ToString(dr["verify_type_info"], "");
            u.user_name = DataConvert.ToString(dr["user_name"], "");
            u.principal_name = DataConvert.ToString(dr["principal_name"], "");
            u.business_info = DataConvert.ToString(dr["business_info"], "");
            u.alias = DataConvert.ToString(dr["alias"], "");
            u.qrcode_url = DataConvert.ToString(dr["qrcode_url"], "");
            u.authorization_appid = DataConvert.ToString(dr["authorization_appid"], "");
            u.signature = DataConvert.ToString(dr["signature"], "");
            u.miniprograminfo = DataConvert.ToString(dr["miniprograminfo"], "");
            u.func_info = DataConvert.ToString(dr["func_info"], "");
            u.is_codeapps = DataConvert.ToInt32(dr["is_codeapps"], 0);
            return u;
        }
    }
}
