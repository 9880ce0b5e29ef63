/*
 * Maps WX_ZOLMaterial rows onto WxZOLMaterial objects for BaseDAL<T>. The constructor sets the
 * table and key names, and DataReaderToEntity converts each column of the current reader row.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxZOLMaterialDAL : BaseDAL<WxZOLMaterial>
    {
        public WxZOLMaterialDAL()
        {
            this._tableName = "WX_ZOLMaterial";
            this._primaryKey = "Id";
        }
        protected override WxZOLMaterial DataReaderToEntity(SqlDataReader dr)
        {
            WxZOLMaterial u = new WxZOLMaterial();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            u.zol_doc_id = DataConvert.ToString(dr["zol_doc_id"], "");
            // material_uuid also appears in the WX_ZOLMaterialDetail and WX_ZOLMaterialID mappers,
            // and zol_doc_id appears in the latter, as columns those tables share with this one.
            u.material_uuid = DataConvert.ToString(dr["material_uuid"], "");
            u.create_time = DataConvert.ToDateTime(dr["create_time"]);
            u.update_time = DataConvert.ToDateTime(dr["update_time"]);
            return u;
        }
    }
}
