/*
 * Maps rows of the v_MemberUserRightsBags source to VMemberUserRightsBagsInfo objects for the
 * generic BaseDAL. Its rows add RealName, Phone and Price to the columns of a member's bag, and
 * DataReaderToEntity reads them by name.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员用户权益礼包数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class VMemberUserRightsBags : BaseDAL<VMemberUserRightsBagsInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public VMemberUserRightsBags()
        {
            // The source is v_MemberUserRightsBags, sorted by DateAdded descending.
            _tableName = "v_MemberUserRightsBags";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Fills one entity per reader row. RealName, Phone and Price come from the row alongside
        /// the bag columns.
        /// </summary>
        protected override VMemberUserRightsBagsInfo DataReaderToEntity(SqlDataReader dr)
        {
            VMemberUserRightsBagsInfo m = new VMemberUserRightsBagsInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            m.RealName = DataConvert.ToString(dr["RealName"], "");
            m.Phone = DataConvert.ToString(dr["Phone"], "");
            m.ExpireDate = DataConvert.ToDateTime(dr["ExpireDate"]);
            m.Source = DataConvert.ToInt32(dr["Source"], 0);
            m.BagName = DataConvert.ToString(dr["BagName"], "");
            // Price is read as a decimal, with 0 given as the default argument.
            m.Price = DataConvert.ToDecimal(dr["Price"], 0);
            m.SourceOrder = DataConvert.ToString(dr["SourceOrder"], "");
            m.BagUid = DataConvert.ToString(dr["BagUid"], "");
            return m;
        }
        #endregion

    }
}
