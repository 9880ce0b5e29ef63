/*
 * Maps WX_LocalMedia rows, keyed by Id, to WxLocalMedia objects. Each object carries a remote url,
 * a local file name and relative path, and group_uuid and media_uuid text keys.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxLocalMediaDAL : BaseDAL<WxLocalMedia>
    {
        public WxLocalMediaDAL()
        {
            this._tableName = "WX_LocalMedia";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Copies the reader's current row through DataConvert; every named column must exist in
        /// the result set.
        /// </summary>
        protected override WxLocalMedia DataReaderToEntity(SqlDataReader dr)
        {
            WxLocalMedia aInfo = new WxLocalMedia();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.group_uuid = DataConvert.ToString(dr["group_uuid"]);
            aInfo.media_uuid = DataConvert.ToString(dr["media_uuid"]);
            aInfo.media_type = DataConvert.ToString(dr["media_type"]);
            aInfo.url = DataConvert.ToString(dr["url"]);
            aInfo.file_name = DataConvert.ToString(dr["file_name"]);
            aInfo.file_local_name = DataConvert.ToString(dr["file_local_name"]);
            aInfo.file_relative_path = DataConvert.ToString(dr["file_relative_path"]);
            // width, height and size use ToInt64, so the entity holds them as long values, while
            // time_len stays a string.
            aInfo.width = DataConvert.ToInt64(dr["width"]);
            aInfo.height = DataConvert.ToInt64(dr["height"]);
            aInfo.size = DataConvert.ToInt64(dr["size"]);
            aInfo.time_len = DataConvert.ToString(dr["time_len"]);
            aInfo.media_id = DataConvert.ToString(dr["media_id"]);
           
            return aInfo;
        }
    }
}
