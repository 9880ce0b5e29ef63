/*
 * Maps rows of Copartner_OrderDetail to OrderDetailInfo line items keyed by Id. The constructor
 * names the table and key in inherited fields, and DataReaderToEntity converts the reader's
 * current row.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class OrderDetail : BaseDAL<OrderDetailInfo>
    {
        public OrderDetail()
		{
			this._tableName = "Copartner_OrderDetail";
			this._primaryKey = "Id";
		}

        /// <summary>
        /// Needs every listed column in the result set; a missing name makes the SqlDataReader
        /// indexer throw IndexOutOfRangeException.
        /// </summary>
        protected override OrderDetailInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderDetailInfo aInfo = new OrderDetailInfo();
            // Id, SKUId and StandardId are parsed from their text with int.Parse, so NULL or
            // non-numeric values throw, while the money and count columns go through DataConvert
            // instead.
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.CompanyCode = dr["CompanyCode"].ToString();
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            aInfo.SKUId = int.Parse(dr["SKUId"].ToString());
            aInfo.SKUName = dr["SKUName"].ToString();
            aInfo.ShortDesc = dr["ShortDesc"].ToString();
            aInfo.StandardId = int.Parse(dr["StandardId"].ToString());
            aInfo.StandardName = dr["StandardName"].ToString();
            aInfo.StandardImage = dr["StandardImage"].ToString();
            aInfo.StandardPrice = DataConvert.ToDecimal(dr["StandardPrice"]);
            aInfo.StandardPrice1 = DataConvert.ToDecimal(dr["StandardPrice1"]);
            aInfo.StandardCount = DataConvert.ToInt32(dr["StandardCount"]);
            aInfo.StandardSendCount = DataConvert.ToInt32(dr["StandardSendCount"]);
            aInfo.SubPrice = DataConvert.ToDecimal(dr["SubPrice"]);
            aInfo.Commission = DataConvert.ToDecimal(dr["Commission"]);
            aInfo.SubCommission = DataConvert.ToDecimal(dr["SubCommission"]);
            aInfo.Category = dr["Category"].ToString();
            aInfo.Brand = dr["Brand"].ToString();
            return aInfo;
        }

    }
}
