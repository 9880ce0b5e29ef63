/*
 * Maps WX_SendMsg rows onto WxSendMsg objects for BaseDAL<T>. The constructor names the table and
 * the Id key, and DataReaderToEntity copies each column of the reader's current row into the
 * matching property.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxSendMsgDAL : BaseDAL<WxSendMsg>
    {
        public WxSendMsgDAL()
        {
            this._tableName = "WX_SendMsg";
            this._primaryKey = "Id";
        }
        protected override WxSendMsg DataReaderToEntity(SqlDataReader dr)
        {
            WxSendMsg u = new WxSendMsg();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            // is_to_all is read as a string with an empty-string fallback, not as an int like
            // msg_status, so code that checks it must compare text.
            u.is_to_all = DataConvert.ToString(dr["is_to_all"], "");
            u.tag_id = DataConvert.ToString(dr["tag_id"], "");
            u.touser = DataConvert.ToString(dr["touser"], "");
            u.type = DataConvert.ToString(dr["type"], "");
            u.msg_id = DataConvert.ToString(dr["msg_id"], "");
            u.msg_data_id = DataConvert.ToString(dr["msg_data_id"], "");
            u.msg_content = DataConvert.ToString(dr["msg_content"], "");
            u.msg_preview_content = DataConvert.ToString(dr["msg_preview_content"], "");
            u.msg_status = DataConvert.ToInt32(dr["msg_status"], 0);
            u.target_type = DataConvert.ToString(dr["target_type"], "");
            u.errcode = DataConvert.ToString(dr["errcode"], "");
            u.errmsg = DataConvert.ToString(dr["errmsg"], "");
            // The status and media integers each fall back to 0, so after conversion a fallback 0
            // cannot be told apart from a stored 0.
            u.msg_send_status = DataConvert.ToInt32(dr["msg_send_status"], 0);
            u.msg_local_media_id = DataConvert.ToInt32(dr["msg_local_media_id"], 0);
            
            return u;
        }
    }
}
