/*
 * Turns Member_ConsumeDetail rows into MemberConsumeDetailInfo objects with order, product,
 * category, price, points and return fields. The constructor sets the table name and Id key on the
 * inherited base fields. DataReaderToEntity is the only mapping step and reads one row per call.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberConsumeDetail : BaseDAL<MemberConsumeDetailInfo>
	{
		public MemberConsumeDetail()
		{
			_tableName = "Member_ConsumeDetail";
            _primaryKey = "Id";
		}
        /// <summary>
        /// Each column is fetched by name and converted through DataConvert: counts, ids and points
        /// go through ToInt32, prices through ToDecimal, and text through ToString, each with 0 or
        /// an empty string as the second argument. Only DateAdded is converted without such an
        /// argument. A column absent from the query makes the reader indexer throw.
        /// </summary>
        protected override MemberConsumeDetailInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberConsumeDetailInfo model = new MemberConsumeDetailInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.OrderCode = DataConvert.ToString(dr["OrderCode"], "");
            model.Brand = DataConvert.ToString(dr["Brand"], "");
            model.CategoryId = DataConvert.ToInt32(dr["CategoryId"], 0);
            model.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            model.CategoryName = DataConvert.ToString(dr["CategoryName"], "");
            model.RootCateId = DataConvert.ToInt32(dr["RootCateId"], 0);
            // ProPrice and ProPrice1 are separate decimal columns and are read independently;
            // nothing here derives one from the other.
            model.ProPrice = DataConvert.ToDecimal(dr["ProPrice"], 0);
            model.ProPoints = DataConvert.ToInt32(dr["ProPoints"], 0);
            model.ProId = DataConvert.ToInt32(dr["ProId"], 0);
            model.ProName = DataConvert.ToString(dr["ProName"], "");
            model.ProCount = DataConvert.ToInt32(dr["ProCount"], 0);
            model.ProPrice1 = DataConvert.ToDecimal(dr["ProPrice1"], 0);
            model.Status = DataConvert.ToInt32(dr["Status"], 0);
            model.SNCode = DataConvert.ToString(dr["SNCode"], "");
            model.ReturnCount = DataConvert.ToInt32(dr["ReturnCount"], 0);
            model.ReturnPoints = DataConvert.ToInt32(dr["ReturnPoints"], 0);
            return model;
        }
    }
}
