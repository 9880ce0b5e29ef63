/*
 * Provides data access for member tags stored in the Member_Tag table through BaseDAL, and turns
 * built-in tag categories into lists or counts of members and fans. MemberListByCondition picks
 * the route from an integer type code. A positive branch id sends the request to a shop-scoped
 * stored procedure; otherwise the code builds SearchCondition filters or calls MemberListByBirth.
 * FansListByCondition does the same for WeChat fan records. Each stored procedure call puts a
 * varchar @msg output last, and a non-empty value is thrown as MyException before any other output
 * is read. The paged methods write their totals back into the PageInfo the caller passed.
 */
using Newtonsoft.Json.Linq;
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class MemberTag : BaseDAL<MemberTagsInfo>
    {
        /// <summary>
        /// Sets the table, key and sort settings that BaseDAL works from; _isDesc is false, so the
        /// sort on DateAdded is not descending.
        /// </summary>
        public MemberTag()
        {
            this._tableName = "Member_Tag";
            this._primaryKey = "Id";
            this._sortField = "DateAdded";
            this._isDesc = false;
        }

        /// <summary>
        /// Maps one reader row to MemberTagsInfo. Every column except DateAdded is given a fallback
        /// of 0 or an empty string through DataConvert. The flag-like columns IsAuto, IsShowApp and
        /// IsSystem are read as ints, not bools.
        /// </summary>
        protected override MemberTagsInfo DataReaderToEntity(SqlDataReader dr)
        {
            return new MemberTagsInfo
            {
                Id = DataConvert.ToInt32(dr["Id"], 0),
                DateAdded = DataConvert.ToDateTime(dr["DateAdded"]),
                CompanyCode = DataConvert.ToString(dr["CompanyCode"], ""),
                Name = DataConvert.ToString(dr["Name"], ""),
                Color = DataConvert.ToString(dr["Color"], ""),
                IsAuto = DataConvert.ToInt32(dr["IsAuto"], 0),
                AutoValue = DataConvert.ToDecimal(dr["AutoValue"], 0),
                IsShowApp = DataConvert.ToInt32(dr["IsShowApp"], 0),
                AutoCondition = DataConvert.ToInt32(dr["AutoCondition"], 0),
                IsSystem = DataConvert.ToInt32(dr["IsSystem"], 0),
                SystemType = DataConvert.ToInt32(dr["SystemType"], 0),
                Weight = DataConvert.ToInt32(dr["Weight"], 0),
                corp_tag_id = DataConvert.ToString(dr["corp_tag_id"], "")
            };
        }

        /// <summary>
        /// 添加系统标签
        /// </summary>
        public void SystemTagInsert(string comCode)
        {
            // Only @CompanyCode goes in. @msg is the one output, and it must stay the last element
            // because it is read by position.
            SqlParameter[] arr = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
				new SqlParameter(){ParameterName="@msg",SqlDbType=SqlDbType.VarChar, Size=200,Direction=ParameterDirection.Output}
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_SystemMemberTagInsert", arr))
            {
                // The returned DataSet is only disposed, never read; the output parameter holds
                // the only result. arr.Length - 1 points at @msg, so putting a parameter after it
                // would make this read the wrong value.
                string msg = arr[arr.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    // A non-empty @msg stops the call and passes the procedure's text to the
                    // caller as MyException.
                    throw new MyException(msg);
                }
            }
        }

        /// <summary>
        /// Runs proc_Mem_SystemMemTagUserCount for one company and shop and returns five counts
        /// from its output parameters as a JObject with the keys MemberCount, FansCount,
        /// ThisMonthBirthCount, NoConsumeCount and ThisMonthCount.
        /// </summary>
        public JObject GetSysTagUserCount(string comCode, int shopId)
        {
            JObject joRes = new JObject();
            int MemberCount = 0;
            int FansCount = 0;
            int ThisMonthBirthCount = 0;
            int NoConsumeCount = 0;
            int ThisMonthCount = 0;
            // The array has 8 entries: two inputs at indexes 0 and 1, five Int outputs at indexes
            // 2 to 6, and @msg at index 7. The reads below count back from the end, so the order
            // here must not change.
            SqlParameter[] arr = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
                new SqlParameter("@ShopId",shopId),
                new SqlParameter(){ParameterName="@MemberCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@FansCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@ThisMonthBirthCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@NoConsumeCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@ThisMonthCount",SqlDbType=SqlDbType.Int, Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@msg",SqlDbType=SqlDbType.VarChar, Size=200,Direction=ParameterDirection.Output}
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_SystemMemTagUserCount", arr))
            {
                // The error check comes first, so when @msg is set no counts are read and no
                // JObject is returned.
                string msg = arr[arr.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                // Worked from the end of the array: with 8 entries, Length - 6 is index 2
                // (@MemberCount) and Length - 2 is index 6 (@ThisMonthCount). Any value
                // DataConvert cannot turn into an int becomes 0.
                MemberCount = DataConvert.ToInt32(arr[arr.Length - 6].Value, 0);
                FansCount = DataConvert.ToInt32(arr[arr.Length - 5].Value, 0);
                ThisMonthBirthCount = DataConvert.ToInt32(arr[arr.Length - 4].Value, 0);
                NoConsumeCount = DataConvert.ToInt32(arr[arr.Length - 3].Value, 0);
                ThisMonthCount = DataConvert.ToInt32(arr[arr.Length - 2].Value, 0);

                joRes.Add("MemberCount",MemberCount);
                joRes.Add("FansCount",FansCount);
                joRes.Add("ThisMonthBirthCount",ThisMonthBirthCount);
                joRes.Add("NoConsumeCount",NoConsumeCount);
                joRes.Add("ThisMonthCount",ThisMonthCount);
                return joRes;
            }
        }

        /// <summary>
        /// systemType selects the member set. If branchId is positive, filtering is handed to the
        /// shop procedure and systemType is passed through without checking. Otherwise: 1 means
        /// every member of the company, 6 means this month's birthdays, 7 means TotalOrderMoney
        /// equal to 0, and 8 means members added in the last 30 days.
        /// </summary>
        public List<MemberInfo> MemberListByCondition(string comCode, int systemType, PageInfo pageInfo,int branchId)
        {
            if (branchId > 0)
            {
                return MemberListBySystemTag_InShop(comCode,branchId, systemType, pageInfo);
            }
            else
            {
                // Any other systemType falls through the switch and returns this empty list;
                // pageInfo is never passed on and keeps its old totals.
                List<MemberInfo> members = new List<MemberInfo>();
                switch (systemType)
                {
                    case 1:
                        SearchCondition search1 = new SearchCondition();
                        search1.AddCondition("CompanyCode", comCode, OperateType.等于);
                        // Case 1 filters only by CompanyCode, so it pages through the whole
                        // company's members.
                        members = DALFactory<Member>.Instance.List(search1.ConditionStr, pageInfo);
                        break;
                    case 6:
                        members = MemberListByBirth(comCode, pageInfo);
                        break;
                    case 7:
                        SearchCondition search3 = new SearchCondition();
                        search3.AddCondition("CompanyCode", comCode, OperateType.等于);
                        // The zero is passed as the string "0", the same form SearchCondition
                        // takes for every value here.
                        search3.AddCondition("TotalOrderMoney", "0", OperateType.等于);
                        members = DALFactory<Member>.Instance.List(search3.ConditionStr, pageInfo);
                        break;
                    case 8:
                        SearchCondition search4 = new SearchCondition();
                        search4.AddCondition("CompanyCode", comCode, OperateType.等于);
                        // The cutoff is the local clock minus 30 days, turned into text with the
                        // current culture's DateTime.ToString. The comparison is strictly greater.
                        // For example, run at 14:00, a member added 30 days earlier at 13:59 is
                        // left out and one added at 14:01 is kept.
                        search4.AddCondition("DateAdded", DateTime.Now.AddDays(-30).ToString(), OperateType.大于);
                        members = DALFactory<Member>.Instance.List(search4.ConditionStr, pageInfo);
                        break;
                }
                return members;
            }
           
        }

        /// <summary>
        /// 获取本月生日的会员
        /// </summary>
        public List<MemberInfo> MemberListByBirth(string comCode, PageInfo pageInfo)
        {
            // Builds the JSON condition for Member.MemberList. BirthMonth is the server's current
            // month (1 to 12), so the result changes when the month rolls over. PageIndex and
            // PageSize are copied from pageInfo.
            List<MemberInfo> members = new List<MemberInfo>();
            JObject joCondition = new JObject();
            joCondition.Add("BirthMonth", DateTime.Now.Month);
            joCondition.Add("PageIndex", pageInfo.PageIndex);
            joCondition.Add("PageSize", pageInfo.PageSize);
            int totalPages = 0;
            int totalCount = 0;
            // The last argument is a fixed 0, where MemberListByTagId passes its branchId.
            // MemberList fills both out values with the paging totals.
            DataSet ds = DALFactory<Member>.Instance.MemberList(joCondition, comCode, out totalPages, out totalCount, 0);
            // A null DataSet, or one with no tables, gives an empty list, but the totals below are
            // still written from the out values.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Only the first table is mapped. Each column gets a 0 or empty-string
                    // fallback through DataConvert, and Age is checked against null before it is
                    // converted.
                    MemberInfo info = new MemberInfo
                    {
                        Id = DataConvert.ToInt32(dr["Id"], 0),
                        DateAdded = DataConvert.ToDateTime(dr["DateAdded"]),
                        CompanyCode = DataConvert.ToString(dr["CompanyCode"], ""),
                        AvatarUrl = DataConvert.ToString(dr["AvatarUrl"], ""),
                        RealName = DataConvert.ToString(dr["RealName"], ""),
                        Gender = DataConvert.ToInt32(dr["Gender"], 0),
                        NickName = DataConvert.ToString(dr["NickName"], ""),
                        OpenId = DataConvert.ToString(dr["OpenId"], ""),
                        Phone = DataConvert.ToString(dr["Phone"], ""),
                        BirthDay = DataConvert.ToString(dr["BirthDay"], ""),
                        Status = DataConvert.ToInt32(dr["Status"], 0),
                        Points = DataConvert.ToDecimal(dr["Points"], 0),
                        ShopId = DataConvert.ToInt32(dr["ShopId"], 0),
                        ShopName = DataConvert.ToString(dr["ShopName"], ""),
                        Remark = DataConvert.ToString(dr["Remark"], ""),
                        Age = dr["Age"] == null ? 0 : DataConvert.ToInt32(dr["Age"], 0),
                        TotalOrderMoney = DataConvert.ToDecimal(dr["TotalOrderMoney"], 0),
                        TotalOrderCount = DataConvert.ToInt32(dr["TotalOrderCount"], 0),
                        UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0),
                        UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], ""),
                        LevelId = DataConvert.ToInt32(dr["LevelId"], 0),
                        LevelName = DataConvert.ToString(dr["LevelName"], ""),
                        Tags = DataConvert.ToString(dr["Tags"], ""),
                        Balance = DataConvert.ToDecimal(dr["Balance"], 0)
                    };
                    members.Add(info);
                }
            }
            // The caller's PageInfo object is changed in place, so callers read the totals from
            // the same instance they passed in.
            pageInfo.TotalPages = totalPages;
            pageInfo.TotalRows = totalCount;
            return members;
        }

        /// <summary>
        /// Follows the same flow as MemberListByBirth, but the condition is the Tags key holding
        /// tagId as a string, and branchId is passed through to Member.MemberList. Matching members
        /// to the tag happens there, not in this method.
        /// </summary>
        public List<MemberInfo> MemberListByTagId(string tagId, string comCode,PageInfo pageInfo,int branchId)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            JObject joCondition = new JObject();
            joCondition.Add("Tags", tagId);
            joCondition.Add("PageIndex", pageInfo.PageIndex);
            joCondition.Add("PageSize", pageInfo.PageSize);
            int totalPages = 0;
            int totalCount = 0;
            // branchId goes to MemberList as given; unlike MemberListByCondition, nothing here
            // treats a positive value differently.
            DataSet ds = DALFactory<Member>.Instance.MemberList(joCondition, comCode, out totalPages, out totalCount,branchId);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    MemberInfo info = new MemberInfo
                    {
                        Id = DataConvert.ToInt32(dr["Id"], 0),
                        DateAdded = DataConvert.ToDateTime(dr["DateAdded"]),
                        CompanyCode = DataConvert.ToString(dr["CompanyCode"], ""),
                        AvatarUrl = DataConvert.ToString(dr["AvatarUrl"], ""),
                        RealName = DataConvert.ToString(dr["RealName"], ""),
                        Gender = DataConvert.ToInt32(dr["Gender"], 0),
                        NickName = DataConvert.ToString(dr["NickName"], ""),
                        OpenId = DataConvert.ToString(dr["OpenId"], ""),
                        Phone = DataConvert.ToString(dr["Phone"], ""),
                        BirthDay = DataConvert.ToString(dr["BirthDay"], ""),
                        Status = DataConvert.ToInt32(dr["Status"], 0),
                        Points = DataConvert.ToDecimal(dr["Points"], 0),
                        ShopId = DataConvert.ToInt32(dr["ShopId"], 0),
                        ShopName = DataConvert.ToString(dr["ShopName"], ""),
                        Remark = DataConvert.ToString(dr["Remark"], ""),
                        Age = dr["Age"] == null ? 0 : DataConvert.ToInt32(dr["Age"], 0),
                        TotalOrderMoney = DataConvert.ToDecimal(dr["TotalOrderMoney"], 0),
                        TotalOrderCount = DataConvert.ToInt32(dr["TotalOrderCount"], 0),
                        UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0),
                        UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], ""),
                        LevelId = DataConvert.ToInt32(dr["LevelId"], 0),
                        LevelName = DataConvert.ToString(dr["LevelName"], ""),
                        Tags = DataConvert.ToString(dr["Tags"], ""),
                        Balance = DataConvert.ToDecimal(dr["Balance"], 0)
                    };
                    members.Add(info);
                }
            }
            // As in MemberListByBirth, the totals are written even when no table came back.
            pageInfo.TotalPages = totalPages;
            pageInfo.TotalRows = totalCount;
            return members;
        }

        /// <summary>
        /// Lists WxFans records for a company. Condition 2 returns all of them, and condition 3
        /// returns only those whose Phone equals an empty string. Any other value returns an empty
        /// list and leaves pageInfo unchanged.
        /// </summary>
        public List<WxFansInfo> FansListByCondition(string comCode, int condition, PageInfo pageInfo)
        {
            List<WxFansInfo> fans = new List<WxFansInfo>();
            switch (condition)
            {
                case 2:
                    SearchCondition search2 = new SearchCondition();
                    search2.AddCondition("CompanyCode", comCode, OperateType.等于);
                    // The WxFans DAL receives the SearchCondition string and pageInfo, so paging
                    // and totals are handled there.
                    fans = DALFactory<WxFans>.Instance.List(search2.ConditionStr, pageInfo);
                    break;
                case 3:
                    SearchCondition search3 = new SearchCondition();
                    search3.AddCondition("CompanyCode", comCode, OperateType.等于);
                    search3.AddCondition("Phone", "", OperateType.等于);
                    fans = DALFactory<WxFans>.Instance.List(search3.ConditionStr, pageInfo);
                    break;
            }
            return fans;
        }

        /// <summary>
        /// Runs proc_Mem_MemberListBySystemTag_InShop with paging inputs and maps the first result
        /// table. It reads six more columns than the other member mappers (KFId, KFName, IDCard,
        /// ServicePoints, Source, VipCardNum). The procedure's result must include them, because a
        /// DataRow throws on an unknown column name.
        /// </summary>
        private List<MemberInfo> MemberListBySystemTag_InShop(string companyCode, int shopId, int systemType, PageInfo pageInfo)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            // The array has 8 entries: @TotalRows at index 5 (Length - 3), @TotalPages at index 6
            // (Length - 2) and @msg at index 7 (Length - 1). @msg is 500 characters wide here,
            // compared with 200 in the other calls in this class.
            SqlParameter[] arr = new SqlParameter[] {
                new SqlParameter("@CompanyCode",companyCode),
                new SqlParameter("@ShopId",shopId),
                new SqlParameter("@SystemType",systemType),
                new SqlParameter("@PageIndex",pageInfo.PageIndex),
                new SqlParameter("@PageSize",pageInfo.PageSize),
                new SqlParameter(){ParameterName="@TotalRows",SqlDbType=SqlDbType.Int,Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@TotalPages",SqlDbType=SqlDbType.Int,Size=32,Direction=ParameterDirection.Output},
                new SqlParameter(){ParameterName="@msg",SqlDbType=SqlDbType.VarChar,Size=500,Direction=ParameterDirection.Output}
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_MemberListBySystemTag_InShop", arr))
            {
                // The error check runs before any row is mapped, so a failing call never returns a
                // partial list.
                string msg = arr[arr.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        MemberInfo info = new MemberInfo
                        {
                            Id = DataConvert.ToInt32(dr["Id"], 0),
                            DateAdded = DataConvert.ToDateTime(dr["DateAdded"]),
                            CompanyCode = DataConvert.ToString(dr["CompanyCode"], ""),
                            AvatarUrl = DataConvert.ToString(dr["AvatarUrl"], ""),
                            RealName = DataConvert.ToString(dr["RealName"], ""),
                            Gender = DataConvert.ToInt32(dr["Gender"], 0),
                            NickName = DataConvert.ToString(dr["NickName"], ""),
                            OpenId = DataConvert.ToString(dr["OpenId"], ""),
                            Phone = DataConvert.ToString(dr["Phone"], ""),
                            BirthDay = DataConvert.ToString(dr["BirthDay"], ""),
                            Status = DataConvert.ToInt32(dr["Status"], 0),
                            Points = DataConvert.ToDecimal(dr["Points"], 0),
                            ShopId = DataConvert.ToInt32(dr["ShopId"], 0),
                            ShopName = DataConvert.ToString(dr["ShopName"], ""),
                            Remark = DataConvert.ToString(dr["Remark"], ""),
                            Age = dr["Age"] == null ? 0 : DataConvert.ToInt32(dr["Age"], 0),
                            TotalOrderMoney = DataConvert.ToDecimal(dr["TotalOrderMoney"], 0),
                            TotalOrderCount = DataConvert.ToInt32(dr["TotalOrderCount"], 0),
                            UserIdAdded = DataConvert.ToInt32(dr["UserIdAdded"], 0),
                            UserNameAdded = DataConvert.ToString(dr["UserNameAdded"], ""),
                            LevelId = DataConvert.ToInt32(dr["LevelId"], 0),
                            LevelName = DataConvert.ToString(dr["LevelName"], ""),
                            Tags = DataConvert.ToString(dr["Tags"], ""),
                            Balance = DataConvert.ToDecimal(dr["Balance"], 0),
                            KFId = DataConvert.ToInt32(dr["KFId"], 0),
                            KFName = DataConvert.ToString(dr["KFName"], ""),
                            IDCard = DataConvert.ToString(dr["IDCard"], ""),
                            ServicePoints = DataConvert.ToDecimal(dr["ServicePoints"], 0),
                            Source = DataConvert.ToInt32(dr["Source"], 0),
                            VipCardNum = DataConvert.ToString(dr["VipCardNum"], "")
                        };
                        members.Add(info);
                    }
                }
                // The outputs are turned into strings before DataConvert reads them, and a value
                // it cannot read gives 0. Totals are set only after a successful run, because an
                // error has already thrown by this point.
                pageInfo.TotalPages = DataConvert.ToInt32(arr[arr.Length - 2].Value.ToString(), 0);
                pageInfo.TotalRows = DataConvert.ToInt32(arr[arr.Length - 3].Value.ToString(), 0);
            }
            return members;
        }
    }
}
