/*
 * Handles the Member_ExchangeOrder table: it maps rows to MemberExchangeOrderInfo and runs the
 * member points-exchange stored procedure. MemberPointExchange hands all order, member, shop and
 * operator values to proc_Mem_PointExchange on the inherited _sqlCon. It then returns the
 * procedure's text message through an out parameter instead of returning data.
 */
using System.Data;
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberExchangeOrder : BaseDAL<MemberExchangeOrderInfo>
	{
		public MemberExchangeOrder()
		{
			_tableName = "Member_ExchangeOrder";
            _primaryKey = "Id";
		}
        /// <summary>
        /// Reads each column by name with DataConvert, using 0 or an empty string as the second
        /// argument; DateAdded has none.
        /// </summary>
        protected override MemberExchangeOrderInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberExchangeOrderInfo model = new MemberExchangeOrderInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.Points = DataConvert.ToInt32(dr["Points"], 0);
            model.ServicePoints = DataConvert.ToInt32(dr["ServicePoints"], 0);
            model.OrderCode = DataConvert.ToString(dr["OrderCode"], "");
            model.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            model.Details = DataConvert.ToString(dr["Details"], "");
            model.OrderMoney = DataConvert.ToDecimal(dr["OrderMoney"], 0);
            model.PartnerId = DataConvert.ToInt32(dr["PartnerId"], 0);
            model.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            model.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            model.PayType = DataConvert.ToInt32(dr["PayType"], 0);
            model.Supplier = DataConvert.ToString(dr["Supplier"], "");
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            return model;
        }

        /// <summary>
        /// 会员积分兑换
        /// </summary>
        public void MemberPointExchange(string orderCode,decimal orderMoney, int point,string details,string remark,
            int memberId,int shopId,string shopName,int userId,string userName, string comCode,out string errMsg)
        {
            // The output parameter @msg must remain the last array element, because the result is
            // read back with parameters.Length - 1. It is sized at 200 VarChar characters, so a
            // longer message from the procedure is cut to that size.
            SqlParameter[] parameters = {
                    new SqlParameter("@OrderCode", orderCode),
                    new SqlParameter("@OrderMoney", orderMoney),
                    new SqlParameter("@Points", point),
                    new SqlParameter("@Details", details),
                    new SqlParameter("@Remark", remark),
                    new SqlParameter("@MemberId", memberId),
                    new SqlParameter("@ShopId", shopId),
                    new SqlParameter("@ShopName", shopName),
                    new SqlParameter("@UserIdAdded", userId),
                    new SqlParameter("@UserNameAdded", userName),
                    new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter{ParameterName="@msg",SqlDbType=SqlDbType.VarChar,Size=200,Direction=ParameterDirection.Output}
                                   };
            // The DataSet returned by the procedure is not used and is disposed straight away by
            // the using block. The call is made only for its side effects and the output
            // parameter, whose value is available once ExecuteDataset has returned.
            using (SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_PointExchange", parameters))
            {
                // If the procedure leaves @msg as DBNull, ToString yields an empty string, so
                // errMsg is empty in that case.
                string msg = parameters[parameters.Length - 1].Value.ToString();
                errMsg = msg;
            }
        }

    }
}
