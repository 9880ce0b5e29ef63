/*
 * Maps WX_LocalMediaID rows, keyed by Id, to WxLocalMediaID objects that pair a material_uuid with
 * a media_id and media_type for one author_appid.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxLocalMediaIDDAL : BaseDAL<WxLocalMediaID>
    {
        public WxLocalMediaIDDAL()
        {
            this._tableName = "WX_LocalMediaID";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Every field goes through DataConvert, and apart from Id and DateAdded all are kept as
        /// strings; each named column must exist in the result set.
        /// </summary>
        protected override WxLocalMediaID DataReaderToEntity(SqlDataReader dr)
        {
            WxLocalMediaID aInfo = new WxLocalMediaID();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);           
            aInfo.material_uuid = DataConvert.ToString(dr["material_uuid"]);
            aInfo.media_id = DataConvert.ToString(dr["media_id"]);
            aInfo.media_type = DataConvert.ToString(dr["media_type"]);
           
            return aInfo;
        }
    }
}
