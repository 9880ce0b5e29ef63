/*
 * Maps Copartner_Order_StatusFlow rows, keyed by Id, to OrderStatusFlowInfo entries, each
 * recording one OrderStatus value and a description for an OrderCode.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
	public class OrderStatusFlow : BaseDAL<OrderStatusFlowInfo>
    {
        public OrderStatusFlow()
		{
			this._tableName = "Copartner_Order_StatusFlow";
			this._primaryKey = "Id";
		}

        protected override OrderStatusFlowInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderStatusFlowInfo aInfo = new OrderStatusFlowInfo();
            // Id and DateAdded must hold non-null, parseable values, since int.Parse and
            // DateTime.Parse throw on the empty text that a NULL produces.
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            aInfo.OrderStatus = DataConvert.ToInt32(dr["OrderStatus"]);
            aInfo.FlowDesc = dr["FlowDesc"].ToString();
            aInfo.CompanyCode = dr["CompanyCode"].ToString();
            return aInfo;
        }

    }
}
