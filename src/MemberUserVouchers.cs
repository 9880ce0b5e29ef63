/*
 * Maps rows of the Member_UserVouchers table to MemberUserVouchersInfo objects for the generic
 * BaseDAL. RightsBagBuy inserts one row of this kind for each voucher unit in a granted bag, and
 * DataReaderToEntity reads such rows back column by column.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员用户权益代金券数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class MemberUserVouchers : BaseDAL<MemberUserVouchersInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberUserVouchers()
        {
            // The inherited settings sort rows by DateAdded descending.
            _tableName = "Member_UserVouchers";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Every column listed must be present in the reader, because each one is read by name.
        /// </summary>
        protected override MemberUserVouchersInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberUserVouchersInfo m = new MemberUserVouchersInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            m.VoucherId = DataConvert.ToInt32(dr["VoucherId"], 0);
            m.VoucherNum = DataConvert.ToString(dr["VoucherNum"], "");
            m.Status = DataConvert.ToInt32(dr["Status"], 0);
            m.SendType = DataConvert.ToInt32(dr["SendType"], 0);
            m.UseOrder = DataConvert.ToString(dr["UseOrder"], "");
            // UseDate is read with DataConvert.ToDateTime without a default argument. RightsBagBuy
            // does not set UseDate when it creates vouchers.
            m.UseDate = DataConvert.ToDateTime(dr["UseDate"]);
            m.BagName = DataConvert.ToString(dr["BagName"], "");
            m.VoucherName = DataConvert.ToString(dr["VoucherName"], "");
            m.SourceOrder = DataConvert.ToString(dr["SourceOrder"], "");
            return m;
        }
        #endregion

    }
}
