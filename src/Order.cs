/*
 * Maps rows of the Copartner_Order table to OrderInfo objects for BaseDAL<OrderInfo>. The
 * constructor fills the inherited table, key and sort fields. DataReaderToEntity turns the
 * reader's current row into one entity, column by column.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class Order : BaseDAL<OrderInfo>
    {
        public Order()
		{
			this._tableName = "Copartner_Order";
			// The key column is OrderCode, not Id as in most sibling classes, and the sort field
			// DateAdded is paired with _isDesc set to true.
			this._primaryKey = "OrderCode";
			this._sortField = "DateAdded";
			this._isDesc = true;
		}

        /// <summary>
        /// Reads only the reader's current row, so the caller must already have advanced it with
        /// Read. Every listed column must exist in the result set, or the indexer throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected override OrderInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderInfo aInfo = new OrderInfo();
            // Id, CustomerId and PartnerId go through ToString and int.Parse, so a NULL becomes
            // empty text and throws FormatException; DateAdded goes through DateTime.Parse under
            // the current culture.
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.CompanyCode = dr["CompanyCode"].ToString();
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            aInfo.BatchId = DataConvert.ToInt64(dr["BatchId"]);
            aInfo.CustomerId = int.Parse(dr["CustomerId"].ToString());
            aInfo.CustomerName = dr["CustomerName"].ToString();
            aInfo.PartnerId = int.Parse(dr["PartnerId"].ToString());
            aInfo.PartnerName = dr["PartnerName"].ToString();
            aInfo.OrderMoney = DataConvert.ToDecimal(dr["OrderMoney"]);
            aInfo.TransFee = DataConvert.ToDecimal(dr["TransFee"]);
            aInfo.FinalMoney = DataConvert.ToDecimal(dr["FinalMoney"]);
            aInfo.Commission = DataConvert.ToDecimal(dr["Commission"]);
            aInfo.OrderStatus = DataConvert.ToInt32(dr["OrderStatus"]);
            aInfo.Message = dr["Message"].ToString();
            aInfo.Receiver = dr["Receiver"].ToString();
            aInfo.Phone = dr["Phone"].ToString();
            aInfo.Address = dr["Address"].ToString();
            aInfo.PayType = DataConvert.ToInt32(dr["PayType"]);
            aInfo.OtherPayType = DataConvert.ToInt32(dr["OtherPayType"]);
            aInfo.ExpressName = dr["ExpressName"].ToString();
            aInfo.ExpressNum = dr["ExpressNum"].ToString();
            aInfo.ExpressTracks = dr["ExpressTracks"].ToString();
            aInfo.ExpressDate = DataConvert.ToDateTime(dr["ExpressDate"]);
            aInfo.LiquidatedStatus= DataConvert.ToInt32(dr["LiquidatedStatus"]);
            aInfo.PrePayId = dr["PrePayId"].ToString();

            aInfo.IsPartnerOrder = DataConvert.ToInt32(dr["IsPartnerOrder"]);
            return aInfo;
        }

    }
}
