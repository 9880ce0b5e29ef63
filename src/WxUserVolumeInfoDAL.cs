/*
 * Maps WX_UserVolumeInfo rows onto WxUserVolumeInfo objects for BaseDAL<T>, building one entity
 * per reader row in DataReaderToEntity.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxUserVolumeInfoDAL : BaseDAL<WxUserVolumeInfo>
    {
        public WxUserVolumeInfoDAL()
        {
            this._tableName = "WX_UserVolumeInfo";
            this._primaryKey = "Id";
        }
        protected override WxUserVolumeInfo DataReaderToEntity(SqlDataReader dr)
        {
            WxUserVolumeInfo u = new WxUserVolumeInfo();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            // ref_date, like DateAdded, is converted with no fallback argument, unlike the string
            // and integer columns. Its value for a null column is therefore whatever
            // DataConvert.ToDateTime returns.
            u.ref_date = DataConvert.ToDateTime(dr["ref_date"]);
            u.user_source = DataConvert.ToString(dr["user_source"], "");
            u.new_user = DataConvert.ToInt32(dr["new_user"], 0);
            u.cancel_user = DataConvert.ToInt32(dr["cancel_user"], 0);
            u.cumulate_user = DataConvert.ToInt32(dr["cumulate_user"], 0);
            return u;
        }
    }
}
