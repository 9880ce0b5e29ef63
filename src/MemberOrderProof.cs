/*
 * Maps Member_OrderProof rows, which carry order code and date, source, money, member contact,
 * operator, shop and deposit details, into MemberOrderProofInfo objects. The constructor sets the
 * table name and Id key on the inherited base fields.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberOrderProof : BaseDAL<MemberOrderProofInfo>
	{
		public MemberOrderProof()
		{
			_tableName = "Member_OrderProof";
            _primaryKey = "Id";
		}
        /// <summary>
        /// Converts one row per call by column name. OrderMoney and DepositMoney go through
        /// ToDecimal with 0, and ids and Source through ToInt32 with 0. OrderDate and DateAdded go
        /// through ToDateTime with no second argument. A column missing from the result set makes
        /// the reader indexer throw.
        /// </summary>
        protected override MemberOrderProofInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberOrderProofInfo model = new MemberOrderProofInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.OrderCode = DataConvert.ToString(dr["OrderCode"], "");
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
            model.DepositMoney = DataConvert.ToDecimal(dr["DepositMoney"], 0);
            return model;
        }
    }
}
