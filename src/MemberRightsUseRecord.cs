/*
 * Maps rows of the Member_RightsUseRecord table to MemberRightsUseRecordInfo objects for the
 * generic BaseDAL. The constructor configures the table and the default newest-first sort, and
 * DataReaderToEntity copies each column into the entity by name.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员权益使用记录数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class MemberRightsUseRecord : BaseDAL<MemberRightsUseRecordInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberRightsUseRecord()
        {
            // These inherited settings name the table, its Id key and a descending DateAdded
            // order.
            _tableName = "Member_RightsUseRecord";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Every column named here must exist in the reader's result set, because each one is read
        /// by name.
        /// </summary>
        protected override MemberRightsUseRecordInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberRightsUseRecordInfo m = new MemberRightsUseRecordInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            // BagId, MemberId and ProId link a use record to a bag, a member and a service.
            // ExchangeCount holds how many uses one exchange consumed.
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            m.ProId = DataConvert.ToInt32(dr["ProId"], 0);
            m.ExchangeCount = DataConvert.ToInt32(dr["ExchangeCount"], 0);
            m.Remark = DataConvert.ToString(dr["Remark"], "");
            m.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            m.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            m.BranchId = DataConvert.ToInt32(dr["BranchId"], 0);
            m.BranchName = DataConvert.ToString(dr["BranchName"], "");
            m.ExchangeOrder = DataConvert.ToString(dr["ExchangeOrder"], "");
            m.BagUid = DataConvert.ToString(dr["BagUid"], "");
            return m;
        }
        #endregion

    }
}
