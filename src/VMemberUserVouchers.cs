/*
 * Maps rows of the v_MemberUserVouchers source to VMemberUserVouchersInfo objects for the generic
 * BaseDAL. Its rows combine a member's voucher with ExpireDate and FaceValue, and
 * DataReaderToEntity reads every column by name.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员用户代金券使用明细数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class VMemberUserVouchers : BaseDAL<VMemberUserVouchersInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public VMemberUserVouchers()
        {
            // Rows come from v_MemberUserVouchers, sorted by DateAdded descending.
            _tableName = "v_MemberUserVouchers";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Builds one entity per reader row. Use and expiry dates are read without a default
        /// argument.
        /// </summary>
        protected override VMemberUserVouchersInfo DataReaderToEntity(SqlDataReader dr)
        {
            VMemberUserVouchersInfo m = new VMemberUserVouchersInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            m.VoucherId = DataConvert.ToInt32(dr["VoucherId"], 0);
            m.VoucherName = DataConvert.ToString(dr["VoucherName"], "");
            m.VoucherNum = DataConvert.ToString(dr["VoucherNum"], "");
            m.Status = DataConvert.ToInt32(dr["Status"], 0);
            m.SendType = DataConvert.ToInt32(dr["SendType"], 0);
            m.UseOrder = DataConvert.ToString(dr["UseOrder"], "");
            m.UseDate = DataConvert.ToDateTime(dr["UseDate"]);
            m.ExpireDate = DataConvert.ToDateTime(dr["ExpireDate"]);
            // FaceValue is read as an integer with a default of 0.
            m.FaceValue = DataConvert.ToInt32(dr["FaceValue"],0);
            return m;
        }
        #endregion

    }
}
