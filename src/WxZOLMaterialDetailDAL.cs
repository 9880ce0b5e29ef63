/*
 * Maps WX_ZOLMaterialDetail rows onto WxZOLMaterialDetail objects for BaseDAL<T>. The constructor
 * names the table and the Id key. DataReaderToEntity fills one entity per reader row and reads
 * every column by name, so each column must be present in the selected result.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxZOLMaterialDetailDAL : BaseDAL<WxZOLMaterialDetail>
    {
        public WxZOLMaterialDetailDAL()
        {
            this._tableName = "WX_ZOLMaterialDetail";
            this._primaryKey = "Id";
        }
        protected override WxZOLMaterialDetail DataReaderToEntity(SqlDataReader dr)
        {
            WxZOLMaterialDetail u = new WxZOLMaterialDetail();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            u.title = DataConvert.ToString(dr["title"], "");
            u.author = DataConvert.ToString(dr["author"], "");
            u.digest = DataConvert.ToString(dr["digest"], "");
            // show_cover_pic and article_index are the only integer columns here besides Id, and
            // both fall back to 0. The rest, except DateAdded, fall back to an empty string.
            u.show_cover_pic =DataConvert.ToInt32(dr["show_cover_pic"], 0);
            u.content= DataConvert.ToString(dr["content"], "");
            u.content_source_url = DataConvert.ToString(dr["content_source_url"], "");
            u.material_uuid = DataConvert.ToString(dr["material_uuid"], "");
            u.zol_short_title = DataConvert.ToString(dr["zol_short_title"], "");
            u.zol_firstImg = DataConvert.ToString(dr["zol_firstImg"], "");
            u.article_index = DataConvert.ToInt32(dr["article_index"], 0);
            return u;
        }
    }
}
