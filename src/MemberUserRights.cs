/*
 * Gives data access to a member's per-service rights rows and runs three workflows around them.
 * RightExchange and RightsBagReturn pass their arguments to stored procedures and take the outcome
 * from the trailing @msg output parameter. RightsBagBuy works inside one transaction. It loads the
 * bag definition by ProId and inserts the member's bag row. It then inserts one rights row per
 * service item and one voucher row per voucher unit, all sharing one BagUid and expiry rule. It
 * commits only after every insert succeeds.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
    /// 会员权益数据访问层
    /// <remarks>
    /// 重载DataReaderToEntity.
    /// </remarks>
    /// </summary>
    public class MemberUserRights : BaseDAL<MemberUserRightsInfo>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MemberUserRights()
        {
            // Rows sort by DateAdded, newest first, through the inherited settings.
            _tableName = "Member_UserRights";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
        }

        #region 重载父类DataReaderToEntity方法 

        /// <summary>
        /// Fills one MemberUserRightsInfo from the current reader row, reading each column by name.
        /// </summary>
        protected override MemberUserRightsInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberUserRightsInfo m = new MemberUserRightsInfo();
            m.Id = DataConvert.ToInt32(dr["Id"], 0);
            m.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            m.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            m.BagId = DataConvert.ToInt32(dr["BagId"], 0);
            m.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            // RestCount and TotalCount both start at the service's ProCount when RightsBagBuy
            // creates the row.
            m.RestCount = DataConvert.ToInt32(dr["RestCount"], 0);
            m.TotalCount = DataConvert.ToInt32(dr["TotalCount"], 0);
            m.ProId = DataConvert.ToInt32(dr["ProId"], 0);
            m.ProName = DataConvert.ToString(dr["ProName"], "");
            // ExpireDate is read with DataConvert.ToDateTime, which is called here without a
            // default argument.
            m.ExpireDate = DataConvert.ToDateTime(dr["ExpireDate"]);
            m.SourceOrder = DataConvert.ToString(dr["SourceOrder"], "");
            m.BagUid = DataConvert.ToString(dr["BagUid"], "");
            return m;
        }
        #endregion

        /// <summary>
        /// 服务兑换
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="bagId"></param>
        /// <param name="proId"></param>
        /// <param name="count"></param>
        /// <param name="bagUid"></param>
        /// <param name="order"></param>
        /// <param name="details"></param>
        /// <param name="remark"></param>
        /// <param name="userIdAdded"></param>
        /// <param name="userNameAdded"></param>
        /// <param name="branchId"></param>
        /// <param name="branchName"></param>
        /// <param name="comCode"></param>
        /// <param name="errMsg"></param>
        public void RightExchange(int memberId, int bagId, int proId, int count, string bagUid, string order, string details, string remark,
            int userIdAdded, string userNameAdded, int branchId, string branchName, string comCode, out string errMsg)
        {
            // @msg must stay the last element, because the result is read from prams[prams.Length
            // - 1] after execution.
            SqlParameter[] prams = new SqlParameter[]{
                    new SqlParameter("@MemberId",memberId),
                    new SqlParameter("@BagId",bagId),
                    new SqlParameter("@ProId",proId),
                    new SqlParameter("@BagUid",bagUid),
                    new SqlParameter("@ExchangeCount",count),
                    new SqlParameter("@ExchangeOrder",order),
                    new SqlParameter("@OrderDetails",details),
                    new SqlParameter("@CompanyCode",comCode),
                    new SqlParameter("@Remark",remark),
                    new SqlParameter("@UserIdAdded",userIdAdded),
                    new SqlParameter("@UserNameAdded",userNameAdded),
                    new SqlParameter("@BranchId",branchId),
                    new SqlParameter("@BranchName",branchName),
                    new SqlParameter("@msg",SqlDbType.VarChar,200){Direction=ParameterDirection.Output}
                };
            // The returned DataSet is only disposed. The procedure's outcome comes from the output
            // parameter, which is readable once execution has finished.
            using (SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_RightExchange", prams))
            {
                // Whatever text the procedure puts in @msg is handed back through errMsg. This
                // method does not throw on it, so the caller must inspect errMsg.
                string msg = prams[prams.Length - 1].Value.ToString();
                errMsg = msg; 
            }
        }

        /// <summary>
        /// 发放权益礼包
        /// </summary>
        /// <param name="proId"></param>
        /// <param name="memberId"></param>
        /// <param name="source"></param>
        /// <param name="orderCode"></param>
        public void RightsBagBuy(int proId, int memberId, int source, string orderCode, int shopId = 0, string shopName = "")
        {
            // A single transaction covers the bag lookup and every insert below, so a failure at
            // any step undoes all of them.
            SqlTransaction trans = CreateTransaction();
            try
            {
                #region MyRegion
                // A GUID with its hyphens removed gives 32 hex characters. It is stored on the bag
                // row and on every rights and voucher row of this grant as BagUid, which ties them
                // together.
                string bagUid = Guid.NewGuid().ToString().Replace("-", "");
                //1.添加用户权益礼包
                SearchCondition conn = new SearchCondition();
                conn.AddCondition("ProId", proId.ToString(), OperateType.Integer);
                // The lookup runs on the same transaction, so it reads consistently with the
                // inserts that follow.
                MemberRightsBagInfo model = DALFactory<MemberRightsBag>.Instance.FindByCondition(conn.ConditionStr, trans);
                if (model != null)
                {
                    Log.Info(GetType(), "发放权益，实体：" + Newtonsoft.Json.JsonConvert.SerializeObject(model));
                    MemberUserRightsBagsInfo bagModel = new MemberUserRightsBagsInfo();
                    bagModel.DateAdded = DateTime.Now;
                    bagModel.BagId = model.Id;
                    bagModel.CompanyCode = model.CompanyCode;
                    bagModel.MemberId = memberId;
                    bagModel.BagName = model.Name;
                    bagModel.Source = source;
                    // Every row of this grant gets the same rule of now plus ValidDate months.
                    // With ValidDate 6, a grant made in January expires in July.
                    bagModel.ExpireDate = DateTime.Now.AddMonths(model.ValidDate);
                    bagModel.SourceOrder = orderCode;
                    bagModel.BagUid = bagUid;
                    bagModel.ShopId = shopId;
                    bagModel.ShopName = shopName;
                    // The member's bag row is inserted first, before any service or voucher rows.
                    DALFactory<MemberUserRightsBags>.Instance.Insert(bagModel, trans);

                    //2.根据礼包服务项目，添加会员服务
                    var services = Newtonsoft.Json.Linq.JArray.Parse(model.Services);
                    // Each element of Services is treated as a JObject with ProId, ProName and
                    // ProCount.
                    if (services.Count > 0)
                    {
                        foreach (Newtonsoft.Json.Linq.JObject jo in services)
                        {
                            MemberUserRightsInfo rights = new MemberUserRightsInfo()
                            {
                                BagId = model.Id,
                                CompanyCode = model.CompanyCode,
                            };
                            rights.DateAdded = DateTime.Now;
                            // Both counters start equal. For example, ProCount 5 gives TotalCount
                            // 5 and RestCount 5.
                            rights.TotalCount = jo.GetValueExt("ProCount", 0);
                            rights.RestCount = jo.GetValueExt("ProCount", 0);
                            rights.MemberId = memberId;
                            rights.ProId = jo.GetValueExt("ProId", 0);
                            rights.ProName = jo.GetValueExt<string>("ProName");
                            rights.ExpireDate = DateTime.Now.AddMonths(model.ValidDate);
                            rights.SourceOrder = orderCode;
                            rights.BagUid = bagUid;
                            DALFactory<MemberUserRights>.Instance.Insert(rights, trans);
                        }
                    }
                    else
                    {
                        // An empty result is accepted when the stored text is two characters or
                        // fewer, such as "[]". Longer text that parses to no items throws, which
                        // rolls back the whole grant.
                        if (model.Services.Length > 2)
                        {
                            throw new Exception("json反序列化失败，参数：" + model.Services);
                        }
                    }

                    //3.根据礼包代金券项目，添加会员代金券
                    var vouchers = Newtonsoft.Json.Linq.JArray.Parse(model.Vouchers);
                    // Each voucher element carries an Id, a FaceValue and a Count.
                    if (vouchers.Count > 0)
                    {
                        foreach (Newtonsoft.Json.Linq.JObject jo in vouchers)
                        {
                            // A Count of zero, a negative Count or a missing Count inserts nothing
                            // for that element.
                            int count = jo.GetValueExt("Count", 0);
                            if (count > 0)
                            {
                                // Each unit becomes its own voucher row, so a Count of 3 inserts
                                // three vouchers, each with its own VoucherNum.
                                for (int i = 0; i < count; i++)
                                {
                                    MemberUserVouchersInfo upInfo = new MemberUserVouchersInfo()
                                    {
                                        BagId = model.Id,
                                        BagName = model.Name,
                                        CompanyCode = model.CompanyCode
                                    };
                                    upInfo.DateAdded = DateTime.Now;
                                    upInfo.MemberId = memberId;
                                    upInfo.SendType = 2;
                                    upInfo.Status = 1;
                                    upInfo.VoucherId = jo.GetValueExt("Id", 0);
                                    // The display name joins the bag name, a hyphen, the FaceValue
                                    // text and a fixed suffix.
                                    upInfo.VoucherName = model.Name + "-" + jo.GetValueExt("FaceValue", "", false) + "元代金券";
                                    // VoucherNum joins a 5-character random code to a new UUID
                                    // from Commons.
                                    upInfo.VoucherNum = Commons.CreateRandomCode(5) + Commons.NewUUID("");
                                    upInfo.ExpireDate = DateTime.Now.AddMonths(model.ValidDate);
                                    upInfo.SourceOrder = orderCode;
                                    upInfo.BagUid = bagUid;
                                    DALFactory<MemberUserVouchers>.Instance.Insert(upInfo, trans);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (model.Vouchers.Length > 2)
                        {
                            throw new Exception("json反序列化失败，参数：" + model.Vouchers);
                        }
                    }
                    // Commit happens only after the bag row, all rights rows and all voucher rows
                    // have been inserted.
                    trans.Commit();
                }
                else
                {
                    // An unknown ProId is thrown inside the try block, so it also goes through
                    // rollback and error logging.
                    throw new Exception("未找到权益包");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Rollback undoes every insert made so far. The arguments are then logged as JSON
                // together with the exception.
                trans.Rollback();
                var err = new { proId = proId, memberId = memberId, source = source, orderCode = orderCode, shopId = shopId, shopName = shopName };
                Log.Error(GetType(), "发放权益失败，参数：" + Newtonsoft.Json.JsonConvert.SerializeObject(err), ex);
                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // The transaction is disposed on both the success path and the failure path.
                trans.Dispose();
            }
        }

        /// <summary>
        /// 礼包退款
        /// </summary>
        /// <param name="proId"></param>
        /// <param name="memberId"></param>
        /// <param name="count"></param>
        /// <param name="orderCode"></param>
        public void RightsBagReturn(int proId, int memberId, int count, string orderCode)
        {
            // A @msg error and a thrown exception are both logged, then raised to the caller.
            string errMsg = string.Empty;
            try
            {
                // @msg is kept last so the index prams.Length - 1 reads it.
                SqlParameter[] prams = new SqlParameter[]{
                            new SqlParameter("@MemberId",memberId),
                            new SqlParameter("@OrderCode",orderCode),
                            new SqlParameter("@ProId",proId),
                            new SqlParameter("@Count",count),
                            new SqlParameter("@msg",SqlDbType.VarChar,200){Direction=ParameterDirection.Output}
                        };
                using (SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_UserRightsBagReturn", prams))
                {
                    // The output value is read after the procedure has run and the DataSet has
                    // been filled.
                    errMsg = prams[prams.Length - 1].Value.ToString();
                    // A non-empty @msg means the procedure reported a failure. It is logged and
                    // raised as MyException.
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        Log.Error(GetType(), "礼包退货失败,msg=" + errMsg);
                        throw new MyException(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch also receives the MyException thrown just above, so a reported
                // failure is logged here as well before it propagates.
                Log.Error(GetType(), "礼包退货失败", ex);
                throw;
            }
        }
    }
}
