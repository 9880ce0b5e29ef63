/*
 * Maps rows of the Member_RightsBagQRCode table to MemberRightsBagQRCodeInfo objects for the
 * generic BaseDAL. The constructor sets the table, key and sort, and DataReaderToEntity fills one
 * entity from one reader row.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员权益礼包二维码数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class MemberRightsBagQRCode : BaseDAL<MemberRightsBagQRCodeInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberRightsBagQRCode()
        {
            // Sorting defaults to DateAdded descending, so the newest rows come first.
            _tableName = "Member_RightsBagQRCode";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        protected override MemberRightsBagQRCodeInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberRightsBagQRCodeInfo m = new MemberRightsBagQRCodeInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            // The four QR code columns are read by their exact names as strings, with an empty
            // string supplied as the default.
            m.QRCode1496 = DataConvert.ToString(dr["QRCode1496"], "");
            m.QRCode1884 = DataConvert.ToString(dr["QRCode1884"], "");
            m.QRCode4092 = DataConvert.ToString(dr["QRCode4092"], "");
            m.QRCode540 = DataConvert.ToString(dr["QRCode540"], "");
            return m;
        }
        #endregion
    }
}
