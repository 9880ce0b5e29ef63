/*
 * Maps Member_InShopDetail rows, which hold per-shop member figures such as KF, points, order
 * totals and last consumption date, into MemberInShopDetailInfo objects. The constructor also sets
 * the Id key and a DateAdded sort with the descending flag on.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberInShopDetail : BaseDAL<MemberInShopDetailInfo>
	{
		public MemberInShopDetail()
		{
			_tableName = "Member_InShopDetail";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
		}
        /// <summary>
        /// Reads one row per call by column name, so every listed column must be in the result set.
        /// TotalOrderMoney goes through ToDecimal with 0, and the counters and ids through ToInt32
        /// with 0.
        /// </summary>
        protected override MemberInShopDetailInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberInShopDetailInfo model = new MemberInShopDetailInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            model.ShopId = DataConvert.ToInt32(dr["ShopId"], 0);
            model.ShopName = DataConvert.ToString(dr["ShopName"], "");
            model.KFId = DataConvert.ToInt32(dr["KFId"], 0);
            model.KFName = DataConvert.ToString(dr["KFName"], "");
            model.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            model.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            model.Points = DataConvert.ToInt32(dr["Points"], 0);
            model.ServicePoints = DataConvert.ToInt32(dr["ServicePoints"], 0);
            model.TotalOrderCount = DataConvert.ToInt32(dr["TotalOrderCount"], 0);
            model.TotalOrderMoney = DataConvert.ToDecimal(dr["TotalOrderMoney"], 0);
            // LastConsumerDate is converted without a second argument, like DateAdded.
            model.LastConsumerDate = DataConvert.ToDateTime(dr["LastConsumerDate"]);
            return model;
        }
    }
}
