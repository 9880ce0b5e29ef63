/*
 * Maps WX_MaterialDetail rows, keyed by Id, to WxMaterialDetail objects describing one article:
 * title, author, digest, content, source and thumbnail references, and comment settings.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class WxMaterialDetailDAL : BaseDAL<WxMaterialDetail>
    {
        public WxMaterialDetailDAL()
        {
            this._tableName = "WX_MaterialDetail";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Copies the current row through DataConvert; each named column must exist in the result
        /// set, or the indexer throws IndexOutOfRangeException.
        /// </summary>
        protected override WxMaterialDetail DataReaderToEntity(SqlDataReader dr)
        {
            WxMaterialDetail aInfo = new WxMaterialDetail();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.title = DataConvert.ToString(dr["title"]);
            aInfo.thumb_media_id = DataConvert.ToString(dr["thumb_media_id"]);
            aInfo.author = DataConvert.ToString(dr["author"]);
            aInfo.digest = DataConvert.ToString(dr["digest"]);
            // show_cover_pic, need_open_comment and only_fans_can_comment are read as ints, so the
            // entity holds them as integers, not as bools.
            aInfo.show_cover_pic = DataConvert.ToInt32(dr["show_cover_pic"]);
            // content is copied whole as a string, with no length handling in this method.
            aInfo.content = DataConvert.ToString(dr["content"]);
            aInfo.content_source_url = DataConvert.ToString(dr["content_source_url"]);
            aInfo.media_id = DataConvert.ToString(dr["media_id"]);
            aInfo.url = DataConvert.ToString(dr["url"]);
            aInfo.thumb_url = DataConvert.ToString(dr["thumb_url"]);
            aInfo.need_open_comment = DataConvert.ToInt32(dr["need_open_comment"]);
            aInfo.only_fans_can_comment = DataConvert.ToInt32(dr["only_fans_can_comment"]);
            
            return aInfo;
        }
    }
}
