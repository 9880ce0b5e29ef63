/*
 * Maps WX_Media rows, keyed by Id, to WxMedia objects with a media_id, url and file name,
 * converting every column through DataConvert.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxMediaDAL : BaseDAL<WxMedia>
    {
        public WxMediaDAL()
        {
            this._tableName = "WX_Media";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Works on the reader's current row and builds a fresh entity on each call.
        /// </summary>
        protected override WxMedia DataReaderToEntity(SqlDataReader dr)
        {
            WxMedia aInfo = new WxMedia();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.media_type = DataConvert.ToString(dr["media_type"]);
            aInfo.media_id = DataConvert.ToString(dr["media_id"]);
            aInfo.url = DataConvert.ToString(dr["url"]);
            aInfo.file_name = DataConvert.ToString(dr["file_name"]);
            // width, height and size come back as long values via ToInt64, while time_len is kept
            // as a string.
            aInfo.width = DataConvert.ToInt64(dr["width"]);
            aInfo.height = DataConvert.ToInt64(dr["height"]);
            aInfo.size = DataConvert.ToInt64(dr["size"]);
            aInfo.time_len = DataConvert.ToString(dr["time_len"]);
            return aInfo;
        }
    }
}
