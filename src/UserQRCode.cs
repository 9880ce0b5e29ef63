/*
 * Maps Member_LoginUser_QRCode rows to UserQRCodeInfo objects, converting every column through
 * DataConvert instead of the Parse calls used in the order classes.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
    public class UserQRCode : BaseDAL<UserQRCodeInfo>
    {
        public UserQRCode()
        {
            // Only the table name is set here; no key column is assigned, so _primaryKey keeps
            // whatever value BaseDAL gives it.
            this._tableName = "Member_LoginUser_QRCode";
        }

        protected override UserQRCodeInfo DataReaderToEntity(SqlDataReader dr)
        {
            UserQRCodeInfo userInfo = new UserQRCodeInfo();
            userInfo.Id = DataConvert.ToInt32(dr["Id"]);
            userInfo.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            userInfo.QRCode = DataConvert.ToString(dr["QRCode"]);
            userInfo.RealName = DataConvert.ToString(dr["RealName"]);
            userInfo.Phone = DataConvert.ToString(dr["Phone"]); ;
            userInfo.UserId = DataConvert.ToInt32(dr["UserId"]);
            return userInfo;
        }
    }
}
