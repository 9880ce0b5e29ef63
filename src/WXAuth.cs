/*
 * Maps WX_ResponseAuthorizerInfo rows, keyed by Id, to WXAuthInfo objects. Each object holds an
 * authorizer appid, two integer columns and a CompanyCode.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WXAuth : BaseDAL<WXAuthInfo>
    {
        public WXAuth()
        {
            this._tableName = "WX_ResponseAuthorizerInfo";
            this._primaryKey = "Id";
        }

        protected override WXAuthInfo DataReaderToEntity(SqlDataReader dr)
        {
            WXAuthInfo _wxAuth = new WXAuthInfo();
            // Id, is_codeapps and Type use int.Parse on the column text, so each must be non-null
            // and numeric; DateAdded goes through DataConvert after ToString.
            _wxAuth.Id = int.Parse(dr["Id"].ToString());
            _wxAuth.authorization_appid = dr["authorization_appid"].ToString();
            _wxAuth.is_codeapps = int.Parse(dr["is_codeapps"].ToString());
            _wxAuth.Type = int.Parse(dr["Type"].ToString());
            _wxAuth.CompanyCode = dr["CompanyCode"].ToString();
            _wxAuth.DateAdded = DataConvert.ToDateTime(dr["DateAdded"].ToString());
            return _wxAuth;
        }
    }
}
