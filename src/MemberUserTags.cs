/*
 * Provides data access for rows in Member_UserTags through BaseDAL, sorted by Id, not descending.
 * It adds one query that counts a tag's members within a shop through a stored procedure. That
 * query uses the same convention of a trailing @msg output and a thrown MyException.
 */
using Newtonsoft.Json.Linq;
using CydeDex.Model;
using CydeDex.utility;
using System.Data;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class MemberUserTags : BaseDAL<MemberUserTagsInfo>
    {
        public MemberUserTags()
        {
            this._tableName = "Member_UserTags";
            this._primaryKey = "Id";
            this._sortField = "Id";
            this._isDesc = false;
        }

        public int GetTagUserCount_InShop(string comCode, int shopId, int tagId)
        {
            SqlParameter[] arr = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
                new SqlParameter("@ShopId",shopId),
                new SqlParameter("@TagId",tagId),
                new SqlParameter(){ParameterName="@MemberCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@msg",SqlDbType=SqlDbType.VarChar, Size=500,Direction=ParameterDirection.Output}
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_TagUserCount_InShop", arr))
            {
                string msg = arr[arr.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                return DataConvert.ToInt32(arr[arr.Length - 2].Value, 0);
            }
           
        }
    }
}
