/*
 * Maps WX_Fans rows to WxFansInfo objects keyed by Id, with the inherited sort field set to
 * subscribe_time and the descending flag on. DataReaderToEntity copies one current row through
 * DataConvert and keeps most profile fields as strings.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxFans : BaseDAL<WxFansInfo>
    {
        public WxFans()
        {
            this._tableName = "WX_Fans";
            this._primaryKey = "Id";
            // The sort field is given as a column name, so any ordering built from it follows the
            // database column's type, not the string the entity later holds.
            this._sortField = "subscribe_time";
            this._isDesc = true;
        }

        /// <summary>
        /// Each named column must be present in the result set, or the reader's indexer throws.
        /// </summary>
        protected override WxFansInfo DataReaderToEntity(SqlDataReader dr)
        {
            WxFansInfo aInfo = new WxFansInfo();
            aInfo.Id = DataConvert.ToInt32(dr["Id"]);
            aInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            aInfo.CompanyCode = DataConvert.ToString(dr["CompanyCode"]);
            aInfo.author_appid = DataConvert.ToString(dr["author_appid"]);
            aInfo.subscribe = DataConvert.ToInt32(dr["subscribe"]);
            aInfo.openid = DataConvert.ToString(dr["openid"]);
            aInfo.nickname = DataConvert.ToString(dr["nickname"]);
            // subscribe and sex are the only profile fields converted to int; subscribe_time,
            // groupid and tagid_list stay as strings.
            aInfo.sex = DataConvert.ToInt32(dr["sex"]);
            aInfo.city = DataConvert.ToString(dr["city"]);
            aInfo.country = DataConvert.ToString(dr["country"]);
            aInfo.province = DataConvert.ToString(dr["province"]); ;
            aInfo.language = DataConvert.ToString(dr["language"]);
            aInfo.headimgurl = DataConvert.ToString(dr["headimgurl"]);
            aInfo.subscribe_time = DataConvert.ToString(dr["subscribe_time"]);
            aInfo.unionid = DataConvert.ToString(dr["unionid"]);
            aInfo.remark = DataConvert.ToString(dr["remark"]);
            aInfo.groupid = DataConvert.ToString(dr["groupid"]);
            aInfo.tagid_list = DataConvert.ToString(dr["tagid_list"]);
            aInfo.subscribe_scene = DataConvert.ToString(dr["subscribe_scene"]);
            aInfo.qr_scene = DataConvert.ToString(dr["qr_scene"]);
            aInfo.qr_scene_str = DataConvert.ToString(dr["qr_scene_str"]);
            return aInfo;
        }
    }
}
