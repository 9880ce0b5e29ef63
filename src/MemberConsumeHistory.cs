/*
 * Maps Member_ConsumeHistory rows, which hold order-level totals, discounts, shop, operator and
 * member details, into MemberConsumeHistoryInfo objects. The constructor sets the table name and
 * Id key on the inherited base fields, and DataReaderToEntity converts one reader row per call.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberConsumeHistory : BaseDAL<MemberConsumeHistoryInfo>
	{
		public MemberConsumeHistory()
		{
			_tableName = "Member_ConsumeHistory";
            _primaryKey = "Id";
		}
        /// <summary>
        /// Reads every field by column name, so the select list must include all of them or the
        /// reader throws IndexOutOfRangeException. Money fields (OrderMoney, DepositMoney and the
        /// three discount columns) go through ToDecimal with 0 as the second argument. Counts and
        /// ids go through ToInt32 with 0, and text goes through ToString with an empty string.
        /// </summary>
        protected override MemberConsumeHistoryInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberConsumeHistoryInfo model = new MemberConsumeHistoryInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.Points = DataConvert.ToInt32(dr["Points"], 0);
            model.ServicePoints = DataConvert.ToInt32(dr["ServicePoints"], 0);
            model.OrderCode = DataConvert.ToString(dr["OrderCode"], "");
            // OrderDate, like DateAdded, is converted with no second argument, unlike every other
            // column in this mapper.
            model.OrderDate = DataConvert.ToDateTime(dr["OrderDate"]);
            model.Source = DataConvert.ToInt32(dr["Source"], 0);
            model.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            model.Details = DataConvert.ToString(dr["Details"], "");
            model.OrderMoney = DataConvert.ToDecimal(dr["OrderMoney"], 0);
            model.Phone = DataConvert.ToString(dr["Phone"], "");
            model.VipCardNum = DataConvert.ToString(dr["VipCardNum"], "");
            model.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            model.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            model.ShopId = DataConvert.ToInt32(dr["ShopId"], 0);
            model.ShopName = DataConvert.ToString(dr["ShopName"], "");
            model.Status = DataConvert.ToInt32(dr["Status"], 0);
            model.DepositMoney = DataConvert.ToDecimal(dr["DepositMoney"], 0);
            // Discount, VoucherDiscount and VipDiscount are read as three independent decimals;
            // this mapper does not combine them with OrderMoney.
            model.Discount = DataConvert.ToDecimal(dr["Discount"], 0);
            model.VoucherDiscount = DataConvert.ToDecimal(dr["VoucherDiscount"], 0);
            model.VipDiscount = DataConvert.ToDecimal(dr["VipDiscount"], 0);
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            model.MemberStatus = DataConvert.ToInt32(dr["MemberStatus"], 0);
            return model;
        }
    }
}
