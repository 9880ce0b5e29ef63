/*
 * Maps WX_ResponseAuthEventReceiveMSG rows, keyed by Id, to WxResponseAuthEventReceiveMSG objects,
 * each holding an AppId, an InfoType, a ComponentVerifyTicket and an AuthorizerAppid.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class WxResponseAuthEventReceiveMSGDAL : BaseDAL<WxResponseAuthEventReceiveMSG>
    {
        public WxResponseAuthEventReceiveMSGDAL()
        {
            this._tableName = "WX_ResponseAuthEventReceiveMSG";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Copies the current reader row into a new entity; each named column must be present in
        /// the result set.
        /// </summary>
        protected override WxResponseAuthEventReceiveMSG DataReaderToEntity(SqlDataReader dr)
        {
            WxResponseAuthEventReceiveMSG _responsEvtReceiver = new WxResponseAuthEventReceiveMSG();
            _responsEvtReceiver.Id = DataConvert.ToInt32(dr["Id"]);
            _responsEvtReceiver.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            _responsEvtReceiver.AppId = DataConvert.ToString(dr["AppId"]);
            // CreateTime is read with DataConvert.ToInt32, so the entity keeps it as an integer,
            // unlike the string CreateTime in WxCodeAppsResultDAL.
            _responsEvtReceiver.CreateTime = DataConvert.ToInt32(dr["CreateTime"]);
            _responsEvtReceiver.InfoType = DataConvert.ToString(dr["InfoType"]);
            _responsEvtReceiver.ComponentVerifyTicket = DataConvert.ToString(dr["ComponentVerifyTicket"]);
            _responsEvtReceiver.AuthorizerAppid = DataConvert.ToString(dr["AuthorizerAppid"]);
            return _responsEvtReceiver;
        }
    }
}
