/*
 * Maps rows of v_MemberExchangeOrder into vMemberExchangeOrderInfo objects. Each row combines
 * exchange-order fields (points, order code, details, partner, operator, remark) with member
 * fields (phone, real name, card number, join date, level name) and a branch id and name. The
 * constructor sets the source name and Id key on the inherited base fields.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class vMemberExchangeOrder : BaseDAL<vMemberExchangeOrderInfo>
	{
		public vMemberExchangeOrder()
		{
			_tableName = "v_MemberExchangeOrder";
            _primaryKey = "Id";
		}
        /// <summary>
        /// Reads every column by name with DataConvert, using 0 or an empty string as the second
        /// argument except for the two dates. The card column is read as VIPCardNum here, while the
        /// other mappers in this set use VipCardNum. A column missing from the result set makes the
        /// reader indexer throw.
        /// </summary>
        protected override vMemberExchangeOrderInfo DataReaderToEntity(SqlDataReader dr)
        {
            vMemberExchangeOrderInfo model = new vMemberExchangeOrderInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.Points = DataConvert.ToInt32(dr["Points"], 0);
            model.OrderCode = DataConvert.ToString(dr["OrderCode"], "");
            model.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            model.Details = DataConvert.ToString(dr["Details"], "");
            model.PartnerId = DataConvert.ToInt32(dr["PartnerId"], 0);
            model.Phone = DataConvert.ToString(dr["Phone"], "");
            model.RealName = DataConvert.ToString(dr["RealName"], "");
            model.VIPCardNum = DataConvert.ToString(dr["VIPCardNum"], "");
            model.JoinDate = DataConvert.ToDateTime(dr["JoinDate"]);
            model.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            model.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            model.LevelName = DataConvert.ToString(dr["LevelName"], "");
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            model.BranchId = DataConvert.ToInt32(dr["BranchId"],0);
            model.BranchName = DataConvert.ToString(dr["BranchName"], "");
            return model;
        }
    }
}
