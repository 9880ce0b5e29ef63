/*
 * Maps Copartner_Order_PayDetail rows, keyed by Id, to OrderPayDetailInfo entries, each tied to an
 * order by its OrderCode.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class OrderPayDetail : BaseDAL<OrderPayDetailInfo>
    {
        public OrderPayDetail()
		{
			this._tableName = "Copartner_Order_PayDetail";
			this._primaryKey = "Id";
		}

        protected override OrderPayDetailInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderPayDetailInfo aInfo = new OrderPayDetailInfo();
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            // Amount is read through DataConvert.ToInt32, so the entity holds it as an integer,
            // not as a decimal like the money columns in Order.
            aInfo.Amount = DataConvert.ToInt32(dr["Amount"]);
            aInfo.PayType = DataConvert.ToInt32(dr["PayType"]);
            aInfo.Proof = dr["Proof"].ToString();
            aInfo.PayDesc = dr["PayDesc"].ToString();
            return aInfo;
        }

    }
}
