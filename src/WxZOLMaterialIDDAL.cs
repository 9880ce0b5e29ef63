/*
 * Maps WX_ZOLMaterialID rows onto WxZOLMaterialID objects for BaseDAL<T>. The constructor sets the
 * inherited table and key names, and DataReaderToEntity reads the current row.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxZOLMaterialIDDAL : BaseDAL<WxZOLMaterialID>
    {
        public WxZOLMaterialIDDAL()
        {
            this._tableName = "WX_ZOLMaterialID";
            this._primaryKey = "Id";
        }
        protected override WxZOLMaterialID DataReaderToEntity(SqlDataReader dr)
        {
            WxZOLMaterialID u = new WxZOLMaterialID();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            u.zol_doc_id = DataConvert.ToString(dr["zol_doc_id"], "");
            u.material_uuid = DataConvert.ToString(dr["material_uuid"], "");
            // media_id is read as a string with an empty-string fallback, so whenever DataConvert
            // falls back it is "" rather than null.
            u.media_id = DataConvert.ToString(dr["media_id"], "");
            return u;
        }
    }
}
