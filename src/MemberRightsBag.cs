/*
 * Maps rows of the Member_RightsBag table to MemberRightsBagInfo objects for the generic BaseDAL.
 * The constructor configures the table and sort, and DataReaderToEntity turns one reader row into
 * an entity. RightsBagBuy in MemberUserRights loads a bag through this class by ProId inside its
 * own transaction.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员权益礼包数据访问层
    /// </summary>
    public class MemberRightsBag : BaseDAL<MemberRightsBagInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberRightsBag()
        {
            // The inherited settings make DateAdded the default sort column, newest first, because
            // _isDesc is true.
            _tableName = "Member_RightsBag";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        protected override MemberRightsBagInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberRightsBagInfo m = new MemberRightsBagInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.Name = DataConvert.ToString(dr["Name"], "");
            m.Remark = DataConvert.ToString(dr["Remark"], "");
            // Services and Vouchers hold JSON array text. RightsBagBuy parses both with
            // JArray.Parse.
            m.Services = DataConvert.ToString(dr["Services"], "");
            m.PointRules = DataConvert.ToString(dr["PointRules"], "");
            m.DiscountRules = DataConvert.ToString(dr["DiscountRules"], "");
            m.Vouchers = DataConvert.ToString(dr["Vouchers"], "");
            m.ProId = DataConvert.ToInt32(dr["ProId"], 0);
            // ValidDate counts months. RightsBagBuy passes it to AddMonths, so 12 gives an expiry
            // one year after the grant.
            m.ValidDate = DataConvert.ToInt32(dr["ValidDate"], 0);
            m.Price = DataConvert.ToDecimal(dr["Price"], 0);
            m.IsVisible = DataConvert.ToInt32(dr["IsVisible"], 0);
            m.OtherServices = DataConvert.ToString(dr["OtherServices"], "");
            m.GzhBuyLimit = DataConvert.ToInt32(dr["GzhBuyLimit"], 0);
            return m;
        }
        #endregion
    }
}
