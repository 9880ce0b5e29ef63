/*
 * Maps WX_SendMsgResult rows onto WxSendMsgResult objects for BaseDAL<T>. The constructor sets the
 * inherited table name and Id key. DataReaderToEntity reads the current row by column name,
 * converting the four count columns to int and every other column but Id and DateAdded to string.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxSendMsgResultDAL : BaseDAL<WxSendMsgResult>
    {
        public WxSendMsgResultDAL()
        {
            this._tableName = "WX_SendMsgResult";
            this._primaryKey = "Id";
        }
        protected override WxSendMsgResult DataReaderToEntity(SqlDataReader dr)
        {
            WxSendMsgResult u = new WxSendMsgResult();
            u.Id = DataConvert.ToInt32(dr["Id"], 0);
            u.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            u.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            u.author_appid = DataConvert.ToString(dr["author_appid"], "");
            u.ToUserName = DataConvert.ToString(dr["ToUserName"], "");
            u.FromUserName = DataConvert.ToString(dr["FromUserName"], "");
            // CreateTime is kept as text, unlike DateAdded, which goes through
            // DataConvert.ToDateTime, so sorting or comparing it as a date needs a parse first.
            u.CreateTime = DataConvert.ToString(dr["CreateTime"], "");
            u.MsgType = DataConvert.ToString(dr["MsgType"], "");
            u.Event = DataConvert.ToString(dr["Event"], "");
            u.MsgID = DataConvert.ToString(dr["MsgID"], "");
            u.Status = DataConvert.ToString(dr["Status"], "");
            // Each count falls back to 0, so a TotalCount of 0 can come either from the stored
            // value or from DataConvert's fallback.
            u.TotalCount = DataConvert.ToInt32(dr["TotalCount"], 0);
            u.FilterCount = DataConvert.ToInt32(dr["FilterCount"], 0);
            u.SentCount = DataConvert.ToInt32(dr["SentCount"], 0);
            u.ErrorCount = DataConvert.ToInt32(dr["ErrorCount"], 0);
            // ResultList is copied as one string; nothing here splits it into entries.
            u.ResultList = DataConvert.ToString(dr["ResultList"], "");
            u.ArticleIdx = DataConvert.ToString(dr["ArticleIdx"], "");
            u.UserDeclareState = DataConvert.ToString(dr["UserDeclareState"], "");
            u.AuditState = DataConvert.ToString(dr["AuditState"], "");
            u.OriginalArticleUrl = DataConvert.ToString(dr["OriginalArticleUrl"], "");
            u.OriginalArticleType = DataConvert.ToString(dr["OriginalArticleType"], "");
            u.CanReprint = DataConvert.ToString(dr["CanReprint"], "");
            u.NeedReplaceContent = DataConvert.ToString(dr["NeedReplaceContent"], "");
            u.NeedShowReprintSource = DataConvert.ToString(dr["NeedShowReprintSource"], "");
            u.CheckState = DataConvert.ToString(dr["CheckState"], "");
            return u;
        }
    }
}
