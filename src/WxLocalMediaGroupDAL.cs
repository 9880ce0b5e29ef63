/*
 * Maps WX_LocalMediaGroup rows, keyed by Id, to WxLocalMediaGroup objects, each holding a group
 * name, a text group_uuid and a group_type string.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxLocalMediaGroupDAL : BaseDAL<WxLocalMediaGroup>
    {
        public WxLocalMediaGroupDAL()
        {
            this._tableName = "WX_LocalMediaGroup";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Converts each column of the current row through DataConvert, keeping group_type as text,
        /// not a number; each named column must be present in the result set.
        /// </summary>
        protected override WxLocalMediaGroup DataReaderToEntity(SqlDataReader dr)
        {
            WxLocalMediaGroup aInfo = new WxLocalMediaGroup();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.group_name = DataConvert.ToString(dr["group_name"]);
            aInfo.group_uuid = DataConvert.ToString(dr["group_uuid"]);
            aInfo.group_type = DataConvert.ToString(dr["group_type"]);
             return aInfo;
        }
    }
}
