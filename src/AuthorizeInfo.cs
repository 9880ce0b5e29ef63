/*
 * Turns rows of the WX_AuthorizeInfo table into AuthorizeInfoInfo entities for the generic
 * BaseDAL, which holds the table settings that the constructor fills in. Only the table name is
 * set here, so the key, sort field and sort order stay as BaseDAL sets them.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    ///     数据访问类
    /// </summary>
    public class AuthorizeInfo : BaseDAL<AuthorizeInfoInfo>
    {
        public AuthorizeInfo()
        {
            _tableName = "WX_AuthorizeInfo";
        }

        /// <summary>
        ///     转换一个IDataReader为AuthorizeInfoInfo实体
        /// </summary>
        protected override AuthorizeInfoInfo DataReaderToEntity(SqlDataReader dr)
        {
            // Every column is read by its exact name, so a renamed or dropped column makes the
            // SqlDataReader indexer throw. The second argument to each DataConvert call is its
            // fallback: 0 for numeric columns and an empty string for text columns. DateAdded is
            // read without a fallback.
            var entity = new AuthorizeInfoInfo();
            entity.Id = DataConvert.ToInt32(dr["Id"], 0);
            entity.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            entity.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            entity.AppId = DataConvert.ToString(dr["AppId"], "");
            entity.AccessToken = DataConvert.ToString(dr["AccessToken"], "");
            entity.RefreshToken = DataConvert.ToString(dr["RefreshToken"], "");
            entity.TokenExpiresIn = DataConvert.ToInt32(dr["TokenExpiresIn"], 0);
            entity.Alias = DataConvert.ToString(dr["Alias"], "");
            entity.BusinessInfo = DataConvert.ToString(dr["BusinessInfo"], "");
            entity.FuncInfo = DataConvert.ToString(dr["FuncInfo"], "");
            entity.HeadImg = DataConvert.ToString(dr["HeadImg"], "");
            entity.MiniProgramInfo = DataConvert.ToString(dr["MiniProgramInfo"], "");
            entity.NickName = DataConvert.ToString(dr["NickName"], "");
            entity.PrincipalName = DataConvert.ToString(dr["PrincipalName"], "");
            entity.QrCodeUrl = DataConvert.ToString(dr["QrCodeUrl"], "");
            entity.ServiceTypeInfo = DataConvert.ToString(dr["ServiceTypeInfo"], "");
            entity.Signature = DataConvert.ToString(dr["Signature"], "");
            entity.UserName = DataConvert.ToString(dr["UserName"], "");
            entity.VerifyTypeInfo = DataConvert.ToString(dr["VerifyTypeInfo"], "");
            entity.Status = DataConvert.ToInt32(dr["Status"], 0);
            return entity;
        }
    }
}
