/*
 * Reads and updates member data for a store system, mainly by calling SQL Server stored procedures
 * through SqlHelper.ExecuteDataset on the inherited _sqlCon and shaping the results into DataSet,
 * JObject or JArray values. Every method that calls a procedure builds a SqlParameter array ending
 * in a @msg output parameter, which is read back by position after the call. All such methods
 * except MemberUpdate4PaySuccess throw MyException when @msg is non-empty; that one hands the text
 * back through errMsg. Other output parameters, such as totals, page counts and dashboard figures,
 * are also read by their offset from the end of the array, so the declaration order is part of the
 * contract. MemberListExport reuses MemberList, GetMember goes through the inherited List with a
 * SearchCondition, and MemberDataKanban builds its answer from literal values only.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Model = CydeDex.Model;
using System.Data.SqlClient;
using System.Data;
using CydeDex.utility;

namespace CydeDex.DAL
{
    public class Member : BaseDAL<Model.MemberInfo>
    {
        /// <summary>
        /// Sets the base-class fields that name the table (Member), its key column (Id) and the
        /// default sort (DateAdded, descending) used by the inherited members such as List.
        /// </summary>
        public Member()
        {
            _tableName = "Member";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }
        /// <summary>
        /// Builds one MemberInfo from the reader's current row. Every column named below must exist
        /// in the query's result set, because the SqlDataReader string indexer throws
        /// IndexOutOfRangeException for an unknown column name. Except for DateAdded, each
        /// DataConvert call here is passed a fallback of 0 or an empty string.
        /// </summary>
        protected override Model.MemberInfo DataReaderToEntity(SqlDataReader dr)
        {
            Model.MemberInfo model = new Model.MemberInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            // DateAdded is the only column converted without an explicit fallback argument.
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.AvatarUrl = DataConvert.ToString(dr["AvatarUrl"], "");
            model.RealName = DataConvert.ToString(dr["RealName"], "");
            model.Gender = DataConvert.ToInt32(dr["Gender"], 0);
            model.NickName = DataConvert.ToString(dr["NickName"], "");
            model.OpenId = DataConvert.ToString(dr["OpenId"], "");
            model.Phone = DataConvert.ToString(dr["Phone"], "");
            model.BirthDay = DataConvert.ToString(dr["BirthDay"], "");
            model.Status = DataConvert.ToInt32(dr["Status"], 0);
            model.Points = DataConvert.ToDecimal(dr["Points"], 0);
            model.ShopId = DataConvert.ToInt32(dr["ShopId"], 0);
            model.ShopName = DataConvert.ToString(dr["ShopName"], "");
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            // SqlDataReader returns a database NULL as DBNull.Value rather than null, so a NULL
            // Age still goes through DataConvert with its fallback of 0.
            model.Age = dr["Age"] == null ? 0 : DataConvert.ToInt32(dr["Age"], 0);
            model.TotalOrderMoney = DataConvert.ToDecimal(dr["TotalOrderMoney"], 0);
            model.TotalOrderCount = DataConvert.ToInt32(dr["TotalOrderCount"], 0);
            model.UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0);
            model.UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], "");
            model.LevelId = DataConvert.ToInt32(dr["LevelId"], 0);
            model.LevelName = DataConvert.ToString(dr["LevelName"], "");
            model.Tags = DataConvert.ToString(dr["Tags"], "");
            model.Balance = DataConvert.ToDecimal(dr["Balance"], 0);
            model.VipCardNum = DataConvert.ToString(dr["VipCardNum"], "");
            model.Source = DataConvert.ToInt32(dr["Source"], 0);
            model.KFId = DataConvert.ToInt32(dr["KFId"], 0);
            model.KFName = DataConvert.ToString(dr["KFName"], "");
            model.ServicePoints = DataConvert.ToDecimal(dr["ServicePoints"], 0);
            model.corp_user_id = DataConvert.ToString(dr["corp_user_id"], "");
            model.IDCard = DataConvert.ToString(dr["IDCard"], "");
            return model;
        }

        /// <summary>
        /// 会员列表
        /// </summary>
        /// <param name="jsonPara"></param>
        /// <param name="comCode"></param>
        /// <param name="totalPages"></param>
        /// <param name="totalRows"></param>
        /// <returns></returns>
        public DataSet MemberList(JObject jsonPara, string comCode, out int totalPages, out int totalRows, int _branchId = 0)
        {
            // Starts as an empty DataSet, so when the procedure returns no tables the caller gets
            // an empty DataSet rather than null.
            DataSet ds = new DataSet();
            string proc;
            int branchId;
            // A positive _branchId switches to the shop-detail procedure and overrides any
            // BranchId in the JSON. The default of 0, which is also what MemberListExport passes,
            // uses proc_Mem_MemberList with BranchId taken from the JSON, itself defaulting to 0.
            if (_branchId > 0)
            {
                proc = "proc_Mem_MemberList_InShopDetail";
                branchId = _branchId;
            }
            else
            {
                proc = "proc_Mem_MemberList";
                branchId = jsonPara.GetValueExt<int>("BranchId", 0);
            }
            //会员偏好
            string favors = jsonPara.GetValueExt<string>("Favors");
            //会员等级
            string levels = jsonPara.GetValueExt<string>("Levels");
            // When absent, the money range bounds are sent as 0 and the join-day bounds below as
            // -1. The procedure receives these defaults unchanged, so any change to them changes
            // what the SQL side sees for "no filter given".
            decimal moneyBegin = jsonPara.GetValueExt<decimal>("MoneyBegin", 0);
            decimal moneyEnd = jsonPara.GetValueExt<decimal>("MoneyEnd", 0);
            //入会时间
            decimal joinDaysBegin = jsonPara.GetValueExt<decimal>("JoinDaysBegin", -1);
            // JoinDaysBegin and JoinDaysEnd are read as decimals and bound as decimal parameters.
            decimal joinDaysEnd = jsonPara.GetValueExt<decimal>("JoinDaysEnd", -1);
            //跟进人
            int salerId = jsonPara.GetValueExt<int>("SalerId", 0);
            //搜索关键字
            string keys = jsonPara.GetValueExt<string>("Keys");
            // Bound below as @VIPCardNum; the JSON key and parameter name differ only in letter
            // case.
            string vipCardNum = jsonPara.GetValueExt<string>("VipCardNum");
            // LevelId is kept as a string with default "0" and passed unchanged to @LevelId,
            // separately from the Levels string bound to @Levels.
            string levelId = jsonPara.GetValueExt<string>("LevelId", "0");
            string memCards = jsonPara.GetValueExt<string>("MemCards", "0");
            string tags = jsonPara.GetValueExt<string>("Tags", "");
            // ShopId and UserIdAdded default to 0 when the keys are missing.
            int shopId = jsonPara.GetValueExt<int>("ShopId", 0);
            int UserIdAdded = jsonPara.GetValueExt<int>("UserIdAdded", 0);
            string birthMonth = jsonPara.GetValueExt<string>("BirthMonth");
            string birthDay = jsonPara.GetValueExt<string>("BirthDay");
            // Birthday bounds default to 0 and are bound to @BirthdayBegin and @BirthdayEnd;
            // BirthMonth is bound to @BirthMonth.
            int birthdayBegin = jsonPara.GetValueExt<int>("BirthdayBegin", 0);
            int birthdayEnd = jsonPara.GetValueExt<int>("BirthdayEnd", 0);
            string bagIds = jsonPara.GetValueExt<string>("BagIds", "");
            // When the key is absent, -1 is sent, which is outside the 0/1/2 codes listed in the
            // trailing comment.
            int gender = jsonPara.GetValueExt<int>("Gender", -1);//性别 0:未知 1：男 2：女
            // The sort field name and the numeric sort type (default 0) go to the procedure
            // unchanged; how they are applied is decided there.
            string sortField = jsonPara.GetValueExt<string>("SortField");
            int sortType = jsonPara.GetValueExt<int>("SortType", 0);
            // Paging defaults to page 1 with 15 rows; MemberListExport sets these keys before
            // calling so a single large page is requested.
            int pageIndex = jsonPara.GetValueExt<int>("PageIndex", 1);
            int pageSize = jsonPara.GetValueExt<int>("PageSize", 15);
            //sql注入转换
            if (keys.IndexOf("'") > -1)
            {
                // Every single quote in the keyword becomes a double quote before binding to
                // @Keys. For example, ab'c is sent as ab"c, so a search can never contain a single
                // quote.
                keys = keys.Replace("'", "\"");
            }
            // The three output parameters must stay last and in this order (@TotalRows,
            // @TotalPages, @msg), because after the call they are read as Length-3, Length-2 and
            // Length-1. Inputs can be reordered freely, since stored-procedure parameters are
            // matched by name.
            SqlParameter[] parms = {
                       new SqlParameter("@Favors",favors),
                       new SqlParameter("@Levels",levels),
                       new SqlParameter("@MoneyBegin",moneyBegin),
                       new SqlParameter("@MoneyEnd",moneyEnd),
                       new SqlParameter("@JoinDaysBegin",joinDaysBegin),
                       new SqlParameter("@JoinDaysEnd",joinDaysEnd),
                       new SqlParameter("@BranchId",branchId),
                       new SqlParameter("@SalerId",salerId),
                       new SqlParameter("@Keys",keys),
                       new SqlParameter("@VIPCardNum",vipCardNum),
                       new SqlParameter("@LevelId",levelId),
                       new SqlParameter("@Tags",tags),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter("@UserIdAdded",UserIdAdded),
                       new SqlParameter("@BirthMonth",birthMonth),
                       new SqlParameter("@BirthdayBegin",birthdayBegin),
                       new SqlParameter("@BirthdayEnd",birthdayEnd),
                       new SqlParameter("@BagIds",bagIds),
                       new SqlParameter("@Gender",gender),
                       new SqlParameter("@SortField",sortField),
                       new SqlParameter("@SortType",sortType),
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@PageIndex",pageIndex),
                       new SqlParameter("@PageSize",pageSize),
                       new SqlParameter
                        {
                            ParameterName = "@TotalRows",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName = "@TotalPages",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName = "@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            // Runs whichever procedure was chosen above with the full parameter list; the totals
            // and the message only become readable after this call returns.
            using (DataSet dsList = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, proc, parms))
            {
                // The message is checked before the totals are read. Any non-empty text aborts
                // with MyException, and the caller receives no totals.
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // The returned DataSet replaces the empty default only when it holds at least one
                // table.
                if (dsList != null && dsList.Tables.Count > 0)
                {
                    ds = dsList;
                }
                // Output values are converted through their string form with fallback 0. A NULL
                // output parameter, whose ToString is empty, therefore yields 0 for both totals.
                totalRows = DataConvert.ToInt32(parms[parms.Length - 3].Value.ToString(), 0);
                totalPages = DataConvert.ToInt32(parms[parms.Length - 2].Value.ToString(), 0);
            }
            return ds;
        }

        /// <summary>
        /// 会员数据导出
        /// </summary>
        /// <param name="jsonPara"></param>
        /// <param name="comCode"></param>
        /// <param name="totalPages"></param>
        /// <param name="totalRows"></param>
        /// <returns></returns>
        public DataSet MemberListExport(JObject jsonPara, string comCode, out int totalPages, out int totalRows)
        {
            // Writes into the caller's JObject, so the caller's PageIndex and PageSize are changed
            // too. Page 1 with size 100000 asks the procedure for up to 100000 rows in one page.
            // No branch id is passed on, so the standard proc_Mem_MemberList path is used.
            jsonPara["PageIndex"] = 1;
            jsonPara["PageSize"] = 100000;
            return MemberList(jsonPara, comCode, out totalPages, out totalRows);
        }

        /// <summary>
        /// 会员用户画像
        /// </summary>
        /// <param name="id">会员id</param>
        /// <param name="shopId">当前门店id，用获取会员优惠券数量</param>
        /// <returns></returns>
        public JObject MemberInfo(int id, int shopId)
        {
            // Each section starts empty, so the result always carries BaseInfo, ConsumeTotalInfo,
            // LastDealInfo and FavorInfo, even when the procedure finds nothing.
            JObject baseInfo = new JObject();
            JObject consumeTotalInfo = new JObject();
            JObject lastDealInfo = new JObject();
            //喜好品牌
            JArray favorInfo = new JArray();
            JObject resultObj = new JObject();
            // @ShopId goes to the procedure alongside the member id; @msg is the only output and
            // is read as Length-1.
            SqlParameter[] parms = {
                       new SqlParameter("@Id",id),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter
                        {
                            ParameterName= "@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            // The member profile, last order and brand data all come from this one procedure call.
            // The tags are fetched by a separate query further down.
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_MemberInfo", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // Once any table is present, Tables[0], Tables[1] and Tables[5] are all read, so
                // the procedure must return at least six result sets. Tables 2 to 4 are not used
                // by this method.
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt0 = ds.Tables[0];
                    // The base and consumption sections are filled only when the first table has a
                    // member row; otherwise they stay empty objects.
                    if (dt0.Rows.Count > 0)
                    {
                        // Ends up as "0" when the birthday is today, as the number of days until
                        // the next birthday otherwise, or as "" when no birthday is stored.
                        string BirthDays = "";
                        // DBNull.ToString returns an empty string, so NULL and empty birthdays
                        // both skip the calculation. Any other text must be parseable by
                        // DateTime.Parse, or a FormatException leaves this method.
                        if (dt0.Rows[0]["BirthDay"].ToString() != "")
                        {
                            DateTime B_DATE = DateTime.Parse(dt0.Rows[0]["BirthDay"].ToString());
                            // The four month/day tests below are mutually exclusive with this one
                            // and with each other, so exactly one assigns BirthDays when a
                            // birthday is present.
                            if (B_DATE.Month == DateTime.Now.Month && B_DATE.Day == DateTime.Now.Day)
                            {
                                BirthDays = "0";
                            }
                            if (B_DATE.Month == DateTime.Now.Month && B_DATE.Day < DateTime.Now.Day)
                            {
                                // The birthday already passed earlier this month. Adding (current
                                // year - birth year + 1) years moves the birth date into next
                                // year; for a birth year Y and current year N, the sum lands in
                                // year N+1.
                                int PD_Year = DateTime.Now.Year - B_DATE.Year + 1;
                                DateTime NextBirth = B_DATE.AddYears(PD_Year);
                                // TimeSpan.Days counts whole days and drops the remainder.
                                // NextBirth carries the birth date's time of day, usually
                                // midnight, while DateTime.Now carries the current time. For
                                // example, a birthday at midnight five calendar days away,
                                // evaluated at 10:00, gives 4 days 14 hours and so returns 4.
                                BirthDays = (NextBirth - DateTime.Now).Days.ToString();

                            }
                            if (B_DATE.Month < DateTime.Now.Month)
                            {
                                // A birth month earlier in the year means this year's birthday has
                                // passed, so the next one is computed in the following year,
                                // exactly as in the same-month case above.
                                int PD_Year = DateTime.Now.Year - B_DATE.Year + 1;
                                DateTime NextBirth = B_DATE.AddYears(PD_Year);
                                BirthDays = (NextBirth - DateTime.Now).Days.ToString();

                            }
                            if (B_DATE.Month == DateTime.Now.Month && B_DATE.Day > DateTime.Now.Day)
                            {
                                // The birthday is later this month. Adding (current year - birth
                                // year) years gives this year's birthday, so the next birthday
                                // falls within the current year.
                                int PD_Year = DateTime.Now.Year - B_DATE.Year;
                                DateTime NextBirth = B_DATE.AddYears(PD_Year);
                                TimeSpan ts1 = DateTime.Now - NextBirth;
                                // Now minus NextBirth is negative here, so negating its Days gives
                                // the positive count of whole days remaining, with the same
                                // truncation as the past-birthday branches.
                                BirthDays = (0 - ts1.Days).ToString();

                            }
                            if (B_DATE.Month > DateTime.Now.Month)
                            {
                                // A birth month later in the year means the next birthday is this
                                // year's date, handled the same way as the later-this-month case.
                                int PD_Year = DateTime.Now.Year - B_DATE.Year;
                                DateTime NextBirth = B_DATE.AddYears(PD_Year);
                                TimeSpan ts1 = DateTime.Now - NextBirth;
                                BirthDays = (0 - ts1.Days).ToString();
                            }
                        }
                        else
                        {
                            BirthDays = "";
                        }
                        //获取会员标签信息
                        JArray tagInfoArr = new JArray();
                        // Tags come from the MemberUserTags data-access class, filtered by
                        // MemberId equal to the requested id. This costs one extra query per
                        // profile and is independent of the stored procedure's tables.
                        SearchCondition sc1 = new SearchCondition();
                        sc1.AddCondition("MemberId", id.ToString(), OperateType.等于);
                        List<Model.MemberUserTagsInfo> memberTags = DALFactory<MemberUserTags>.Instance.List(sc1.ConditionStr);
                        if (memberTags.Count > 0)
                        {
                            // Each tag row becomes an object with Id, Name and Color taken from
                            // TagId, TagName and TagColor; with no tags the Tags array stays
                            // empty.
                            foreach (var item in memberTags)
                            {
                                tagInfoArr.Add(new JObject
                                {
                                    {"Id",item.TagId},
                                    {"Name",item.TagName},
                                    {"Color",item.TagColor}
                                });
                            }
                        }
                        // All columns are copied as strings through ToString, so database NULLs
                        // appear as empty strings. ChineseBirthDay is computed with
                        // ChineseDate.GetChineseDateTime only when BirthDay is non-empty. IMUserId
                        // joins "wx_", the member's CompanyCode and the id; for example, company
                        // code C1 and id 42 give wx_C1_42.
                        JObject baseEntity = new JObject
                        {
                            { "Phone", dt0.Rows[0]["Phone"].ToString() },
                            { "RealName", dt0.Rows[0]["RealName"].ToString() },
                            { "OpenId", dt0.Rows[0]["OpenId"].ToString() },
                            { "NickName", dt0.Rows[0]["NickName"].ToString() },
                            { "AvatarUrl", dt0.Rows[0]["AvatarUrl"].ToString() },
                            { "Gender", dt0.Rows[0]["Gender"].ToString() },
                            { "BirthDay", dt0.Rows[0]["BirthDay"].ToString() },
                            { "ChineseBirthDay", dt0.Rows[0]["BirthDay"].ToString()==""?"": ChineseDate.GetChineseDateTime(DataConvert.ToDateTime(dt0.Rows[0]["BirthDay"])) },
                            { "Points", dt0.Rows[0]["Points"].ToString() },
                            { "Balance", dt0.Rows[0]["Balance"].ToString() },
                            { "DateAdded", dt0.Rows[0]["DateAdded"].ToString() },
                            { "Tags", tagInfoArr },
                            { "LevelName", dt0.Rows[0]["LevelName"].ToString() },
                            { "KFId", dt0.Rows[0]["KFId"].ToString() },
                            { "KFName", dt0.Rows[0]["KFName"].ToString() },
                            { "VipCardNum",dt0.Rows[0]["VipCardNum"].ToString()},
                            { "IDCard",dt0.Rows[0]["IDCard"].ToString()},
                            { "JoinDays", dt0.Rows[0]["JoinDays"].ToString()},//2019-07-09 添加
                            { "CouponsCount",dt0.Rows[0]["CouponsCount"].ToString()},
                            { "BirthDays",BirthDays},//2019-07-17添加
                            { "Source",dt0.Rows[0]["Source"].ToString()},//2019-08-05添加
                            { "IMUserId","wx_"+dt0.Rows[0]["CompanyCode"].ToString()+"_"+id}//2019-09-12 添加
                        };
                        baseInfo = baseEntity;

                        // Average order value stays 0 unless both the money text and the count
                        // text differ from "0". For example, TotalOrderMoney 1500 and
                        // TotalOrderCount 6 give 250, output as "250.00". The test compares
                        // strings, so a value such as "0.00" is not equal to "0"; the count test
                        // still keeps the divisor non-zero whenever its text is exactly "0".
                        decimal perCustomerTran = new decimal();
                        if (dt0.Rows[0]["TotalOrderMoney"].ToString() != "0" && dt0.Rows[0]["TotalOrderCount"].ToString() != "0")
                        {
                            perCustomerTran = DataConvert.ToDecimal(dt0.Rows[0]["TotalOrderMoney"], 0) / DataConvert.ToInt32(dt0.Rows[0]["TotalOrderCount"], 0);
                        }
                        // The two totals are echoed as the raw column text, while
                        // PerCustomerTransaction is formatted with two decimal places.
                        JObject consumeTotal = new JObject
                        {
                            { "TotalOrderMoney", dt0.Rows[0]["TotalOrderMoney"].ToString() },
                            { "TotalOrderCount", dt0.Rows[0]["TotalOrderCount"].ToString() },
                            {"PerCustomerTransaction",perCustomerTran.ToString("0.00")}
                        };
                        consumeTotalInfo = consumeTotal;
                    }
                    // The second result set holds the last order; only its first row is used, and
                    // LastDealInfo stays empty when it has no rows.
                    DataTable dt1 = ds.Tables[1];
                    if (dt1.Rows.Count > 0)
                    {
                        JObject lastDeal = new JObject
                        {
                            { "OrderCode", dt1.Rows[0]["OrderCode"].ToString() },
                            { "OrderMoney", dt1.Rows[0]["OrderMoney"].ToString() },
                            { "OrderDate", dt1.Rows[0]["OrderDate"].ToString() },
                            { "ShopId", dt1.Rows[0]["ShopId"].ToString() },
                            { "ShopName", dt1.Rows[0]["ShopName"].ToString() }
                        };
                        lastDealInfo = lastDeal;
                    }
                    // The sixth result set holds per-brand spending rows, each with Brand,
                    // BrandTotal and TotalMoney. With no rows, FavorInfo stays an empty array and
                    // no remainder row is added.
                    DataTable dt5 = ds.Tables[5];
                    if (dt5.Rows.Count > 0)
                    {
                        decimal brandTotal = new decimal();
                        brandTotal = 0;
                        decimal totalMoney = new decimal();
                        totalMoney = 0;
                        // Each row's Rate is BrandTotal / TotalMoney x 100 with two decimals, or
                        // "0" if either value is not positive. brandTotal accumulates across rows,
                        // while totalMoney is overwritten each time, so the last row's TotalMoney
                        // is the one used for the remainder.
                        foreach (DataRow dr in dt5.Rows)
                        {
                            string rate = "0";
                            if (DataConvert.ToDecimal(dr["TotalMoney"], 0) > 0 && DataConvert.ToDecimal(dr["BrandTotal"], 0) > 0)
                            {
                                rate = (DataConvert.ToDecimal(dr["BrandTotal"], 0) / DataConvert.ToDecimal(dr["TotalMoney"], 0) * 100).ToString("0.00");
                            }
                            brandTotal = brandTotal + DataConvert.ToDecimal(dr["BrandTotal"], 0);
                            totalMoney = DataConvert.ToDecimal(dr["TotalMoney"], 0);
                            favorInfo.Add(new JObject
                            {
                                {"Brand",dr["Brand"].ToString() },
                                {"BrandTotal",dr["BrandTotal"].ToString()},
                                {"TotalMoney",dr["TotalMoney"].ToString()},
                                {"Rate",rate }
                            });
                        }
                        // A final row named 其他 carries whatever spending the listed brands do not
                        // cover. For example, with TotalMoney 1000 and brands of 300 and 200, the
                        // rows get rates 30.00 and 20.00, and this row gets BrandTotal 500.00 and
                        // Rate 50.00. When totalMoney is 0, the rate is "0.00".
                        favorInfo.Add(new JObject
                        {
                            {"Brand","其他" },
                            {"BrandTotal",(totalMoney-brandTotal).ToString("0.00") },
                            {"TotalMoney",totalMoney.ToString("0.00") },
                            {"Rate",totalMoney>0?((totalMoney-brandTotal)/totalMoney*100).ToString("0.00"):"0.00" }
                        });
                    }
                }
                // Assembled even when the procedure returned no tables, so callers always find the
                // four keys.
                resultObj.SetProperty("BaseInfo", baseInfo);
                resultObj.SetProperty("ConsumeTotalInfo", consumeTotalInfo);
                resultObj.SetProperty("LastDealInfo", lastDealInfo);
                resultObj.SetProperty("FavorInfo", favorInfo);
            }
            return resultObj;
        }

        /// <summary>
        /// 会员首页数据
        /// </summary>
        /// <param name="comCode"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public JObject MemberIndexData(string comCode, int shopId)
        {
            // Collects four dashboard blocks (money, members, fans, service). Each holds current
            // figures plus day-over-day and week-over-week growth percentages computed in C# from
            // the procedure's output parameters.
            JObject resutlObj = new JObject();
            //收银入口金额统计
            JObject moneyInfo = new JObject();
            //会员入口会员统计
            JObject memberInfo = new JObject();
            //公众号入口公众号统计
            JObject fansInfo = new JObject();
            //客服入口客服统计
            JObject serviceInfo = new JObject();
            // The array has 22 entries: 2 inputs, 19 outputs, then @msg. The reads below use
            // offsets from the end: Length-20 is @TotalMemberCount (index 2), Length-17 is
            // @TotalMoneyOfThisWeek and Length-2 is @ServiceCountOfLastDay. Adding or moving any
            // output requires recounting every offset.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter
                        {
                            ParameterName="@TotalMemberCount",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalFansCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalUnSubscribeFansCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalMoneyOfThisWeek",
                            SqlDbType=System.Data.SqlDbType.Decimal,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalMoneyOfLastWeek",
                            SqlDbType=System.Data.SqlDbType.Decimal,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalMoneyOfToday",
                            SqlDbType=System.Data.SqlDbType.Decimal,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@TotalMoneyOfLastDay",
                            SqlDbType=System.Data.SqlDbType.Decimal,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@MemberCountOfThisWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@MemberCountOfLastWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@MemberCountOfToday",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@MemberCountOfLastDay",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@FansCountOfThisWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@FansCountOfLastWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@FansCountOfToday",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@FansCountOfLastDay",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@ServiceCountOfThisWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@ServiceCountOfLastWeek",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@ServiceCountOfToday",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@ServiceCountOfLastDay",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=500,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            // The returned DataSet is not read; every figure comes from the output parameters
            // after this call.
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_IndexData", parms))
            {
                // A non-empty @msg aborts before any figure is read, so no partial dashboard is
                // returned.
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // Each output goes through ToString and DataConvert with fallback 0, so a NULL
                // output counts as 0 in the rate rules below.
                var totalMemberCount = DataConvert.ToInt32(parms[parms.Length - 20].Value.ToString(), 0);
                var totalFansCount = DataConvert.ToInt32(parms[parms.Length - 19].Value.ToString(), 0);
                var totalUnSubscribeFansCount = DataConvert.ToInt32(parms[parms.Length - 18].Value.ToString(), 0);

                decimal totalMoneyOfThisWeek = DataConvert.ToDecimal(parms[parms.Length - 17].Value.ToString(), 0);
                decimal totalMoneyOfLastWeek = DataConvert.ToDecimal(parms[parms.Length - 16].Value.ToString(), 0);

                var totalMoneyOfToday = DataConvert.ToDecimal(parms[parms.Length - 15].Value.ToString(), 0);
                var totalMoneyOfLastDay = DataConvert.ToDecimal(parms[parms.Length - 14].Value.ToString(), 0);

                var memberCountOfThisWeek = DataConvert.ToInt32(parms[parms.Length - 13].Value.ToString(), 0);
                var memberCountOfLastWeek = DataConvert.ToInt32(parms[parms.Length - 12].Value.ToString(), 0);
                var memberCountOfToday = DataConvert.ToInt32(parms[parms.Length - 11].Value.ToString(), 0);
                var memberCountOfLastDay = DataConvert.ToInt32(parms[parms.Length - 10].Value.ToString(), 0);

                var fansCountOfThisWeek = DataConvert.ToInt32(parms[parms.Length - 9].Value.ToString(), 0);
                var fansCountOfLastWeek = DataConvert.ToInt32(parms[parms.Length - 8].Value.ToString(), 0);
                var fansCountOfToday = DataConvert.ToInt32(parms[parms.Length - 7].Value.ToString(), 0);
                var fansCountOfLastDay = DataConvert.ToInt32(parms[parms.Length - 6].Value.ToString(), 0);

                var serviceCountOfThisWeek = DataConvert.ToInt32(parms[parms.Length - 5].Value.ToString(), 0);
                var serviceCountOfLastWeek = DataConvert.ToInt32(parms[parms.Length - 4].Value.ToString(), 0);
                var serviceCountOfToday = DataConvert.ToInt32(parms[parms.Length - 3].Value.ToString(), 0);
                var serviceCountOfLastDay = DataConvert.ToInt32(parms[parms.Length - 2].Value.ToString(), 0);

                // Growth rule used by every block: when both periods are positive, the rate is 100
                // x (current - previous) / previous, rounded to 2 places. When the current period
                // is positive and the previous is 0, the rate is a flat 100. When the current
                // period is 0, the rate stays 0 even if the previous period was positive. For
                // example, 150 against 120 gives 25.00 and 90 against 120 gives -25.00.
                decimal moneyRateOfToday = new decimal();
                decimal moneyRateOfThisWeek = new decimal();
                moneyRateOfThisWeek = 0;
                moneyRateOfToday = 0;
                if (totalMoneyOfToday > 0 && totalMoneyOfLastDay > 0)
                {
                    //增长率
                    moneyRateOfToday = Math.Round(100 * (totalMoneyOfToday - totalMoneyOfLastDay) / totalMoneyOfLastDay, 2);
                }
                if (totalMoneyOfToday > 0 && totalMoneyOfLastDay == 0)
                {
                    //增长率
                    moneyRateOfToday = 100;
                }
                if (totalMoneyOfThisWeek > 0 && totalMoneyOfLastWeek > 0)
                {
                    //增长率
                    moneyRateOfThisWeek = Math.Round(100 * (totalMoneyOfThisWeek - totalMoneyOfLastWeek) / totalMoneyOfLastWeek, 2);
                }
                if (totalMoneyOfThisWeek > 0 && totalMoneyOfLastWeek == 0)
                {
                    //增长率
                    moneyRateOfThisWeek = 100;
                }
                // The money block reports the two growth rates with today's and yesterday's
                // totals; the weekly totals are used only for the rate.
                JObject moneyInfos = new JObject
                {
                    { "MoneyRateOfToday", moneyRateOfToday },
                    { "MoneyRateOfThisWeek",moneyRateOfThisWeek },
                    { "TotalMoneyOfToday",totalMoneyOfToday },
                    { "TotalMoneyOfLastDay",totalMoneyOfLastDay }
                };
                moneyInfo = moneyInfos;
                // Count-based rates are doubles. Here 100.0 forces floating-point math. The weekly
                // and other count formulas multiply 100 by an int difference first and then divide
                // by a double, which gives the same value for normal counts. For example, 30
                // against 24 gives 25.
                double memberRateOfToday = 0;
                double memberRateOfThisWeek = 0;
                if (memberCountOfToday > 0 && memberCountOfLastDay > 0)
                {
                    //增长率
                    memberRateOfToday = Math.Round(100.0 * (memberCountOfToday - memberCountOfLastDay) / (memberCountOfLastDay * 1.0), 2);
                }
                if (memberCountOfToday > 0 && memberCountOfLastDay == 0)
                {
                    //增长率
                    memberRateOfToday = 100;
                }
                if (memberCountOfThisWeek > 0 && memberCountOfLastWeek > 0)
                {
                    //增长率
                    memberRateOfThisWeek = Math.Round(100 * (memberCountOfThisWeek - memberCountOfLastWeek) / (memberCountOfLastWeek * 1.0), 2);
                }
                if (memberCountOfThisWeek > 0 && memberCountOfLastWeek == 0)
                {
                    //增长率
                    memberRateOfThisWeek = 100;
                }
                // Unlike the money block, the member block also carries the overall
                // TotalMemberCount.
                var memberInfos = new JObject
                {
                    { "MemberRateOfToday", memberRateOfToday },
                    { "MemberRateOfThisWeek",memberRateOfThisWeek },
                    {"MemberCountOfToday",memberCountOfToday },
                    {"MemberCountOfLastDay",memberCountOfLastDay },
                    {"TotalMemberCount",totalMemberCount }
                };
                memberInfo = memberInfos;
                // Fans rates follow the same rules as the member rates, using the fan counts for
                // today, the last day and the two weeks.
                double fansRateOfToday = 0;
                double fansRateOfThisWeek = 0;
                if (fansCountOfToday > 0 && fansCountOfLastDay > 0)
                {
                    //增长率
                    fansRateOfToday = Math.Round(100 * (fansCountOfToday - fansCountOfLastDay) / (fansCountOfLastDay * 1.0), 2);
                }
                if (fansCountOfToday > 0 && fansCountOfLastDay == 0)
                {
                    //增长率
                    fansRateOfToday = 100;
                }
                if (fansCountOfThisWeek > 0 && fansCountOfLastWeek > 0)
                {
                    //增长率
                    fansRateOfThisWeek = Math.Round(100 * (fansCountOfThisWeek - fansCountOfLastWeek) / (fansCountOfLastWeek * 1.0), 2);
                }
                if (fansCountOfThisWeek > 0 && fansCountOfLastWeek == 0)
                {
                    //增长率
                    fansRateOfThisWeek = 100;
                }
                // The fans block adds both the total fan count and the total unsubscribed count
                // from the procedure.
                var fansInfos = new JObject
                {
                    { "FansRateOfToday", fansRateOfToday },
                    { "FansRateOfThisWeek",fansRateOfThisWeek },
                    {"FansCountOfToday",fansCountOfToday },
                    {"FansCountOfLastDay",fansCountOfLastDay },
                    {"TotalFansCount",totalFansCount },
                    {"TotalUnSubscribeFansCount",totalUnSubscribeFansCount }
                };
                fansInfo = fansInfos;

                // Service rates use the same rules again; the service block reports only rates and
                // daily counts, with no overall total.
                double serviceRateOfToday = 0;
                double serviceRateOfThisWeek = 0;
                if (serviceCountOfToday > 0 && serviceCountOfLastDay > 0)
                {
                    //增长率
                    serviceRateOfToday = Math.Round(100 * (serviceCountOfToday - serviceCountOfLastDay) / (serviceCountOfLastDay * 1.0), 2);
                }
                if (serviceCountOfToday > 0 && serviceCountOfLastDay == 0)
                {
                    //增长率
                    serviceRateOfToday = 100;
                }
                if (serviceCountOfThisWeek > 0 && serviceCountOfLastWeek > 0)
                {
                    //增长率
                    serviceRateOfThisWeek = Math.Round(100 * (serviceCountOfThisWeek - serviceCountOfLastWeek) / (serviceCountOfLastWeek * 1.0), 2);
                }
                if (serviceCountOfThisWeek > 0 && serviceCountOfLastWeek == 0)
                {
                    //增长率
                    serviceRateOfThisWeek = 100;
                }
                var serviceInfos = new JObject
                {
                    { "ServiceRateOfToday", serviceRateOfToday },
                    { "ServiceRateOfThisWeek",serviceRateOfThisWeek },
                    {"ServiceCountOfToday",serviceCountOfToday },
                    {"ServiceCountOfLastDay",serviceCountOfLastDay }
                };
                serviceInfo = serviceInfos;
            }
            // The service block is published under the key SeriveInfo exactly as spelled here, so
            // clients must read that exact key.
            resutlObj.SetProperty("MoneyInfo", moneyInfo);
            resutlObj.SetProperty("MemberInfo", memberInfo);
            resutlObj.SetProperty("FansInfo", fansInfo);
            resutlObj.SetProperty("SeriveInfo", serviceInfo);
            return resutlObj;
        }

        /// <summary>
        /// 会员首页-新统计规则数据
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public JObject MemberIndexDataV2(string companyCode, int shopId)
        {
            // Returns twelve raw counts with no rate calculations, split into a QYWX group and a
            // GZH group, each with totals, new counts and lost counts for fans and members.
            JObject resutlObj = new JObject();

            // The array has 15 entries: 2 inputs, 12 outputs in the same order as the reads below
            // (indexes 2 to 13), and @msg at index 14. The reads use absolute indexes, so an extra
            // input parameter would shift every output read.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",companyCode),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter
                        {
                            ParameterName="@QYWXFansNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@QYWXMemberNum",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@QYWXNewFansNum",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@QYWXLostFansNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@QYWXNewMemberNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@QYWXLostMemberNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHFansNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHMemberNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHNewFansNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHLostFansNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHNewMemberNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@GZHLostMemberNum",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=500,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_IndexData_V2", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // DataConvert is applied to the raw Value here rather than its string form, with
                // fallback 0 for each count.
                int QYWXFansNum = DataConvert.ToInt32(parms[2].Value, 0);
                int QYWXMemberNum = DataConvert.ToInt32(parms[3].Value, 0);
                int QYWXNewFansNum = DataConvert.ToInt32(parms[4].Value, 0);
                int QYWXLostFansNum = DataConvert.ToInt32(parms[5].Value, 0);
                int QYWXNewMemberNum = DataConvert.ToInt32(parms[6].Value, 0);
                int QYWXLostMemberNum = DataConvert.ToInt32(parms[7].Value, 0);
                int GZHFansNum = DataConvert.ToInt32(parms[8].Value, 0);
                int GZHMemberNum = DataConvert.ToInt32(parms[9].Value, 0);
                int GZHNewFansNum = DataConvert.ToInt32(parms[10].Value, 0);
                int GZHLostFansNum = DataConvert.ToInt32(parms[11].Value, 0);
                int GZHNewMemberNum = DataConvert.ToInt32(parms[12].Value, 0);
                int GZHLostMemberNum = DataConvert.ToInt32(parms[13].Value, 0);
                // The result is a flat object whose property names match the output parameter
                // names without the @ prefix.
                resutlObj.SetProperty("QYWXFansNum", QYWXFansNum);
                resutlObj.SetProperty("QYWXMemberNum", QYWXMemberNum);
                resutlObj.SetProperty("QYWXNewFansNum", QYWXNewFansNum);
                resutlObj.SetProperty("QYWXLostFansNum", QYWXLostFansNum);
                resutlObj.SetProperty("QYWXNewMemberNum", QYWXNewMemberNum);
                resutlObj.SetProperty("QYWXLostMemberNum", QYWXLostMemberNum);
                resutlObj.SetProperty("GZHFansNum", GZHFansNum);
                resutlObj.SetProperty("GZHMemberNum", GZHMemberNum);
                resutlObj.SetProperty("GZHNewFansNum", GZHNewFansNum);
                resutlObj.SetProperty("GZHLostFansNum", GZHLostFansNum);
                resutlObj.SetProperty("GZHNewMemberNum", GZHNewMemberNum);
                resutlObj.SetProperty("GZHLostMemberNum", GZHLostMemberNum);
            }
            return resutlObj;
        }

        /// <summary>
        /// 会员-首页-图表数据
        /// </summary>
        /// <param name="comCode"></param>
        /// <param name="shopId"></param>
        /// <param name="type"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public JObject MemberIndexChartData(string comCode, int shopId, int type, DateTime beginDate, DateTime endDate)
        {
            // The procedure's @Type argument also decides which two tables are read and which two
            // properties appear in the result.
            JObject resultObj = new JObject();
            //会员趋势
            JArray memberChartInfo = new JArray();
            //开卡账号会员
            JArray openAccountInfo = new JArray();
            //总消费金额
            JArray totalMoneyInfo = new JArray();
            //导购总金额
            JArray salerTotalMoneyInfo = new JArray();
            // Begin and end dates are passed straight to the procedure; this method does not check
            // that BeginDate precedes EndDate.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter("@Type",type),
                       new SqlParameter("@BeginDate",beginDate),
                       new SqlParameter("@EndDate",endDate),
                       new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_IndexChartData", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Type 1 reads member trend data: new members per date and new members per
                    // staff account. Any other type value reads money data: total spending per
                    // date and spending per staff account.
                    if (type == 1)
                    {
                        // Both branches read Tables[0] and Tables[1], so the procedure must return
                        // two result sets whenever it returns any.
                        DataTable dt0 = ds.Tables[0];
                        if (dt0.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt0.Rows)
                            {
                                memberChartInfo.Add(new JObject
                                {
                                    {"MemberCount",dr["MemberCount"].ToString() },
                                    {"DateAdded",dr["DateAdded"].ToString() }
                                });
                            }
                        }
                        DataTable dt1 = ds.Tables[1];
                        if (dt1.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt1.Rows)
                            {
                                // Staff rows carry the count together with the UserIdAdded and
                                // UserNameAdded that identify the staff account.
                                openAccountInfo.Add(new JObject
                                {
                                    {"MemberCount",dr["MemberCount"].ToString() },
                                    {"UserIdAdded",dr["UserIdAdded"].ToString()},
                                    {"UserNameAdded",dr["UserNameAdded"].ToString() },
                                });
                            }
                        }
                        // Only the two arrays for the chosen type are set. When the procedure
                        // returns no tables, the result is an empty object with neither pair.
                        resultObj.SetProperty("MemberChartInfo", memberChartInfo);
                        resultObj.SetProperty("OpenAccountInfo", openAccountInfo);
                    }
                    else
                    {
                        DataTable dt0 = ds.Tables[0];
                        if (dt0.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt0.Rows)
                            {
                                totalMoneyInfo.Add(new JObject
                                {
                                    {"TotalMoney",dr["TotalMoney"].ToString() },
                                    {"DateAdded",dr["DateAdded"].ToString() }
                                });
                            }
                        }
                        DataTable dt1 = ds.Tables[1];
                        if (dt1.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt1.Rows)
                            {
                                // Money-by-staff rows mirror the member-by-staff rows, with
                                // TotalMoney in place of MemberCount.
                                salerTotalMoneyInfo.Add(new JObject
                                {
                                    {"TotalMoney",dr["TotalMoney"].ToString() },
                                    {"UserIdAdded",dr["UserIdAdded"].ToString()},
                                    {"UserNameAdded",dr["UserNameAdded"].ToString() },
                                });
                            }
                        }
                        resultObj.SetProperty("TotalMoneyInfo", totalMoneyInfo);
                        resultObj.SetProperty("SalerTotalMoneyInfo", salerTotalMoneyInfo);
                    }
                }
            }
            return resultObj;
        }

        /// <summary>
        /// 验证验证码
        /// </summary>
        /// <returns></returns>
        public bool CheckVerifyCode(string comCode, string phone, string verifyCode)
        {
            // The company code, phone and code are all handed to the procedure; the match itself
            // happens there.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@Phone",phone),
                       new SqlParameter("@Code",verifyCode),
                       new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            using (DataSet dsResult = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetVerifyCode", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // Returns true as soon as the first table holds at least one row, without looking
                // at the row contents. It returns false when there is no table or the table is
                // empty; a non-empty @msg throws instead.
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取APP首页数据
        /// </summary>
        /// <param name="comCode"></param>
        /// <param name="role"></param>
        /// <param name="userId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public JObject PSIGetAppIndexData(string comCode, int role, int userId, int branchId)
        {
            // Both counts start as "0" but are always overwritten by the output parameters, unless
            // @msg causes an exception.
            JObject resultObj = new JObject();
            string memberTotalStr = "0";
            string memberTodayStr = "0";
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",comCode),
                        new SqlParameter("@Role",role),
                        new SqlParameter("@UserId",userId),
                        new SqlParameter("@BranchId",branchId),
                       new SqlParameter
                        {
                            ParameterName="@MembersTotal",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@MembersToday",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction=System.Data.ParameterDirection.Output
                        }
                    };
            // The returned DataSet is disposed without being read; only the output parameters
            // matter here.
            using (SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_AppIndexData", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // Length-3 is @MembersTotal and Length-2 is @MembersToday. The values are returned
                // as strings, and a NULL output becomes an empty string because DBNull.ToString
                // returns "".
                memberTotalStr = parms[parms.Length - 3].Value.ToString();
                memberTodayStr = parms[parms.Length - 2].Value.ToString();
            }
            resultObj.SetProperty("MembersTotal", memberTotalStr);
            resultObj.SetProperty("MembersToday", memberTodayStr);
            return resultObj;
        }

        /// <summary>
        /// Searches members for the app and returns one JSON object per row. Three out values
        /// report the member total, page count and row count read from the procedure's outputs. The
        /// caller's role and scope come from userInfo, and accessControl picks which procedure
        /// runs.
        /// </summary>
        public JArray MemberSearch4App(Model.UserInfo userInfo, int accessControl, JObject jsonPara, out int memberTotal, out int totalPages, out int totalRows)
        {
            string Keys = jsonPara.GetValueExt<string>("Keys");
            // Condition defaults to 0, Sort to 1, and paging to page 1 of 15 rows when the keys
            // are missing.
            int condition = jsonPara.GetValueExt<int>("Condition", 0);
            int sort = jsonPara.GetValueExt<int>("Sort", 1);
            int pageIndex = jsonPara.GetValueExt<int>("PageIndex", 1);
            int pageSize = jsonPara.GetValueExt<int>("PageSize", 15);
            int role;
            // IsBranch is tested first, so a user with IsBranch 0 always gets role 1 whatever
            // IsAdmin holds. Otherwise, IsAdmin 2 gives role 2 and every other value gives role 3.
            if (userInfo.IsBranch == 0)
            {
                role = 1;//总公司
            }
            else if (userInfo.IsAdmin == 2)
            {
                role = 2;//分公司
            }
            else
            {
                role = 3;//门店
            }
            // Only accessControl equal to 1 selects the shop-detail variant; any other value uses
            // the standard search procedure.
            string proceduerName = accessControl == 1 ? "proc_Mem_MemberSearch4App_InShopDetail" : "proc_Mem_MemberSearch4App";
            JArray resultArr = new JArray();
            // The trailing outputs are @TotalMemberCount, @TotalPages, @TotalRows and @msg, read
            // as Length-4, Length-3, Length-2 and Length-1. Note that TotalPages comes before
            // TotalRows here, the reverse of MemberList.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",userInfo.CompanyCode),
                       new SqlParameter("@Keys",Keys),
                       new SqlParameter("@Condition",condition),
                       new SqlParameter("@Sort",sort),
                       new SqlParameter("@Role",role),
                       new SqlParameter("@BranchId",userInfo.BranchId),
                       new SqlParameter("@UserId",userInfo.Id),
                       new SqlParameter("@PageIndex",pageIndex),
                       new SqlParameter("@PageSize",pageSize),
                       new SqlParameter
                        {
                            ParameterName = "@TotalMemberCount",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName = "@TotalPages",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName = "@TotalRows",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection.Output
                        },
                        new SqlParameter
                        {
                            ParameterName = "@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            using (DataSet dsList = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, proceduerName, parms))
            {
                // The out values are zeroed first and are only overwritten after the @msg check
                // passes.
                totalPages = 0;
                totalRows = 0;
                memberTotal = 0;
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                totalRows = DataConvert.ToInt32(parms[parms.Length - 2].Value, 0);
                totalPages = DataConvert.ToInt32(parms[parms.Length - 3].Value, 0);
                memberTotal = DataConvert.ToInt32(parms[parms.Length - 4].Value, 0);
                if (dsList.Tables.Count > 0)
                {
                    DataTable dtList = dsList.Tables[0];
                    if (dtList.Rows.Count > 0)
                    {
                        // Each row of the first table becomes one object. Id, Phone, DateAdded and
                        // TotalOrderMoney are emitted as strings and ShopId as an int, with
                        // missing values falling back to "" or 0.
                        foreach (DataRow dr in dtList.Rows)
                        {
                            resultArr.Add(new JObject
                            {
                                {"Id",DataConvert.ToString(dr["Id"],"") },
                                {"Phone",DataConvert.ToString(dr["Phone"],"") },
                                {"RealName",DataConvert.ToString(dr["RealName"],"") },
                                {"DateAdded",DataConvert.ToString(dr["DateAdded"],"") },
                                {"TotalOrderMoney",DataConvert.ToString(dr["TotalOrderMoney"],"") },
                                {"AvatarUrl",DataConvert.ToString(dr["AvatarUrl"],"") },
                                {"ShopId",DataConvert.ToInt32(dr["ShopId"],0)},
                                {"corp_user_id", DataConvert.ToString(dr["corp_user_id"],"")},
                                {"corp_external_user_id",DataConvert.ToString(dr["corp_external_user_id"],"") }
                            });
                        }
                    }
                }
            }
            return resultArr;
        }

        /// <summary>
        /// 会员概况
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public JObject MemberOverview(string companyCode, int shopId)
        {
            // Outputs follow the two inputs in this order: @MemberCount, @FansCount,
            // @CustomerCount, @LostMemberCount, @LostFansCount, then @msg. They are read as
            // Length-6 through Length-1.
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",companyCode),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter
                        {
                            ParameterName="@MemberCount",
                            SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@FansCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@CustomerCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@LostMemberCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@LostFansCount",
                             SqlDbType=System.Data.SqlDbType.Int,
                            Size=8,
                            Direction = System.Data.ParameterDirection .Output
                        },
                        new SqlParameter
                        {
                            ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection.Output
                        }
                    };
            // Only output parameters are read; the DataSet itself is ignored.
            using (SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_DataKanbanOfMemberOverview", parms))
            {
                var msg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                var memberCount = DataConvert.ToInt32(parms[parms.Length - 6].Value, 0);
                var fansCount = DataConvert.ToInt32(parms[parms.Length - 5].Value, 0);
                var customerCount = DataConvert.ToInt32(parms[parms.Length - 4].Value, 0);

                var lostMemberCount = DataConvert.ToInt32(parms[parms.Length - 3].Value, 0);
                var lostFansCount = DataConvert.ToInt32(parms[parms.Length - 2].Value, 0);

                decimal memberConverRate = new decimal();
                // Conversion rate is members divided by fans, rounded to 4 places, and stays 0
                // unless both counts are positive. For example, 30 members and 120 fans give 0.25.
                if (memberCount > 0 && fansCount > 0)
                {
                    memberConverRate = Math.Round((memberCount * 1.0m / fansCount * 1.0m), 4);
                }

                decimal memberChurnRate = new decimal();
                // Churn rate is lost / (current + lost), rounded to 4 places, so it is a fraction
                // between 0 and 1. For example, 10 lost with 90 current gives 0.1. Requiring lost
                // to be positive keeps the denominator above zero for non-negative counts.
                if (lostMemberCount > 0)
                {
                    memberChurnRate = Math.Round((lostMemberCount * 1.0m / (memberCount + lostMemberCount) * 1.0m), 4);
                }

                decimal fansChurnRate = new decimal();
                // Fans churn uses the same formula with the fan counts; for example, 20 lost with
                // 180 current gives 0.1.
                if (lostFansCount > 0)
                {
                    fansChurnRate = Math.Round((lostFansCount * 1.0m / (fansCount + lostFansCount) * 1.0m), 4);
                }
                // Rates are fractions here (0.25), whereas MemberIndexData reports percentages
                // (25.00). CustomerCount is passed through without any derived rate.
                var resultInfo = new JObject
                {
                    { "MemberCount", memberCount },
                    { "FansCount",fansCount},
                    { "CustomerCount",customerCount },
                    { "MemberConversionRate",memberConverRate },
                    { "MemberChurnRate",memberChurnRate },
                    { "FansChurnRate",fansChurnRate }
                };
                return resultInfo;
            }
        }

        /// <summary>
        /// Returns a nested JObject built entirely from literal values, without calling the
        /// database. The shape it produces covers new member and fan counts, coupon overview lists,
        /// rankings by branch and seller, top customers by visits and by amount, and a
        /// customer-structure breakdown.
        /// </summary>
        public JObject MemberDataKanban(Model.UserInfo userInfo, int accessControl)
        {
            JArray branchList = new JArray();
            // Each branch entry has Name, TotalCount, GetCount and ConsumeCount.
            branchList.Add(new JObject()
            {
                {"Name","示例专卖店" },
                {"TotalCount",100 },
                {"GetCount",0 },
                {"ConsumeCount",1 }
            });

            JArray couponList = new JArray();
            couponList.Add(new JObject()
            {
                {"Name","示例专卖店" },
                {"GetCount",10 },
                {"ConsumeCount",1 },
            });
            // The Coupon key carries branchList and RightsBagsVoucher carries couponList; the
            // second list's entries have no TotalCount.
            JObject couponObj = new JObject()
            {
                {"Coupon",branchList },
                {"RightsBagsVoucher",couponList }
            };

            JArray branchArr = new JArray();
            branchArr.Add(new JObject()
            {
                {"Name","示例专卖店" },
                {"Count",1}
            });
            JArray salerArr = new JArray();
            salerArr.Add(new JObject {
                {"Name","莉莉" },
                {"Count",1}
            });
            // Exposed as PullNewRankings: BranchList and SellerList entries each carry only a Name
            // and a Count.
            JObject itemObj = new JObject()
            {
                {"BranchList",branchArr },
                {"SellerList",salerArr }
            };

            JArray translationItemList = new JArray();
            // Entries carry Name, Phone, Count and an amount key written as "Amount " with a
            // trailing space, so readers must match that exact key.
            translationItemList.Add(new JObject()
            {
                {"Name","张三" },
                {"Phone","18711112222" },
                {"Count",10 },
                {"Amount ",1000.25m}
            });
            JArray quantitativeItemList = new JArray();
            quantitativeItemList.Add(new JObject()
            {
                {"Name","张三" },
                {"Phone","18711112222" },
                {"Count",10 },
                {"Amount ",1000.25m}
            });
            // Both ranking lists share the same entry shape and are exposed under
            // CustomerAnalysis.
            JObject mostConsumeObj = new JObject()
            {
                {"MostConsumptionTimes",translationItemList },
                {"MostConsumptionAmount",quantitativeItemList}
            };
            // Three counts keyed NewCustomer, OldCustomer and FamiliarCustomer form
            // CustomerStructureAnalysis.
            JObject customerStructObj = new JObject()
            {
                {"NewCustomer",1 },
                {"OldCustomer",2},
                {"FamiliarCustomer",2 }
            };
            // Chain-comparison values are fractions (0.3113, -0.21, 0.1), and a negative value
            // means a decrease.
            var resultObj = new JObject()
            {
                {"NewMemberCount",1},
                {"MemberChainComparison",0.3113m },
                {"NewFansCount",1 },
                {"FansChainComparison",-0.21m},
                {"CouponAmount",10.12m},
                {"CouponAmountChainComparison",0.1m },
                {"CouponOverview",couponObj },
                {"PullNewRankings",itemObj },
                {"CustomerAnalysis",mostConsumeObj},
                {"CustomerStructureAnalysis",customerStructObj }
            };
            return resultObj;
        }

        public JObject MemberUpdate4PaySuccess(int source, string comCode, string phone, string cardNo, int shopId, string shopName, string orderCode, decimal orderMoney, DateTime orderDate, string orderDetails, decimal vipDiscount, decimal vouDiscount
            , int userIdAdded, string userNameAdded, int points, out string errMsg)
        {
            JObject resultObj = new JObject();
            // Stored-procedure parameters are matched by name, so @CardNo sitting after @OrderDate
            // is harmless. Only @msg's last position matters, because it is read as Length-1.
            SqlParameter[] parms = {
                       new SqlParameter("@Source",source),
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@Phone",phone),
                       new SqlParameter("@ShopId",shopId),
                       new SqlParameter("@ShopName",shopName),
                       new SqlParameter("@OrderCode",orderCode),
                       new SqlParameter("@OrderMoney",orderMoney),
                       new SqlParameter("@OrderDate",orderDate),
                       new SqlParameter("@CardNo",cardNo),
                       new SqlParameter("@OrderDetails",orderDetails),
                        new SqlParameter("@VoucherDiscount",vouDiscount),
                       new SqlParameter("@VipDiscount",vipDiscount),
                       new SqlParameter("@UserIdAdded",userIdAdded),
                       new SqlParameter("@UserNameAdded",userNameAdded),
                       new SqlParameter("@Points",points),
                       new SqlParameter()
                       {
                           ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection .Output
                       }
                    };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_MemberUpdate4PaySuccess", parms))
            {
                // errMsg is assigned on every return path, including success, where an empty or
                // NULL @msg gives an empty string.
                errMsg = parms[parms.Length - 1].Value.ToString();
                // When a first table is present, its first row is read directly, so the procedure
                // must return at least one row in it.
                if (ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    resultObj.Add("MemberId", dt.Rows[0]["Id"].ToString());
                    resultObj.Add("OpenId", dt.Rows[0]["OpenId"].ToString());
                    resultObj.Add("KFId", dt.Rows[0]["KFId"].ToString());
                    resultObj.Add("NickName",dt.Rows[0]["NickName"].ToString());
                }
                return resultObj;
            }
        }

        public JObject MemberUpdate4Return(string comCode, string phone, string orderCode, decimal orderMoney, decimal returnMoney, int allReturn, int userIdAdded, string userNameAdded, int returnPoints, int returnStatus, out string errMsg)
        {
            // Starting at null, rather than an empty object, is what callers see when no table
            // comes back.
            JObject resultObj = null;
            SqlParameter[] parms = {
                       new SqlParameter("@CompanyCode",comCode),
                       new SqlParameter("@Phone",phone),
                       new SqlParameter("@OrderCode",orderCode),
                       new SqlParameter("@OrderMoney",orderMoney),
                       new SqlParameter("@ReturnMoney",returnMoney),
                       new SqlParameter("@AllReturn",allReturn),
                       new SqlParameter("@ReturnPoints",returnPoints),
                       new SqlParameter("@UserIdAdded",userIdAdded),
                       new SqlParameter("@UserNameAdded",userNameAdded),
                       new SqlParameter("@ReturnStatus",returnStatus),
                       new SqlParameter()
                       {
                           ParameterName="@msg",
                            SqlDbType=System.Data.SqlDbType.VarChar,
                            Size=200,
                            Direction = System.Data.ParameterDirection .Output
                       }
                    };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_MemberUpdate4Return", parms))
            {
                // Any non-empty message throws, so on a normal return errMsg is always an empty
                // string.
                errMsg = parms[parms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(errMsg))
                {
                    throw new MyException("执行存储过程proc_Mem_MemberUpdate4Return异常，异常信息：" + errMsg);
                }
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The first row of the first table is required. Details must hold JSON array
                    // text, because JArray.Parse throws a JsonReaderException on anything else.
                    // UseWechatPayCoupon is converted to an int flag with fallback 0.
                    resultObj = new JObject
                    {
                        {"MemberId",DataConvert.ToInt32(dt.Rows[0]["MemberId"],0) },
                        {"OrderCode",dt.Rows[0]["OrderCode"].ToString() },
                         {"ShopId",DataConvert.ToInt32(dt.Rows[0]["ShopId"],0)},
                         { "Details",JArray.Parse( dt.Rows[0]["Details"].ToString() )},
                         { "UseWechatPayCoupon",DataConvert.ToInt32(dt.Rows[0]["UseWechatPayCoupon"],0)}//是否调用微信收银返回优惠券权益接口 20191212
                    };
                }
                return resultObj;
            }
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="phone"></param>
        /// <param name="vipCardNum"></param>
        /// <returns></returns>
        public Model.MemberInfo GetMember(string companyCode, string phone, string vipCardNum)
        {
            // Filters on exact Phone and CompanyCode through SearchCondition, then loads every
            // match with the inherited List and orders the matches by ascending Id.
            SearchCondition sc = new SearchCondition();
            sc.AddCondition("Phone", phone, OperateType.等于);
            sc.AddCondition("CompanyCode", companyCode, OperateType.等于);
            var MemberInfo = base.List(sc.ConditionStr).OrderBy(u => u.Id).ToList();
            if (MemberInfo.Count == 0)
            {
                // Returns null when no member has that phone in that company.
                return null;
            }
            Model.MemberInfo memberInfo = null; 
            // A card number, when given, picks the matching member. Otherwise, or when no member
            // holds that card, the lowest Id wins. For example, with Id 5 holding card A and Id 9
            // holding card B, asking for B returns 9, while asking for C or for no card returns 5.
            if (!string.IsNullOrEmpty(vipCardNum))
            {
                memberInfo = MemberInfo.FirstOrDefault(u => u.VipCardNum == vipCardNum);
            }
            if (memberInfo == null)
                memberInfo = MemberInfo.FirstOrDefault();
            return memberInfo;
        }

    }
}
