/*
 * Serves the WeChat message-sending layer with data access and upstream calls. It maps
 * WX_MsgSendHistory rows through BaseDAL and runs two stored procedures: one supplies member
 * filter options and the other runs a paged member search. It also wraps the WeChat
 * official-account endpoints for uploading images and materials, creating news and card content,
 * mass sending, and fetching materials. Stored-procedure calls report failure through a trailing
 * @msg output parameter, which becomes a MyException. A successful permanent-material upload also
 * writes a WxMaterial row.
 */
using Newtonsoft.Json.Linq;
using CydeDex.utility;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CydeDex.Model;

namespace CydeDex.DAL
{
    public class MsgSend : BaseDAL<MsgSendHistoryInfo>
    {
        public MsgSend()
        {
            this._tableName = "WX_MsgSendHistory";
            this._primaryKey = "Id";
        }

        /// <summary>
        /// Convert a DataReader to a MsgSendHistoryInfo object
        /// </summary>
        protected override MsgSendHistoryInfo DataReaderToEntity(SqlDataReader dr)
        {
            MsgSendHistoryInfo entity = new MsgSendHistoryInfo();
            entity.Id = DataConvert.ToInt32(dr["Id"], 0);

            entity.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            entity.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            entity.Title = DataConvert.ToString(dr["Title"], "");
            entity.MsgType = DataConvert.ToString(dr["MsgType"], "");
            entity.MediaId = DataConvert.ToString(dr["MediaId"], "");
            entity.Result = DataConvert.ToString(dr["Result"], "");
            entity.SentCount = DataConvert.ToInt32(dr["SentCount"], 0);
            // MsgId is read as a 64-bit value, unlike the 32-bit count columns around it.
            entity.MsgId = DataConvert.ToInt64(dr["MsgId"], 0);
            entity.ErrorCount = DataConvert.ToInt32(dr["ErrorCount"], 0);
            entity.SentContent = DataConvert.ToString(dr["SentContent"], "");
            return entity;
        }

        #region 对外方法

        /// <summary>
        /// Loads one company's member-search filter choices from proc_Mem_SearchCondition and
        /// returns them as Tags, Brands, Levels and RightsBags. Tags, levels and rights bags become
        /// objects with string Id and Name values, while brands become plain strings. When the
        /// procedure returns no tables, all four keys are still set, each holding an empty array.
        /// </summary>
        public JObject SearchCondition(string comCode)
        {
            JObject message = new JObject();
            JArray tagsJArray = new JArray();
            JArray brandsJArray = new JArray();
            JArray levelsJArray = new JArray();
            JArray rightsBagsJArray = new JArray();
            // @msg must stay the last parameter, because it is read back by the index pms.Length -
            // 1 after the call.
            SqlParameter[] pms = new SqlParameter[] {
                new SqlParameter("@CompanyCode", comCode),
                 new SqlParameter("@msg", SqlDbType.VarChar, 200){Direction=ParameterDirection.Output}
            };
            using (var dsResult = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_SearchCondition", pms))
            {
                // Output values are read after ExecuteDataset has filled the dataset. A database
                // NULL in @msg becomes an empty string through ToString, so it counts as success.
                var msg = pms[pms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                else
                {
                    // Result sets are read by position: 0 holds tags, 1 brands, 2 levels and 3
                    // rights bags, so the procedure's SELECT order must match.
                    if (dsResult.Tables.Count > 0)
                    {
                        DataTable tagsDt = dsResult.Tables[0];
                        if (tagsDt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in tagsDt.Rows)
                            {
                                tagsJArray.Add(new JObject(new JProperty("Id", dr["Id"].ToString()), new JProperty("Name", dr["Name"].ToString())));
                            }
                        }
                        DataTable brandsDt = dsResult.Tables[1];
                        if (brandsDt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in brandsDt.Rows)
                            {
                                brandsJArray.Add(dr["Brand"].ToString());
                            }
                        }
                        DataTable levelDt = dsResult.Tables[2];
                        if (levelDt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in levelDt.Rows)
                            {
                                levelsJArray.Add(new JObject(new JProperty("Id", dr["Id"].ToString()), new JProperty("Name", dr["Name"].ToString())));
                            }
                        }
                        DataTable rDt = dsResult.Tables[3];
                        if (rDt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in rDt.Rows)
                            {
                                rightsBagsJArray.Add(new JObject(new JProperty("Id", dr["Id"].ToString()), new JProperty("Name", dr["Name"].ToString())));
                            }
                        }
                    }
                    message.SetProperty("Tags", tagsJArray);
                    message.SetProperty("Brands", brandsJArray);
                    message.SetProperty("Levels", levelsJArray);
                    message.SetProperty("RightsBags", rightsBagsJArray);
                }
            }
            return message;
        }
        /// <summary>
        /// Runs proc_Mem_MemberSearch with filters read from jsonPara and returns the paging
        /// figures plus a Data array of matching members. Absent keys take the defaults shown: 0
        /// for most numbers, -1 for Gender and both order-count bounds, empty strings for text and
        /// dates, and page 1 with 15 rows. For example, {"Tags":"3","PageIndex":2} asks for page 2
        /// of 15 rows with the tag filter "3" and every other filter at its default.
        /// </summary>
        public JObject MemberSearch(string comCode, JObject jsonPara)
        {
            JObject message = new JObject();
            string tags = jsonPara.GetValueExt("Tags", "", false, true);
            string favors = jsonPara.GetValueExt("Favors", "", false, true);
            string levels = jsonPara.GetValueExt("Levels", "", false, true);
            string telPhones = jsonPara.GetValueExt("TelPhones", "", false, true);
            decimal moneyBegin = jsonPara.GetValueExt<decimal>("MoneyBegin", 0, false);
            decimal moneyEnd = jsonPara.GetValueExt<decimal>("MoneyEnd", 0, false);

            int joinDaysBegin = jsonPara.GetValueExt<int>("JoinDaysBegin", 0, false);
            int joinDaysEnd = jsonPara.GetValueExt<int>("JoinDaysEnd", 0, false);
            int branchId = jsonPara.GetValueExt<int>("BranchId", 0, false);
            int salerId = jsonPara.GetValueExt<int>("SalerId", 0, false);
            int birthdayBegin = jsonPara.GetValueExt<int>("BirthdayBegin", 0, false);
            int birthdayEnd = jsonPara.GetValueExt<int>("BirthdayEnd", 0, false);
            string bagIds = jsonPara.GetValueExt<string>("BagIds", "", false);
            int gender = jsonPara.GetValueExt<int>("Gender", -1, false);
            int orderCountBegin = jsonPara.GetValueExt<int>("OrderCountBegin", -1, false);
            int orderCountEnd = jsonPara.GetValueExt<int>("OrderCountEnd", -1, false);
            string lastConsumerDateBegin = jsonPara.GetValueExt<string>("LastConsumerDateBegin", "", false);
            string lastConsumerDateEnd = jsonPara.GetValueExt<string>("LastConsumerDateEnd", "", false);
            int fansType = jsonPara.GetValueExt<int>("FansType", 0, false);
            string subscribeDateBegin = jsonPara.GetValueExt<string>("SubscribeDateBegin", "", false);
            string subscribeDateEnd = jsonPara.GetValueExt<string>("SubscribeDateEnd", "", false);
            int pageIndex = jsonPara.GetValueExt<int>("PageIndex", 1, false);
            int pageSize = jsonPara.GetValueExt<int>("PageSize", 15, false);
            int totalPages = 0;//总页数
            int totalRows = 0;//总记录数
            JArray dataJArray = new JArray();
            // The last three parameters are outputs read by position: TotalPages at Length - 3,
            // TotalRows at Length - 2 and @msg at Length - 1. Any new input parameter must
            // therefore go before them.
            SqlParameter[] pms = new SqlParameter[] {
                new SqlParameter("@CompanyCode", comCode),
                 new SqlParameter("@Tags", tags),
                  new SqlParameter("@Favors", favors),
                  new SqlParameter("@Levels", levels),
                   new SqlParameter("@TelPhones", telPhones),
                    new SqlParameter("@MoneyBegin", moneyBegin),
                     new SqlParameter("@MoneyEnd", moneyEnd),
                      new SqlParameter("@JoinDaysBegin", joinDaysBegin),
                       new SqlParameter("@JoinDaysEnd", joinDaysEnd),
                        new SqlParameter("@BranchId", branchId),
                         new SqlParameter("@SalerId", salerId),
                          new SqlParameter("@BirthdayBegin", birthdayBegin),
                           new SqlParameter("@BirthdayEnd", birthdayEnd),
                            new SqlParameter("@BagIds", bagIds),
                             new SqlParameter("@Gender", gender),
                              new SqlParameter("@OrderCountBegin", orderCountBegin),
                               new SqlParameter("@OrderCountEnd", orderCountEnd),
                                new SqlParameter("@LastConsumerDateBegin", lastConsumerDateBegin),
                                 new SqlParameter("@LastConsumerDateEnd", lastConsumerDateEnd),
                                  new SqlParameter("@FansType", fansType),
                                   new SqlParameter("@SubscribeDateBegin", subscribeDateBegin),
                                    new SqlParameter("@SubscribeDateEnd", subscribeDateEnd),
                                    new SqlParameter("@PageIndex", pageIndex),
                                    new SqlParameter("@PageSize", pageSize),
                                    new SqlParameter("@TotalPages",SqlDbType.Int,32){Direction= ParameterDirection.Output},
            new SqlParameter("@TotalRows",SqlDbType.Int,32){ Direction= ParameterDirection.Output},
            new SqlParameter("@msg", SqlDbType.VarChar, 200){Direction= ParameterDirection.Output}
            };
            using (var dsResult = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_MemberSearch", pms))
            {
                var msg = pms[pms.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                else
                {
                    // These values are read only when @msg is empty. A NULL page or row count from
                    // the procedure becomes 0 through the fallback.
                    totalPages = DataConvert.ToInt32(pms[pms.Length - 3].Value, 0);
                    totalRows = DataConvert.ToInt32(pms[pms.Length - 2].Value, 0);
                    if (dsResult.Tables.Count > 0)
                    {
                        DataTable dsDt = dsResult.Tables[0];
                        if (dsDt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsDt.Rows)
                            {
                                // Each row is reduced to six string fields. Every value passes
                                // through ToString, so database NULLs appear as empty strings.
                                dataJArray.Add(new JObject(new JProperty("OpenId", dr["OpenId"].ToString()),
                                    new JProperty("Phone", dr["Phone"].ToString()),
                                    new JProperty("RealName", dr["RealName"].ToString()),
                                    new JProperty("NickName", dr["NickName"].ToString()),
                                    new JProperty("ShopName", dr["ShopName"].ToString()),
                                    new JProperty("UserNameAdded", dr["UserNameAdded"].ToString())));
                            }
                        }
                    }
                    // PageIndex and PageSize echo the requested values, not anything the procedure
                    // returned.
                    PageInfo pageInfo = new PageInfo
                    {
                        PageIndex = pageIndex,
                        PageSize = pageSize,
                        TotalPages = totalPages,
                        TotalRows = totalRows
                    };
                    // Serializing PageInfo and parsing it back turns its properties into the
                    // top-level keys of the result, and Data is then added beside them.
                    message = JObject.Parse(JsonConvert.SerializeObject(pageInfo));
                    message.SetProperty("Data", dataJArray);
                    return message;
                }
            }
        }
        /// <summary>
        /// Uploads the file at file_name to the WeChat uploadimg endpoint and returns a JSON
        /// string. On success this is the WeChat response with local_url added, set to local_name,
        /// which is only echoed back. If the response has no url key, the method instead returns
        /// Commons.ShowMessage with a failed status and the errmsg text. Callers therefore receive
        /// one of two shapes and must tell them apart.
        /// </summary>
        public string AddMpImage(string access_token, string file_name, string local_name)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/media/uploadimg?access_token={0}", access_token);
            JObject response = Commons.HttpFilePost(appendUrl, file_name);
            if (!response.ContainsKey("url"))
            {
                return Commons.ShowMessage(StatusEnum.failed, "图片上传失败,error=" + response.GetValueExt("errmsg", "", false, true));//{"errcode":40005,"errmsg":"invalid file type"}
            }
            else
            {
                // JObject.Add throws if the key already exists, so this relies on the response not
                // carrying its own local_url.
                response.Add("local_url", local_name);
                return JsonConvert.SerializeObject(response);
            }
        }
        /// <summary>
        /// Uploads a permanent material of the given type and returns the response as a JSON string
        /// with local_url added. With a null or empty access_token nothing is sent, and the result
        /// is just the local path, e.g. {"local_url":"img/a.jpg"}. A WxMaterial row is stored only
        /// when the response contains media_id. That row holds the media id, the local path and the
        /// response's url, or "" when there is none.
        /// </summary>
        public string AddMpMaterial(string access_token,string type, string file_name, string local_name)
        {
            JObject re;
            if (string.IsNullOrEmpty(access_token))
            {
                JObject obj = new JObject();
                obj.Add("local_url", local_name);
                return JsonConvert.SerializeObject(obj);
            }
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/material/add_material?access_token={0}&type={1}", access_token, type);
            re = Commons.HttpFilePost(appendUrl, file_name);
            // Without media_id the response is returned as received plus local_url, and no
            // database row is written.
            if (!re.ContainsKey("media_id"))
            {
                re.Add("local_url", local_name);
            }
            else
            {
                re.Add("local_url", local_name);
                // The material record is saved on a background task that is waited for, so an
                // insert exception reaches the caller.
                Task task= Task.Run(() =>
                {
                    WxMaterialInfo info = new WxMaterialInfo()
                    {
                        DateAdded =DateTime.Now,
                        MediaId= re.GetValueExt("media_id", "", false, true),
                        LocalUrl=local_name,
                        WxUrl=re.GetValueExt("url", "", false, true)
                    };
                    DALFactory<WxMaterial>.Instance.Insert(info,null);
                });
                // Blocking here means the method returns only after the insert has finished, and
                // re is serialized only after the task's reads of it are done.
                task.GetAwaiter().GetResult();
            }
            return JsonConvert.SerializeObject(re);
        }
        /// <summary>
        /// Posts the caller-built news JSON to add_news and returns the parsed reply unchanged. Any
        /// error fields in it are left for the caller to check.
        /// </summary>
        public JObject AddMpNews(string access_token,string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/material/add_news?access_token={0}", access_token);
            JObject reData = WebApiHelper.Post(appendUrl, data);
            return reData;
        }
        /// <summary>
        /// Uses the same pass-through pattern for card/mpnews/gethtml: data goes out as given, and
        /// the reply comes back without inspection.
        /// </summary>
        public JObject AddMpCard(string access_token, string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/card/mpnews/gethtml?access_token={0}", access_token);
            JObject reData = WebApiHelper.Post(appendUrl, data);
            return reData;
        }
        /// <summary>
        /// SendNewsMsg, SendImageMsg, SendCardMsg and SendTextMsg have identical code posting to
        /// the same mass/send endpoint. The kind of message is set entirely by the JSON the caller
        /// puts in data.
        /// </summary>
        public JObject SendNewsMsg(string access_token,string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/message/mass/send?access_token={0}", access_token);
            JObject re = WebApiHelper.Post(appendUrl, data);
            return re;
        }
        /// <summary>
        /// Behaves the same as SendNewsMsg; only the caller's data differs.
        /// </summary>
        public JObject SendImageMsg(string access_token, string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/message/mass/send?access_token={0}", access_token);
            JObject re = WebApiHelper.Post(appendUrl, data);
            return re;
        }
        /// <summary>
        /// Behaves the same as SendNewsMsg; the card content comes from data.
        /// </summary>
        public JObject SendCardMsg(string access_token, string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/message/mass/send?access_token={0}", access_token);
            JObject re = WebApiHelper.Post(appendUrl, data);
            return re;
        }
        /// <summary>
        /// Behaves the same as SendNewsMsg; the text content comes from data.
        /// </summary>
        public JObject SendTextMsg(string access_token, string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/message/mass/send?access_token={0}", access_token);
            JObject re = WebApiHelper.Post(appendUrl, data);
            return re;
        }
        /// <summary>
        /// Posts the caller's request body to get_material and returns the parsed reply without
        /// checking it.
        /// </summary>
        public JObject GetMpMaterial(string access_token, string data)
        {
            string appendUrl = string.Format("https://api.weixin.qq.com/cgi-bin/material/get_material?access_token={0}", access_token);
            JObject re = WebApiHelper.Post(appendUrl, data);
            return re;
        }
        #endregion
    }
}
