/*
 * Builds a member report for a company from one of three stored procedures, returning either a
 * paged JSON result or the string from a spreadsheet export. Both public methods read the same
 * request fields and turn the date range into a day count for per-day averages. They pick the
 * procedure from accessControl and shopId, and throw MyException when the procedure's @msg output
 * is non-empty. The first result table becomes a JArray of row objects plus a totals object: the
 * shop layout when Type is 1, or the per-user layout for every other Type. ReportForMemberData
 * pages the rows and wraps them with the paging info, while ReportForMemberExport passes rows,
 * totals and a header/key table to ExcelHelper.Export.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// Holds no per-call state beyond the connection string; every method builds its own parameter
    /// array and accumulators, so calls do not depend on one another or on their order.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Read once per instance from the PSIDB connection string entry; if that entry is absent
        /// the indexer yields null and constructing a Report fails before any method can run.
        /// </summary>
        protected string _sqlCon = ConfigurationManager.ConnectionStrings["PSIDB"].ConnectionString;
        /// <summary>
        /// 获取会员报表
        /// </summary>
        /// <param name="jsonPara"></param>
        /// <returns></returns>
        public JObject ReportForMemberData(string comCode, int accessControl, int shopId, JObject jsonPara)
        {
            // The result has the serialized PageInfo properties at the top level plus "Data"
            // (paged rows) and "Total"; when the procedure returns no rows, jsonTotal stays an
            // empty object, so callers receive "Total": {} rather than null.
            JObject jsonObj = new JObject();
            JArray jsonRows = new JArray();
            JObject jsonTotal = new JObject();
            // Type is sent to the procedure as @Type and also picks the row layout below: 1 gives
            // the shop layout, and any other value, 0 included, goes through the per-user branch.
            int type = jsonPara.GetValueExt<int>("Type", 0);//0-员工账号 1-门店账号 2-客服账号
            // PageIndex defaults to 1 and PageSize to 15; both are sent to the procedure and
            // copied into pInfo for the paging step at the end.
            int pageIndex = jsonPara.GetValueExt<int>("PageIndex", 1);
            int pageSize = jsonPara.GetValueExt<int>("PageSize", 15);
            // A missing date falls back to DateTime.MinValue; if both dates are missing, their
            // difference is zero and dayNum becomes 1.
            DateTime startDate = jsonPara.GetValueExt<DateTime>("StartDate", DateTime.MinValue);
            DateTime endDate = jsonPara.GetValueExt<DateTime>("EndDate", DateTime.MinValue);
            //日均消费等需要用到天数
            TimeSpan ts = endDate - startDate;
            // Days keeps only whole days and drops the remainder: dates 36 hours apart give 1, and
            // 20 hours apart give 0. The sign follows the order, so an end date before the start
            // gives a negative count.
            int dayNum = ts.Days;
            // Only exactly zero is replaced, because dayNum divides MoneyPerDay and MembersPerDay,
            // and a decimal division by zero would throw; a same-day range therefore reports
            // per-day values equal to the period totals.
            if (dayNum == 0)
            {
                dayNum = 1;
            }
            // pInfo is handed to GetPagingInfo and afterwards serialized as the top level of the
            // returned object, so its properties become the paging fields of the response.
            PageInfo pInfo = new PageInfo()
            {
                PageIndex = pageIndex,
                PageSize = pageSize
            };
            // With accessControl equal to 1 the detail procedures are used, chosen by shopId; any
            // other value takes the else branch, which calls proc_Mem_Report4MemData_V2 without a
            // shop filter.
            if (accessControl == 1) //权限控制
            {
                SqlParameter[] parameters;
                string procName;
                // A positive shopId adds @ShopId and targets the shop procedure; zero or a
                // negative id uses the platform variant, which has no @ShopId parameter.
                if (shopId > 0) //门店公众号或企业号
                {
                    // Keep @msg as the final element: the error check reads parameters[Length -
                    // 1], so a parameter appended after it would be read as the message instead.
                    parameters = new SqlParameter[]
                    {
                        new SqlParameter("@Type", type),
                        new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter("@ShopId", shopId),
                        new SqlParameter("@StartDate", startDate),
                        new SqlParameter("@EndDate", endDate),
                        new SqlParameter("@PageIndex", pageIndex),
                        new SqlParameter("@PageSize", pageSize),
                        new SqlParameter()
                        {
                            ParameterName="@TotalPages",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@TotalRows",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@msg",
                            SqlDbType=SqlDbType.VarChar,
                            Size=200,
                            Direction=ParameterDirection.Output
                        }
                    };
                    // Same parameter set as the platform variant plus @ShopId; the two procedure
                    // names are the only other difference between these branches.
                    procName = "proc_Mem_Report4MemData_InShopDetail_V2";
                }
                else //平台公众号或企业号
                {
                    // Identical to the shop array except for @ShopId, with @msg again last so the
                    // shared error check below still finds it.
                    parameters = new SqlParameter[]
                    {
                        new SqlParameter("@Type", type),
                        new SqlParameter("@CompanyCode", comCode),
                        new SqlParameter("@StartDate", startDate),
                        new SqlParameter("@EndDate", endDate),
                        new SqlParameter("@PageIndex", pageIndex),
                        new SqlParameter("@PageSize", pageSize),
                        new SqlParameter()
                        {
                            ParameterName="@TotalPages",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@TotalRows",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@msg",
                            SqlDbType=SqlDbType.VarChar,
                            Size=200,
                            Direction=ParameterDirection.Output
                        }
                    };
                    procName = "proc_Mem_Report4MemData_InShopDetailOfPlatform_V2";
                }
                // The DataSet is disposed on leaving this block, on the normal return and also
                // when MyException is thrown.
                using (DataSet ds = SqlHelper.ExecuteDataset(this._sqlCon, CommandType.StoredProcedure, procName, parameters))
                {
                    // The @msg output is read only after execution; a DBNull value converts to an
                    // empty string, so a procedure that sets no message lets processing continue.
                    string result = parameters[parameters.Length - 1].Value.ToString();
                    if (!String.IsNullOrEmpty(result))
                    {
                        // Any non-empty message aborts the report, even if the procedure also
                        // returned rows; the message text becomes the exception message.
                        throw new MyException(result);
                    }
                    // A missing table and an empty table both skip row building, leaving jsonRows
                    // empty and jsonTotal as {}.
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // In the shop layout each field is stored as a JSON number (int, or
                            // decimal for OrderMoney), which lets the totals below be summed
                            // straight back out of jsonRows.
                            if (type == 1) //门店（明细）
                            {
                                // RowId numbers rows from 1 in the order the procedure returned
                                // them, across the whole table and before paging, so rows on later
                                // pages keep their overall position.
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    string shopName = dr["ShopName"].ToString();
                                    // A ShopName of "0" is shown as "平台" instead of the raw value;
                                    // every other name is passed through unchanged.
                                    if (shopName == "0")
                                    {
                                        shopName = "平台";
                                    }
                                    jsonRows.Add(new JObject()
                                    {
                                        { "RowId",i},
                                        { "ShopName",shopName },
                                        { "TotalCustomer",dr["TotalCustomer"].ToInt32()},
                                        { "TotalLingSan",dr["TotalLingSan"].ToInt32()},
                                        { "NewLingSan",dr["NewLingSan"].ToInt32()},
                                        { "TotalLinShi",dr["TotalLinShi"].ToInt32()},
                                        { "NewLinShi",dr["NewLinShi"].ToInt32()},
                                        { "TotalMembers",dr["TotalMembers"].ToInt32()},
                                        { "NewMemberNum",dr["NewMemberNum"].ToInt32()},
                                        { "NewGZHMemberNum",dr["NewGZHMemberNum"].ToInt32()},
                                        { "NewQYWXMemberNum",dr["NewQYWXMemberNum"].ToInt32()},
                                        { "LostMemberNum",dr["LostMemberNum"].ToInt32()},
                                        { "LostGZHMemberNum",dr["LostGZHMemberNum"].ToInt32()},
                                        { "LostQYWXMemberNum",dr["LostQYWXMemberNum"].ToInt32()},
                                        { "OrderCount",dr["OrderCount"].ToInt32()},
                                        { "OrderMoney",dr["OrderMoney"].ToDecimal()}
                                    });
                                    i++;
                                }
                                // Each total is summed from the rows just built, reading the same
                                // key as an int or decimal; for example, OrderCount values 3 and 5
                                // in two rows give 8.
                                jsonTotal = new JObject()
                                {
                                    { "TotalCustomer",jsonRows.Sum(u=>u.Value<int>("TotalCustomer"))},
                                    { "TotalLingSan",jsonRows.Sum(u=>u.Value<int>("TotalLingSan"))},
                                    { "NewLingSan",jsonRows.Sum(u=>u.Value<int>("NewLingSan"))},
                                    { "TotalLinShi",jsonRows.Sum(u=>u.Value<int>("TotalLinShi"))},
                                    { "NewLinShi",jsonRows.Sum(u=>u.Value<int>("NewLinShi"))},
                                    { "TotalMembers",jsonRows.Sum(u=>u.Value<int>("TotalMembers"))},
                                    { "NewMemberNum",jsonRows.Sum(u=>u.Value<int>("NewMemberNum"))},
                                    { "NewGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("NewGZHMemberNum"))},
                                    { "NewQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("NewQYWXMemberNum"))},
                                    { "LostMemberNum",jsonRows.Sum(u=>u.Value<int>("LostMemberNum"))},
                                    { "LostGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("LostGZHMemberNum"))},
                                    { "LostQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("LostQYWXMemberNum"))},
                                    { "OrderCount",jsonRows.Sum(u=>u.Value<int>("OrderCount"))},
                                    { "OrderMoney",jsonRows.Sum(u=>u.Value<decimal>("OrderMoney"))}
                                };
                            }
                            else //客服
                            {
                                // In this layout most row values are written as strings, so totals
                                // are kept in these running locals while iterating rather than
                                // recomputed from jsonRows afterwards.
                                int totalMembers = 0;
                                int members = 0;
                                int fans = 0;
                                int chatmembercount = 0;
                                decimal orderMoneyAll = 0m;
                                int orderCountAll = 0;
                                int evaluationCountAll = 0;
                                // Holds the sum of average score times evaluation count per row,
                                // not a sum of averages, so that dividing by evaluationCountAll at
                                // the end gives a weighted average.
                                decimal evaluationScoreAll = 0m;
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    totalMembers += DataConvert.ToInt32(dr["TotalMembers"]);
                                    // The row's member count is kept in mbcount as well as added
                                    // to the total, because the row's MembersPerDay below needs
                                    // it.
                                    int mbcount = DataConvert.ToInt32(dr["Members"]);
                                    members += mbcount;
                                    fans += DataConvert.ToInt32(dr["MemberFans"]);
                                    chatmembercount += DataConvert.ToInt32(dr["ChatMemberCount"]);
                                    // OrderCount and OrderMoney are checked for an empty string
                                    // first, which is how DBNull converts, so rows without orders
                                    // contribute 0 to both sums and the averages.
                                    int orderCount = (dr["OrderCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderCount"]));
                                    decimal orderMoney = (dr["OrderMoney"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderMoney"]));
                                    evaluationCountAll += (dr["OrderEvaluationCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Weighting example: average 4.0 over 10 evaluations adds 40,
                                    // and average 5.0 over 2 adds 10; the total later shows 50 /
                                    // 12 = "4.17", not the plain mean 4.50. Only the score column
                                    // is checked for empty here, not the count it is multiplied
                                    // by.
                                    evaluationScoreAll += (dr["OrderEvaluationAvgScore"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderEvaluationAvgScore"]) * DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    orderMoneyAll += orderMoney;
                                    orderCountAll += orderCount;
                                    // MoneyPerPeople is orderMoney / orderCount, so 300 over 4
                                    // orders gives "75.00", or "0" with no decimals when there are
                                    // no orders. MoneyPerDay with 300 over dayNum 7 gives "42.86".
                                    // MembersPerDay casts to decimal first, so 5 members over 2
                                    // days gives "2.50", not the integer 2.
                                    jsonRows.Add(
                                        new JObject()
                                        {
                                        { "RowId",i},
                                        { "UserId",dr["UserIdAdded"].ToString() },
                                        { "UserNameAdded",dr["UserNameAdded"].ToString() },
                                        { "MemberFans",dr["MemberFans"].ToString() },
                                        { "ChatMemberCount",dr["ChatMemberCount"].ToString() },
                                        { "TotalMembers",dr["TotalMembers"].ToString() },
                                        { "Members",dr["Members"].ToString() },
                                        { "OrderMoney",orderMoney.ToString("0.00") },
                                        { "OrderCount",orderCount},
                                        { "OrderEvaluationCount",dr["OrderEvaluationCount"].ToString()},
                                        { "OrderEvaluationAvgScore",dr["OrderEvaluationAvgScore"].ToString()},
                                        { "MoneyPerPeople",(orderCount==0?"0":(orderMoney/orderCount).ToString("0.00"))},
                                        { "MoneyPerDay",(orderMoney/dayNum).ToString("0.00")},
                                        { "MembersPerDay",((decimal)mbcount/dayNum).ToString("0.00")},
                                        { "ShopName",dr["ShopName"].ToString()}
                                        });
                                    i++;
                                }
                                // Computed from the totals, not from the row averages: 300 over 4
                                // orders plus 100 over 1 order gives 400 / 5 = 80.00, while
                                // averaging the row figures 75 and 100 would give 87.50.
                                decimal moneyPerPeopleAll = (orderCountAll == 0 ? 0m : orderMoneyAll / orderCountAll);
                                // The per-user totals hold counts as numbers and money and
                                // averages as two-decimal strings; OrderEvaluationAvgScore is
                                // "0.00" when nothing was evaluated, which avoids a zero divisor.
                                jsonTotal = new JObject()
                                {
                                    { "TotalMembers",totalMembers},
                                    { "Members",members},
                                    { "MemberFans",fans},
                                    { "ChatMemberCount",chatmembercount},
                                    { "OrderMoney",orderMoneyAll.ToString("0.00")},
                                    { "OrderCount",orderCountAll},
                                    { "OrderEvaluationCount",evaluationCountAll},
                                    { "OrderEvaluationAvgScore",(evaluationCountAll == 0 ? 0m : evaluationScoreAll/evaluationCountAll).ToString("0.00")},
                                    { "MoneyPerPeople",moneyPerPeopleAll.ToString("0.00")},
                                    { "MoneyPerDay",(orderMoneyAll/dayNum).ToString("0.00")},
                                    { "MembersPerDay",((decimal)members/dayNum).ToString("0.00")}
                                };
                            }
                        }
                    }
                    // Paging is applied only to the finished rows, so RowId numbering and every
                    // Total field reflect the full result set, not just the returned page.
                    JArray memberData = Commons.GetPagingInfo(jsonRows, pInfo);//分页
                    // pInfo is serialized after GetPagingInfo has received it, so anything that
                    // call sets on it is carried into the response; "Data" and "Total" are then
                    // added next to those fields.
                    jsonObj = JObject.Parse(JsonConvert.SerializeObject(pInfo));
                    jsonObj.SetProperty("Data", memberData);
                    jsonObj.SetProperty("Total", jsonTotal);
                    return jsonObj;
                }
            }
            else //平台
            {
                // Used whenever accessControl is not 1; it has the same parameters as the platform
                // detail call, with no @ShopId and @msg last for the check below.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@Type", type), //0-员工账号 1-门店账号 2-客服账号
                    new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter("@StartDate", startDate),
                    new SqlParameter("@EndDate", endDate),
                    new SqlParameter("@PageIndex", pageIndex),
                    new SqlParameter("@PageSize", pageSize),
                    new SqlParameter()
                    {
                        ParameterName="@TotalPages",
                        SqlDbType=SqlDbType.Int,
                        Size=32,
                        Direction=ParameterDirection.Output
                    },
                    new SqlParameter()
                    {
                        ParameterName="@TotalRows",
                        SqlDbType=SqlDbType.Int,
                        Size=32,
                        Direction=ParameterDirection.Output
                    },
                    new SqlParameter()
                    {
                        ParameterName="@msg",
                        SqlDbType=SqlDbType.VarChar,
                        Size=200,
                        Direction=ParameterDirection.Output
                    }
                };
                // Only the procedure name differs from the access-controlled path; the rest of
                // this block turns the results into the same two layouts.
                using (DataSet ds = SqlHelper.ExecuteDataset(this._sqlCon, CommandType.StoredProcedure, "proc_Mem_Report4MemData_V2", parameters))
                {
                    // The last array element is @msg; an empty or DBNull output means success, and
                    // any text stops the report with MyException.
                    string result = parameters[parameters.Length - 1].Value.ToString();
                    if (!String.IsNullOrEmpty(result))
                    {
                        throw new MyException(result);
                    }
                    // When no table or no rows come back, the response still has the paging
                    // fields, an empty "Data" built from no rows, and "Total" as {}.
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // Shop layout again: counts as ints and OrderMoney as a decimal,
                            // numbered from 1, with a "0" shop name shown as "平台".
                            if (type == 1) //门店（明细）
                            {
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    string shopName = dr["ShopName"].ToString();
                                    if (shopName == "0")
                                    {
                                        shopName = "平台";
                                    }
                                    jsonRows.Add(new JObject()
                                    {
                                        { "RowId",i},
                                        { "ShopName",shopName },
                                        { "TotalCustomer",dr["TotalCustomer"].ToInt32()},
                                        { "TotalLingSan",dr["TotalLingSan"].ToInt32()},
                                        { "NewLingSan",dr["NewLingSan"].ToInt32()},
                                        { "TotalLinShi",dr["TotalLinShi"].ToInt32()},
                                        { "NewLinShi",dr["NewLinShi"].ToInt32()},
                                        { "TotalMembers",dr["TotalMembers"].ToInt32()},
                                        { "NewMemberNum",dr["NewMemberNum"].ToInt32()},
                                        { "NewGZHMemberNum",dr["NewGZHMemberNum"].ToInt32()},
                                        { "NewQYWXMemberNum",dr["NewQYWXMemberNum"].ToInt32()},
                                        { "LostMemberNum",dr["LostMemberNum"].ToInt32()},
                                        { "LostGZHMemberNum",dr["LostGZHMemberNum"].ToInt32()},
                                        { "LostQYWXMemberNum",dr["LostQYWXMemberNum"].ToInt32()},
                                        { "OrderCount",dr["OrderCount"].ToInt32()},
                                        { "OrderMoney",dr["OrderMoney"].ToDecimal()}
                                    });
                                    i++;
                                }
                                // Sums each numeric field over every row built above, so the
                                // totals cover all rows no matter which page is returned.
                                jsonTotal = new JObject()
                                {
                                    { "TotalCustomer",jsonRows.Sum(u=>u.Value<int>("TotalCustomer"))},
                                    { "TotalLingSan",jsonRows.Sum(u=>u.Value<int>("TotalLingSan"))},
                                    { "NewLingSan",jsonRows.Sum(u=>u.Value<int>("NewLingSan"))},
                                    { "TotalLinShi",jsonRows.Sum(u=>u.Value<int>("TotalLinShi"))},
                                    { "NewLinShi",jsonRows.Sum(u=>u.Value<int>("NewLinShi"))},
                                    { "TotalMembers",jsonRows.Sum(u=>u.Value<int>("TotalMembers"))},
                                    { "NewMemberNum",jsonRows.Sum(u=>u.Value<int>("NewMemberNum"))},
                                    { "NewGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("NewGZHMemberNum"))},
                                    { "NewQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("NewQYWXMemberNum"))},
                                    { "LostMemberNum",jsonRows.Sum(u=>u.Value<int>("LostMemberNum"))},
                                    { "LostGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("LostGZHMemberNum"))},
                                    { "LostQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("LostQYWXMemberNum"))},
                                    { "OrderCount",jsonRows.Sum(u=>u.Value<int>("OrderCount"))},
                                    { "OrderMoney",jsonRows.Sum(u=>u.Value<decimal>("OrderMoney"))}
                                };
                            }
                            else //客服
                            {
                                // Per-user layout for any Type other than 1; the locals collect
                                // totals because the row objects hold most values as text.
                                int totalMembers = 0;
                                int members = 0;
                                int fans = 0;
                                int chatmembercount = 0;
                                decimal orderMoneyAll = 0m;
                                int orderCountAll = 0;
                                int evaluationCountAll = 0;
                                decimal evaluationScoreAll = 0m;
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    totalMembers += DataConvert.ToInt32(dr["TotalMembers"]);
                                    int mbcount = DataConvert.ToInt32(dr["Members"]);
                                    members += mbcount;
                                    fans += DataConvert.ToInt32(dr["MemberFans"]);
                                    chatmembercount += DataConvert.ToInt32(dr["ChatMemberCount"]);
                                    int orderCount = (dr["OrderCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderCount"]));
                                    // An empty string, which is what DBNull becomes, counts as 0,
                                    // so missing order data adds nothing and keeps a per-row
                                    // divide from failing.
                                    decimal orderMoney = (dr["OrderMoney"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderMoney"]));
                                    orderMoneyAll += orderMoney;
                                    orderCountAll += orderCount;
                                    evaluationCountAll += (dr["OrderEvaluationCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Adds average times count so that the final divide by
                                    // evaluationCountAll is weighted by how many orders each row
                                    // had evaluated.
                                    evaluationScoreAll += (dr["OrderEvaluationAvgScore"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderEvaluationAvgScore"]) * DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Unlike the export rows, these rows also carry UserId from
                                    // UserIdAdded; the derived per-order and per-day values use
                                    // the same formulas as in the access-controlled branch.
                                    jsonRows.Add(
                                        new JObject()
                                        {
                                        { "RowId",i},
                                        { "UserId",dr["UserIdAdded"].ToString() },
                                        { "UserNameAdded",dr["UserNameAdded"].ToString() },
                                        { "MemberFans",dr["MemberFans"].ToString() },
                                        { "ChatMemberCount",dr["ChatMemberCount"].ToString() },
                                        { "TotalMembers",dr["TotalMembers"].ToString() },
                                        { "Members",dr["Members"].ToString() },
                                        { "OrderMoney",orderMoney.ToString("0.00") },
                                        { "OrderCount",orderCount},
                                        { "OrderEvaluationCount",dr["OrderEvaluationCount"].ToString()},
                                        { "OrderEvaluationAvgScore",dr["OrderEvaluationAvgScore"].ToString()},
                                        { "MoneyPerPeople",(orderCount==0?"0":(orderMoney/orderCount).ToString("0.00"))},
                                        { "MoneyPerDay",(orderMoney/dayNum).ToString("0.00")},
                                        { "MembersPerDay",((decimal)mbcount/dayNum).ToString("0.00")},
                                        { "ShopName",dr["ShopName"].ToString()}
                                        });
                                    i++;
                                }
                                // Money per order over all rows is 0 when no orders exist,
                                // preventing a division by zero in the total.
                                decimal moneyPerPeopleAll = (orderCountAll == 0 ? 0m : orderMoneyAll / orderCountAll);
                                jsonTotal = new JObject()
                                {
                                    { "TotalMembers",totalMembers},
                                    { "Members",members},
                                    { "MemberFans",fans},
                                    { "ChatMemberCount",chatmembercount},
                                    { "OrderMoney",orderMoneyAll.ToString("0.00")},
                                    { "OrderCount",orderCountAll},
                                    { "OrderEvaluationCount",evaluationCountAll},
                                    { "OrderEvaluationAvgScore",(evaluationCountAll == 0 ? 0m : evaluationScoreAll/evaluationCountAll).ToString("0.00")},
                                    { "MoneyPerPeople",moneyPerPeopleAll.ToString("0.00")},
                                    { "MoneyPerDay",(orderMoneyAll/dayNum).ToString("0.00")},
                                    { "MembersPerDay",((decimal)members/dayNum).ToString("0.00")}
                                };
                            }
                        }
                    }
                    // Pages the complete row list with pInfo; Total stays the all-row figure
                    // computed above.
                    JArray memberData = Commons.GetPagingInfo(jsonRows, pInfo);//分页
                    jsonObj = JObject.Parse(JsonConvert.SerializeObject(pInfo));
                    jsonObj.SetProperty("Data", memberData);
                    jsonObj.SetProperty("Total", jsonTotal);
                    return jsonObj;
                }
            }
        }
        /// <summary>
        /// 会员报表数据导出
        /// </summary>
        /// <param name="jsonPara"></param>
        /// <returns></returns>
        public string ReportForMemberExport(string comCode, int accessControl, int shopId, JObject jsonPara)
        {
            // Rows and totals are built exactly as in ReportForMemberData; instead of paging them,
            // this method passes them to ExcelHelper.Export and returns the resulting string.
            JArray jsonRows = new JArray();
            JObject jsonTotal = new JObject();
            // Remains the empty string unless Type is 1 or 2, so a request of Type 0 builds rows
            // but returns "".
            string downFile = "";
            int type = jsonPara.GetValueExt<int>("Type", 0);//0-员工账号 1-门店账号 2-客服账号
            int pageIndex = jsonPara.GetValueExt<int>("PageIndex", 1);
            // PageSize defaults to 1000 here instead of 15; it is only passed to the procedure,
            // since this method does no paging of its own.
            int pageSize = jsonPara.GetValueExt<int>("PageSize", 1000);
            DateTime startDate = jsonPara.GetValueExt<DateTime>("StartDate", DateTime.MinValue);
            DateTime endDate = jsonPara.GetValueExt<DateTime>("EndDate", DateTime.MinValue);
            //日均消费等需要用到天数
            TimeSpan ts = endDate - startDate;
            // Same whole-day count as the data method, so per-day figures in the export match the
            // on-screen report for the same dates.
            int dayNum = ts.Days;
            // Replacing zero with 1 keeps the MoneyPerDay and MembersPerDay divisions valid for a
            // same-day range.
            if (dayNum == 0)
            {
                dayNum = 1;
            }
            if (accessControl == 1) //权限控制
            {
                SqlParameter[] parameters;
                string procName;
                // A positive shopId selects the shop procedure with @ShopId; otherwise the
                // platform detail procedure is called without it.
                if (shopId > 0) //门店公众号或企业号
                {
                    // @msg must stay the final entry, because the check after execution reads the
                    // last array element as the message.
                    parameters = new SqlParameter[]
                    {
                        new SqlParameter("@Type", type),
                        new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter("@ShopId", shopId),
                        new SqlParameter("@StartDate", startDate),
                        new SqlParameter("@EndDate", endDate),
                        new SqlParameter("@PageIndex", pageIndex),
                        new SqlParameter("@PageSize", pageSize),
                        new SqlParameter()
                        {
                            ParameterName="@TotalPages",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@TotalRows",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@msg",
                            SqlDbType=SqlDbType.VarChar,
                            Size=200,
                            Direction=ParameterDirection.Output
                        }
                    };
                    procName = "proc_Mem_Report4MemData_InShopDetail_V2";
                }
                else //平台公众号或企业号
                {
                    parameters = new SqlParameter[]
                    {
                        new SqlParameter("@Type", type),
                        new SqlParameter("@CompanyCode", comCode),
                        new SqlParameter("@StartDate", startDate),
                        new SqlParameter("@EndDate", endDate),
                        new SqlParameter("@PageIndex", pageIndex),
                        new SqlParameter("@PageSize", pageSize),
                        new SqlParameter()
                        {
                            ParameterName="@TotalPages",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@TotalRows",
                            SqlDbType=SqlDbType.Int,
                            Size=32,
                            Direction=ParameterDirection.Output
                        },
                        new SqlParameter()
                        {
                            ParameterName="@msg",
                            SqlDbType=SqlDbType.VarChar,
                            Size=200,
                            Direction=ParameterDirection.Output
                        }
                    };
                    procName = "proc_Mem_Report4MemData_InShopDetailOfPlatform_V2";
                }
                // The DataSet is disposed when the block ends, including when the export string is
                // returned or MyException is thrown.
                using (DataSet ds = SqlHelper.ExecuteDataset(this._sqlCon, CommandType.StoredProcedure, procName, parameters))
                {
                    // A DBNull or empty @msg becomes an empty string and lets the export continue;
                    // any other text aborts it.
                    string result = parameters[parameters.Length - 1].Value.ToString();
                    if (!String.IsNullOrEmpty(result))
                    {
                        throw new MyException(result);
                    }
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // Shop rows store numeric JSON values so the totals can be summed from
                            // the rows and the export receives numbers.
                            if (type == 1) //门店（明细）
                            {
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Rows whose ShopName is "0" are labelled "平台" in the
                                    // spreadsheet.
                                    string shopName = dr["ShopName"].ToString();
                                    if (shopName == "0")
                                    {
                                        shopName = "平台";
                                    }
                                    jsonRows.Add(new JObject()
                                    {
                                        { "RowId",i},
                                        { "ShopName",shopName },
                                        { "TotalCustomer",dr["TotalCustomer"].ToInt32()},
                                        { "TotalLingSan",dr["TotalLingSan"].ToInt32()},
                                        { "NewLingSan",dr["NewLingSan"].ToInt32()},
                                        { "TotalLinShi",dr["TotalLinShi"].ToInt32()},
                                        { "NewLinShi",dr["NewLinShi"].ToInt32()},
                                        { "TotalMembers",dr["TotalMembers"].ToInt32()},
                                        { "NewMemberNum",dr["NewMemberNum"].ToInt32()},
                                        { "NewGZHMemberNum",dr["NewGZHMemberNum"].ToInt32()},
                                        { "NewQYWXMemberNum",dr["NewQYWXMemberNum"].ToInt32()},
                                        { "LostMemberNum",dr["LostMemberNum"].ToInt32()},
                                        { "LostGZHMemberNum",dr["LostGZHMemberNum"].ToInt32()},
                                        { "LostQYWXMemberNum",dr["LostQYWXMemberNum"].ToInt32()},
                                        { "OrderCount",dr["OrderCount"].ToInt32()},
                                        { "OrderMoney",dr["OrderMoney"].ToDecimal()}
                                    });
                                    i++;
                                }
                                // Every total is summed over the full row set, since the export
                                // has no paging step.
                                jsonTotal = new JObject()
                                {
                                    { "TotalCustomer",jsonRows.Sum(u=>u.Value<int>("TotalCustomer"))},
                                    { "TotalLingSan",jsonRows.Sum(u=>u.Value<int>("TotalLingSan"))},
                                    { "NewLingSan",jsonRows.Sum(u=>u.Value<int>("NewLingSan"))},
                                    { "TotalLinShi",jsonRows.Sum(u=>u.Value<int>("TotalLinShi"))},
                                    { "NewLinShi",jsonRows.Sum(u=>u.Value<int>("NewLinShi"))},
                                    { "TotalMembers",jsonRows.Sum(u=>u.Value<int>("TotalMembers"))},
                                    { "NewMemberNum",jsonRows.Sum(u=>u.Value<int>("NewMemberNum"))},
                                    { "NewGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("NewGZHMemberNum"))},
                                    { "NewQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("NewQYWXMemberNum"))},
                                    { "LostMemberNum",jsonRows.Sum(u=>u.Value<int>("LostMemberNum"))},
                                    { "LostGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("LostGZHMemberNum"))},
                                    { "LostQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("LostQYWXMemberNum"))},
                                    { "OrderCount",jsonRows.Sum(u=>u.Value<int>("OrderCount"))},
                                    { "OrderMoney",jsonRows.Sum(u=>u.Value<decimal>("OrderMoney"))}
                                };
                            }
                            else //客服
                            {
                                // Running totals for the per-user layout, filled in the loop
                                // because the row objects hold most values as strings.
                                int totalMembers = 0;
                                int members = 0;
                                int fans = 0;
                                int chatmembercount = 0;
                                decimal orderMoneyAll = 0m;
                                int orderCountAll = 0;
                                int evaluationCountAll = 0;
                                decimal evaluationScoreAll = 0m;
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    totalMembers += DataConvert.ToInt32(dr["TotalMembers"]);
                                    int mbcount = DataConvert.ToInt32(dr["Members"]);
                                    members += mbcount;
                                    fans += DataConvert.ToInt32(dr["MemberFans"]);
                                    chatmembercount += DataConvert.ToInt32(dr["ChatMemberCount"]);
                                    // Empty text, which is how DBNull converts, becomes 0 before
                                    // the order count and money are used in sums and divisions.
                                    int orderCount = (dr["OrderCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderCount"]));
                                    decimal orderMoney = (dr["OrderMoney"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderMoney"]));
                                    orderMoneyAll += orderMoney;
                                    orderCountAll += orderCount;
                                    evaluationCountAll += (dr["OrderEvaluationCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Average times count, so the later division gives a weighted
                                    // score, for example (4.0 × 10 + 5.0 × 2) / 12 = 4.17.
                                    evaluationScoreAll += (dr["OrderEvaluationAvgScore"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderEvaluationAvgScore"]) * DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Export rows leave out UserId; the spreadsheet only needs the
                                    // keys listed in the column table below, and RowId is likewise
                                    // not one of them.
                                    jsonRows.Add(
                                        new JObject()
                                        {
                                        { "RowId",i},
                                        { "UserNameAdded",dr["UserNameAdded"].ToString() },
                                        { "TotalMembers",dr["TotalMembers"].ToString() },
                                        { "Members",dr["Members"].ToString() },
                                        { "MemberFans",dr["MemberFans"].ToString() },
                                        { "ChatMemberCount",dr["ChatMemberCount"].ToString() },
                                        { "OrderMoney",orderMoney.ToString("0.00") },
                                        { "OrderCount",orderCount},
                                        { "OrderEvaluationCount",dr["OrderEvaluationCount"].ToString()},
                                        { "OrderEvaluationAvgScore",dr["OrderEvaluationAvgScore"].ToString()},
                                        { "MoneyPerPeople",(orderCount==0?"0":(orderMoney/orderCount).ToString("0.00"))},
                                        { "MoneyPerDay",(orderMoney/dayNum).ToString("0.00")},
                                        { "MembersPerDay",((decimal)mbcount/dayNum).ToString("0.00")},
                                        { "ShopName",dr["ShopName"].ToString()}
                                        });
                                    i++;
                                }
                                decimal moneyPerPeopleAll = (orderCountAll == 0 ? 0m : orderMoneyAll / orderCountAll);
                                // Totals are passed to ExcelHelper.Export together with the rows;
                                // money and averages are already formatted to two decimals here.
                                jsonTotal = new JObject()
                                {
                                    { "TotalMembers",totalMembers},
                                    { "Members",members},
                                    { "MemberFans",fans},
                                    { "ChatMemberCount",chatmembercount},
                                    { "OrderMoney",orderMoneyAll.ToString("0.00")},
                                    { "OrderCount",orderCountAll},
                                    { "OrderEvaluationCount",evaluationCountAll},
                                    { "OrderEvaluationAvgScore",(evaluationCountAll == 0 ? 0m : evaluationScoreAll/evaluationCountAll).ToString("0.00")},
                                    { "MoneyPerPeople",moneyPerPeopleAll.ToString("0.00")},
                                    { "MoneyPerDay",(orderMoneyAll/dayNum).ToString("0.00")},
                                    { "MembersPerDay",((decimal)members/dayNum).ToString("0.00")}
                                };
                            }
                        }
                    }
                    // The sheet layout is chosen after the rows are built, using the same Type
                    // that decided the row shape.
                    if (type == 1)//门店（明细）
                    {
                        List<JArray> ja = new List<JArray>();
                        // Two parallel rows: the first holds the 15 header texts and the second
                        // the JSON key read for each column, matched by position. Every key must
                        // exist on the shop row objects built above.
                        string[,] columName = new string[,]{
			    {"门店","客户总数","零散客户总数","临时客户总数","会员总数","新增零散客户","新增临时客户","新增会员","新增公众号会员","新增企业微信会员","流失会员","流失公众号会员","流失企业微信会员","订单数","消费金额"},
                {"ShopName","TotalCustomer","TotalLingSan","TotalLinShi","TotalMembers","NewLingSan","NewLinShi","NewMemberNum","NewGZHMemberNum","NewQYWXMemberNum","LostMemberNum","LostGZHMemberNum","LostQYWXMemberNum","OrderCount","OrderMoney"}};
                        // Export takes a list of row arrays; this report always passes exactly
                        // one.
                        ja.Add(jsonRows);
                        // The final argument names the report; whatever string ExcelHelper.Export
                        // returns is passed back to the caller unchanged.
                        downFile = ExcelHelper.Export(ja, columName, jsonTotal, "门店报表");

                    }
                    else if (type == 2) //客服
                    {
                        List<JArray> ja = new List<JArray>();
                        // 13 header/key pairs in a different order from the row properties; since
                        // columns are matched by key, the order here sets the column order in the
                        // sheet.
                        string[,] columName = new string[,]{
			    {"客服","客服所属门店","会员总数","新增会员","新增粉丝","消费金额","订单数","评价订单数","平均评分（5星制）","客单价","日均消费金额","日均新增会员数","沟通会员数"},
                {"UserNameAdded","ShopName","TotalMembers","Members","MemberFans","OrderMoney","OrderCount","OrderEvaluationCount","OrderEvaluationAvgScore","MoneyPerPeople","MoneyPerDay","MembersPerDay","ChatMemberCount"}};
                        ja.Add(jsonRows);
                        downFile = ExcelHelper.Export(ja, columName, jsonTotal, "客服报表");
                    }
                    // Returns "" when Type matched neither export layout, even if rows were found.
                    return downFile;
                }
            }
            else //平台
            {
                // The route for any accessControl other than 1: same parameters without @ShopId,
                // and @msg kept last so the message check reads it.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@Type", type), //0-员工账号 1-门店账号 2-客服账号
                    new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter("@StartDate", startDate),
                    new SqlParameter("@EndDate", endDate),
                    new SqlParameter("@PageIndex", pageIndex),
                    new SqlParameter("@PageSize", pageSize),
                    new SqlParameter()
                    {
                        ParameterName="@TotalPages",
                        SqlDbType=SqlDbType.Int,
                        Size=32,
                        Direction=ParameterDirection.Output
                    },
                    new SqlParameter()
                    {
                        ParameterName="@TotalRows",
                        SqlDbType=SqlDbType.Int,
                        Size=32,
                        Direction=ParameterDirection.Output
                    },
                    new SqlParameter()
                    {
                        ParameterName="@msg",
                        SqlDbType=SqlDbType.VarChar,
                        Size=200,
                        Direction=ParameterDirection.Output
                    }
                };
                // Runs the company-wide procedure; the DataSet is disposed when this block exits.
                using (DataSet ds = SqlHelper.ExecuteDataset(this._sqlCon, CommandType.StoredProcedure, "proc_Mem_Report4MemData_V2", parameters))
                {
                    // Empty or DBNull message means success; anything else is raised as
                    // MyException before any rows are read.
                    string result = parameters[parameters.Length - 1].Value.ToString();
                    if (!String.IsNullOrEmpty(result))
                    {
                        throw new MyException(result);
                    }
                    // With no table or no rows, jsonRows stays empty and jsonTotal stays {}, and
                    // these are still passed to the export for Type 1 or 2.
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // Shop layout with numeric values, so the summed totals and the
                            // exported cells stay numbers.
                            if (type == 1) //门店（明细）
                            {
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    string shopName = dr["ShopName"].ToString();
                                    if (shopName == "0")
                                    {
                                        shopName = "平台";
                                    }
                                    jsonRows.Add(new JObject()
                                    {
                                        { "RowId",i},
                                        { "ShopName",shopName },
                                        { "TotalCustomer",dr["TotalCustomer"].ToInt32()},
                                        { "TotalLingSan",dr["TotalLingSan"].ToInt32()},
                                        { "NewLingSan",dr["NewLingSan"].ToInt32()},
                                        { "TotalLinShi",dr["TotalLinShi"].ToInt32()},
                                        { "NewLinShi",dr["NewLinShi"].ToInt32()},
                                        { "TotalMembers",dr["TotalMembers"].ToInt32()},
                                        { "NewMemberNum",dr["NewMemberNum"].ToInt32()},
                                        { "NewGZHMemberNum",dr["NewGZHMemberNum"].ToInt32()},
                                        { "NewQYWXMemberNum",dr["NewQYWXMemberNum"].ToInt32()},
                                        { "LostMemberNum",dr["LostMemberNum"].ToInt32()},
                                        { "LostGZHMemberNum",dr["LostGZHMemberNum"].ToInt32()},
                                        { "LostQYWXMemberNum",dr["LostQYWXMemberNum"].ToInt32()},
                                        { "OrderCount",dr["OrderCount"].ToInt32()},
                                        { "OrderMoney",dr["OrderMoney"].ToDecimal()}
                                    });
                                    i++;
                                }
                                // Totals are summed back from the stored JSON numbers of each row.
                                jsonTotal = new JObject()
                                {
                                    { "TotalCustomer",jsonRows.Sum(u=>u.Value<int>("TotalCustomer"))},
                                    { "TotalLingSan",jsonRows.Sum(u=>u.Value<int>("TotalLingSan"))},
                                    { "NewLingSan",jsonRows.Sum(u=>u.Value<int>("NewLingSan"))},
                                    { "TotalLinShi",jsonRows.Sum(u=>u.Value<int>("TotalLinShi"))},
                                    { "NewLinShi",jsonRows.Sum(u=>u.Value<int>("NewLinShi"))},
                                    { "TotalMembers",jsonRows.Sum(u=>u.Value<int>("TotalMembers"))},
                                    { "NewMemberNum",jsonRows.Sum(u=>u.Value<int>("NewMemberNum"))},
                                    { "NewGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("NewGZHMemberNum"))},
                                    { "NewQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("NewQYWXMemberNum"))},
                                    { "LostMemberNum",jsonRows.Sum(u=>u.Value<int>("LostMemberNum"))},
                                    { "LostGZHMemberNum",jsonRows.Sum(u=>u.Value<int>("LostGZHMemberNum"))},
                                    { "LostQYWXMemberNum",jsonRows.Sum(u=>u.Value<int>("LostQYWXMemberNum"))},
                                    { "OrderCount",jsonRows.Sum(u=>u.Value<int>("OrderCount"))},
                                    { "OrderMoney",jsonRows.Sum(u=>u.Value<decimal>("OrderMoney"))}
                                };
                            }
                            else //客服
                            {
                                // Per-user accumulators, needed because the row values below are
                                // written as text.
                                int totalMembers = 0;
                                int members = 0;
                                int fans = 0;
                                int chatmembercount = 0;
                                decimal orderMoneyAll = 0m;
                                int orderCountAll = 0;
                                int evaluationCountAll = 0;
                                decimal evaluationScoreAll = 0m;
                                int i = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    totalMembers += DataConvert.ToInt32(dr["TotalMembers"]);
                                    int mbcount = DataConvert.ToInt32(dr["Members"]);
                                    members += mbcount;
                                    fans += DataConvert.ToInt32(dr["MemberFans"]);
                                    chatmembercount += DataConvert.ToInt32(dr["ChatMemberCount"]);
                                    int orderCount = (dr["OrderCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderCount"]));
                                    decimal orderMoney = (dr["OrderMoney"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderMoney"]));
                                    orderMoneyAll += orderMoney;
                                    orderCountAll += orderCount;
                                    evaluationCountAll += (dr["OrderEvaluationCount"].ToString() == "" ? 0 : DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // The weighted score sum is divided by the total evaluation
                                    // count only when that count is non-zero.
                                    evaluationScoreAll += (dr["OrderEvaluationAvgScore"].ToString() == "" ? 0m : DataConvert.ToDecimal(dr["OrderEvaluationAvgScore"]) * DataConvert.ToInt32(dr["OrderEvaluationCount"]));
                                    // Same key set as the access-controlled export rows, which
                                    // leave out UserId; the per-day values use the same dayNum
                                    // divisor.
                                    jsonRows.Add(
                                        new JObject()
                                        {
                                        { "RowId",i},
                                        { "UserNameAdded",dr["UserNameAdded"].ToString() },
                                        { "TotalMembers",dr["TotalMembers"].ToString() },
                                        { "Members",dr["Members"].ToString() },
                                        { "MemberFans",dr["MemberFans"].ToString() },
                                        { "ChatMemberCount",dr["ChatMemberCount"].ToString() },
                                        { "OrderMoney",orderMoney.ToString("0.00") },
                                        { "OrderCount",orderCount},
                                        { "OrderEvaluationCount",dr["OrderEvaluationCount"].ToString()},
                                        { "OrderEvaluationAvgScore",dr["OrderEvaluationAvgScore"].ToString()},
                                        { "MoneyPerPeople",(orderCount==0?"0":(orderMoney/orderCount).ToString("0.00"))},
                                        { "MoneyPerDay",(orderMoney/dayNum).ToString("0.00")},
                                        { "MembersPerDay",((decimal)mbcount/dayNum).ToString("0.00")},
                                        { "ShopName",dr["ShopName"].ToString()}
                                        });
                                    i++;
                                }
                                // The total money per order is 0m when no orders exist; otherwise
                                // it is total money over total orders across all rows.
                                decimal moneyPerPeopleAll = (orderCountAll == 0 ? 0m : orderMoneyAll / orderCountAll);
                                jsonTotal = new JObject()
                                {
                                    { "TotalMembers",totalMembers},
                                    { "Members",members},
                                    { "MemberFans",fans},
                                    { "ChatMemberCount",chatmembercount},
                                    { "OrderMoney",orderMoneyAll.ToString("0.00")},
                                    { "OrderCount",orderCountAll},
                                    { "OrderEvaluationCount",evaluationCountAll},
                                    { "OrderEvaluationAvgScore",(evaluationCountAll == 0 ? 0m : evaluationScoreAll/evaluationCountAll).ToString("0.00")},
                                    { "MoneyPerPeople",moneyPerPeopleAll.ToString("0.00")},
                                    { "MoneyPerDay",(orderMoneyAll/dayNum).ToString("0.00")},
                                    { "MembersPerDay",((decimal)members/dayNum).ToString("0.00")}
                                };
                            }
                        }
                    }
                    // Picks the spreadsheet layout from Type; the column tables must match the
                    // keys used in the rows above.
                    if (type == 1)//门店（明细）
                    {
                        List<JArray> ja = new List<JArray>();
                        // Headers in the first row, JSON keys in the second, paired by position;
                        // adding a column means extending both rows with matching entries.
                        string[,] columName = new string[,] {
			    {"门店","客户总数","零散客户总数","临时客户总数","会员总数","新增零散客户","新增临时客户","新增会员","新增公众号会员","新增企业微信会员","流失会员","流失公众号会员","流失企业微信会员","订单数","消费金额"},
                {"ShopName","TotalCustomer","TotalLingSan","TotalLinShi","TotalMembers","NewLingSan","NewLinShi","NewMemberNum","NewGZHMemberNum","NewQYWXMemberNum","LostMemberNum","LostGZHMemberNum","LostQYWXMemberNum","OrderCount","OrderMoney"}};
                        ja.Add(jsonRows);
                        downFile = ExcelHelper.Export(ja, columName, jsonTotal, "门店报表");
                    }
                    else if (type == 2) //客服
                    {
                        // Type 2 gives the per-user sheet; a Type of 0 skips both exports and
                        // leaves downFile empty.
                        List<JArray> ja = new List<JArray>();
                        string[,] columName = new string[,]{
			    {"客服","客服所属门店","会员总数","新增会员","新增粉丝","消费金额","订单数","评价订单数","平均评分（5星制）","客单价","日均消费金额","日均新增会员数","沟通会员数"},
                {"UserNameAdded","ShopName","TotalMembers","Members","MemberFans","OrderMoney","OrderCount","OrderEvaluationCount","OrderEvaluationAvgScore","MoneyPerPeople","MoneyPerDay","MembersPerDay","ChatMemberCount"}};
                        ja.Add(jsonRows);
                        downFile = ExcelHelper.Export(ja, columName, jsonTotal, "客服报表");
                    }
                    // The export result, or the empty string for a Type without a sheet layout.
                    return downFile;
                }
            }
        }
    }
}
