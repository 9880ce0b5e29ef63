/*
 * Maps Member_Vouchers rows, which name a voucher with its bag, category and integer face value,
 * into MemberVouchersInfo objects. The constructor sets the Id key and a DateAdded sort with the
 * descending flag on.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberVouchers : BaseDAL<MemberVouchersInfo>
	{
		public MemberVouchers()
		{
			_tableName = "Member_Vouchers";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
		}
        /// <summary>
        /// Reads each column by name, so all ten must be selected. FaceValue is converted with
        /// ToInt32, so any fractional part in the stored value does not reach the model in decimal
        /// form.
        /// </summary>
        protected override MemberVouchersInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberVouchersInfo model = new MemberVouchersInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.Name = DataConvert.ToString(dr["Name"], "");
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            model.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            model.BagName = DataConvert.ToString(dr["BagName"], "");
            model.CateId = DataConvert.ToInt32(dr["CateId"], 0);
            model.CateName = DataConvert.ToString(dr["CateName"], "");
            model.FaceValue = DataConvert.ToInt32(dr["FaceValue"], 0);
            return model;
        }
    }
}
