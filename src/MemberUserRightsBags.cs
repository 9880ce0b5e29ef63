/*
 * Gives data access to the Member_UserRightsBags table, which holds one row per bag granted to a
 * member. It also builds a paged, filtered report through a stored procedure.
 * GetUserRightsBagsRecord reads filters and paging from a JSON object and runs
 * proc_Mem_GetUserRightsBagsRecord. It throws if @msg is non-empty. Otherwise it returns the
 * paging totals together with a Data array holding one object per result row.
 */
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员用户权益礼包数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity,添加GetUserRightsBagsRecord方法.
    /// </remarks>
    /// </summary>
    public class MemberUserRightsBags : BaseDAL<MemberUserRightsBagsInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberUserRightsBags()
        {
            // The inherited settings sort by DateAdded descending.
            _tableName = "Member_UserRightsBags";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Reads each column by name. ShopId and ShopName are the values that RightsBagBuy stores
        /// from its optional arguments.
        /// </summary>
        protected override MemberUserRightsBagsInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberUserRightsBagsInfo m = new MemberUserRightsBagsInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            m.ExpireDate = DataConvert.ToDateTime(dr["ExpireDate"]);
            m.Source = DataConvert.ToInt32(dr["Source"], 0);
            m.BagName = DataConvert.ToString(dr["BagName"], "");
            m.SourceOrder = DataConvert.ToString(dr["SourceOrder"], "");
            m.BagUid = DataConvert.ToString(dr["BagUid"], "");
            m.ShopId = DataConvert.ToInt32(dr["ShopId"], 0);
            m.ShopName = DataConvert.ToString(dr["ShopName"], "");
            return m;
        }
        #endregion 

        /// <summary>
        /// 获取会员权益记录
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="shopId"></param>
        /// <param name="jsonPara"></param>
        /// <returns></returns>
        public JObject GetUserRightsBagsRecord(string companyCode, int shopId, JObject jsonPara)
        {
            JObject json = new JObject();
            // Missing filters fall back to empty strings or 0, and these are passed to the
            // procedure unchanged.
            string phone = jsonPara.GetValueExt("Phone", "");
            int bagId = jsonPara.GetValueExt("BagId", 0);
            int source = jsonPara.GetValueExt("Source", 0);
            string startDate = jsonPara.GetValueExt("StartDate", "");
            string endDate = jsonPara.GetValueExt("EndDate", "");
            // Paging defaults to page 1 with 15 rows when PageIndex or PageSize is missing.
            int pageIndex = jsonPara.GetValueExt("PageIndex", 1);
            int pageSize = jsonPara.GetValueExt("PageSize", 15);
            var pageInfo = new PageInfo() { PageIndex = pageIndex, PageSize = pageSize };
            var jArr = new JArray();
            // The last three parameters are outputs in a fixed order (TotalPages, TotalRows,
            // @msg). The index arithmetic below depends on that order.
            SqlParameter[] prams ={
                    new SqlParameter("@CompanyCode",companyCode),
                    new SqlParameter("@ShopId",shopId),
                    new SqlParameter("@Phone",phone),
                    new SqlParameter("@BagId",bagId),
                    new SqlParameter("@Source",source),
                    new SqlParameter("@StartDate",startDate),
                    new SqlParameter("@EndDate",endDate),
                    new SqlParameter("@PageIndex",pageIndex),
                    new SqlParameter("@PageSize",pageSize),
                    new SqlParameter("@TotalPages",SqlDbType.Int,8){Direction=ParameterDirection.Output},
                    new SqlParameter("@TotalRows",SqlDbType.Int,8){Direction=ParameterDirection.Output},
                    new SqlParameter("@msg",SqlDbType.VarChar,500){Direction=ParameterDirection.Output}
                };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetUserRightsBagsRecord", prams))
            {
                // @msg is checked first. A non-empty message throws MyException before any totals
                // or rows are read.
                string msg = prams[prams.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // prams.Length - 3 is @TotalPages and prams.Length - 2 is @TotalRows. A null or
                // unconvertible value is passed to DataConvert with a default of 0.
                pageInfo.TotalPages = DataConvert.ToInt32(prams[prams.Length - 3].Value, 0);
                pageInfo.TotalRows = DataConvert.ToInt32(prams[prams.Length - 2].Value, 0);
                // If the procedure returns no table or no rows, Data stays an empty array while
                // the totals still come from the outputs.
                if (ds.Tables.Count > 0)
                {
                    var dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each row becomes a flat JSON object. Price and the phone and name
                            // columns come from the procedure's result, not from the bag table
                            // alone.
                            jArr.Add(
                            new JObject(
                                 new JProperty("Id", DataConvert.ToInt32(dr["Id"], 0)),
                                 new JProperty("BagId", DataConvert.ToInt32(dr["BagId"], 0)),
                                 new JProperty("BagName", dr["BagName"].ToString()),
                                 new JProperty("Price", DataConvert.ToDecimal(dr["Price"], 0)),
                                 new JProperty("MemberId", DataConvert.ToInt32(dr["MemberId"], 0)),
                                 new JProperty("CompanyCode", dr["CompanyCode"].ToString()),
                                 new JProperty("RealName", dr["RealName"].ToString()),
                                 new JProperty("Phone", dr["Phone"].ToString()),
                                 new JProperty("DateAdded", DataConvert.ToDateTime(dr["DateAdded"])),
                                 new JProperty("ExpireDate", DataConvert.ToDateTime(dr["ExpireDate"])),
                                 new JProperty("SourceOrder", dr["SourceOrder"].ToString()),
                                 new JProperty("Source", DataConvert.ToInt32(dr["Source"], 0)),
                                 new JProperty("BagUid", dr["BagUid"].ToString())
                                )
                            );
                        }
                    }
                }
                // The PageInfo is serialized and parsed back, so the result carries its
                // properties, including the totals set above.
                json = JObject.Parse(JsonConvert.SerializeObject(pageInfo));
                // Data is added last, next to the paging fields, giving a shape like { PageIndex:
                // 1, PageSize: 15, TotalPages, TotalRows, Data: [...] }.
                json.SetProperty("Data", jArr);
            }
            return json;
        }
    }
}
