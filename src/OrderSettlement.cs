/*
 * Maps Copartner_Order_Settlement rows, keyed by Id, to OrderSettlementInfo records. Each record
 * pairs an order and its partner with payment dates, a settlement deadline and three money
 * amounts.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    /// <summary>
    /// OrderSettlement数据访问类
    /// </summary>
    public class OrderSettlement : BaseDAL<OrderSettlementInfo>
    {
        public OrderSettlement()
		{
			this._tableName = "Copartner_Order_Settlement";
			this._primaryKey = "Id";
		}

        /// <summary>
        /// Only Id and DateAdded use int.Parse and DateTime.Parse; the other numeric and date
        /// columns go through DataConvert.
        /// </summary>
        protected override OrderSettlementInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderSettlementInfo aInfo = new OrderSettlementInfo();
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            aInfo.CompanyCode = dr["CompanyCode"].ToString();
            aInfo.PartnerId = DataConvert.ToInt32(dr["PartnerId"]);
            aInfo.PartnerName = dr["PartnerName"].ToString();
            aInfo.DateOfOrder =DataConvert.ToDateTime(dr["DateOfOrder"]);
            aInfo.DateOfWxPay = DataConvert.ToDateTime(dr["DateOfWxPay"]);
            aInfo.TransactionIdOfWxPay = dr["TransactionIdOfWxPay"].ToString();
            aInfo.DeadLineOfSettlement = DataConvert.ToDateTime(dr["DeadLineOfSettlement"]);
            // The three amount columns are turned into text before DataConvert.ToDecimal sees
            // them, so a NULL reaches it as an empty string, not as DBNull.
            aInfo.AmountOfMoney4Order = DataConvert.ToDecimal(dr["AmountOfMoney4Order"].ToString());
            aInfo.AmountOfMoney4Settlement = DataConvert.ToDecimal(dr["AmountOfMoney4Settlement"].ToString());
            aInfo.AmountOfMoney4Commission =DataConvert.ToDecimal(dr["AmountOfMoney4Commission"].ToString());
            return aInfo;
        }

    }
}
