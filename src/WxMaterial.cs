/*
 * Turns WX_Material rows into WxMaterialInfo entities for BaseDAL, keyed and sorted by Id in
 * ascending order. Each row pairs a WeChat media id and url with a local file path.
 * MsgSend.AddMpMaterial inserts one after each upload whose response has a media_id.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    ///     数据访问类
    /// </summary>
    public class WxMaterial : BaseDAL<WxMaterialInfo>
    {
        public WxMaterial()
        {
            _tableName = "WX_Material";
            _primaryKey = "Id";
            _sortField = "Id";
            _isDesc = false; //升序
        }

        /// <summary>
        ///     转换一个IDataReader为实体
        /// </summary>
        protected override WxMaterialInfo DataReaderToEntity(SqlDataReader dr)
        {
            // Text columns fall back to an empty string, so a material saved without a WeChat url
            // reads back with WxUrl as "".
            var entity = new WxMaterialInfo();
            entity.Id = DataConvert.ToInt32(dr["Id"], 0);

            entity.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            entity.MediaId = DataConvert.ToString(dr["MediaId"], "");
            entity.LocalUrl = DataConvert.ToString(dr["LocalUrl"], "");
            entity.WxUrl = DataConvert.ToString(dr["WxUrl"], "");
            return entity;
        }
    }
}
