/*
 * Reads a member's card vouchers and discount rules from stored procedures and shapes them into
 * JSON arrays. Each query method passes the company code and a member id or OpenId. It reads the
 * @msg output parameter after execution, throws MyException when @msg is non-empty, then converts
 * the first result table row by row. Money amounts arrive in hundredths and are divided by 100.
 * The class also maps WX_FansCard rows to WXCardsInfo for the base data-access methods.
 */
using Newtonsoft.Json.Linq;
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace CydeDex.DAL
{
	public class WXCards : BaseDAL<WXCardsInfo>
	{
		public WXCards()
		{
			this._tableName = "WX_FansCard";
			this._primaryKey = "Id";
			this._sortField = "DateAdded";
			this._isDesc = true;
		}

		/// <summary>
		/// Values are parsed with int.Parse and DateTime.Parse instead of DataConvert, so a NULL Id
		/// or DateAdded, read as an empty string, raises an exception rather than yielding a
		/// default.
		/// </summary>
		protected override WXCardsInfo DataReaderToEntity(SqlDataReader dr)
		{
			WXCardsInfo entity = new WXCardsInfo();
			entity.Id = int.Parse(dr["Id"].ToString());
			entity.CardId = dr["CardId"].ToString();
			entity.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
			entity.UserCardCode = dr["UserCardCode"].ToString();
			return entity;
		}

        /// <summary>
        /// Returns the member's coupons, each listing in RootCateId the root categories it applies
        /// to; a lone 0 is written when a type 1 or 3 coupon has no use limits.
        /// </summary>
        public JArray GetCoupon(string comCode, int memberId)
        {
            JArray data = new JArray();
            SqlParameter[] paras = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
                new SqlParameter("@MemberId",memberId),
                new SqlParameter
                {
                    ParameterName="@msg", SqlDbType=SqlDbType.VarChar,Size=200,Direction=ParameterDirection.Output
                }
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetCouponByMemberId", paras))
            {
                // The output parameter is filled only after execution; an unset @msg comes back as
                // DBNull, whose ToString is empty, so no exception follows.
                string msg = paras[paras.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                if (ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            int type = DataConvert.ToInt32(row["Type"], 0);
                            JArray cates = new JArray();
                            // Types 1 and 3 hold UseLimit as a JSON array of objects and
                            // contribute each object's Id, with an empty string or array giving
                            // [0]; type 2 holds one category id directly; any other type leaves
                            // RootCateId empty.
                            if (type == 1 || type == 3)
                            {

                                JArray jcates = row["UseLimit"].ToString() == "" ? new JArray() : JArray.Parse(row["UseLimit"].ToString());
                                if (jcates.Count > 0)
                                {
                                    foreach (JObject cate in jcates)
                                    {
                                        cates.Add(cate.GetValueExt("Id", 0));
                                    }
                                }
                                else {
                                    cates.Add(0);
                                }
                            }
                            else if (type == 2) {
                                cates.Add(DataConvert.ToInt32(row["UseLimit"], 0));
                            }
                            // LeastCost and ReduceCost are divided by 100, so a stored 1500
                            // becomes 15, and an empty value becomes 0; dates are cut to
                            // yyyy-MM-dd.
                            data.Add(new JObject {
                                {"Title",row["Title"].ToString()},
                                {"CardId",row["CardId"].ToString()},
                                {"LeastCost",(row["LeastCost"].ToString()==""?0:DataConvert.ToDecimal(row["LeastCost"], 0)/100)},
                                {"ReduceCost",(row["ReduceCost"].ToString()==""?0:DataConvert.ToDecimal(row["ReduceCost"], 0)/100)},
                                {"UserCardCode",row["UserCardCode"].ToString()},
                                {"StartDate",Convert.ToDateTime(row["StartDate"]).ToString("yyyy-MM-dd")},
                                {"EndDate",Convert.ToDateTime(row["EndDate"]).ToString("yyyy-MM-dd")},
                                {"Type",type},
                                {"RootCateId",cates}
                            });
                        }
                    }
                }
                return data;
            }
        }
        /// <summary>
        /// Merges the DiscountRules JSON arrays of all returned rows into one list with a single
        /// entry per CateId, keeping the lowest Discount value.
        /// </summary>
        public JArray GetDiscount(string comCode, int memberId)
        {
            JArray data = new JArray();
            SqlParameter[] paras = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
                new SqlParameter("@MemberId",memberId),
                new SqlParameter
                {
                    ParameterName="@msg", SqlDbType=SqlDbType.VarChar,Size=200,Direction=ParameterDirection.Output
                }
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetDiscountByMemberId", paras))
            {
                string msg = paras[paras.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                if (ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            JArray discounts = JArray.Parse(row["DiscountRules"].ToString());
                            if (discounts.Count > 0) {
                                foreach (JObject discount in discounts) {
                                    // Finds the entry already kept for this CateId; a rule without
                                    // CateId counts as CateId 0.
                                    JObject jo = data.FirstOrDefault(ti => ti.Value<int>("CateId") == discount.GetValueExt("CateId", 0)) as JObject;
                                    if (jo == null)
                                    {
                                        data.Add(discount);
                                    }
                                    else {
                                        // A lower Discount replaces the kept entry and moves to
                                        // the end of the list; on equal values the earlier one
                                        // stays. Example: CateId 5 with 0.9 from one row and 0.8
                                        // from another keeps 0.8.
                                        if (jo.GetValueExt("Discount", 0m) > discount.GetValueExt("Discount", 0m)) {
                                            data.Remove(jo);
                                            data.Add(discount);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return data;
            }
        }
        /// <summary>
        /// Looks up coupons by OpenId instead of member id and returns a flatter shape: ReduceCost
        /// divided by 100, ExpireDate and CardType as raw strings, and no category limits.
        /// </summary>
        public JArray GetCouponByOpenId(string comCode, string openId)
        {
            JArray data = new JArray();
            SqlParameter[] paras = new SqlParameter[] {
                new SqlParameter("@CompanyCode",comCode),
                new SqlParameter("@OpenId",openId),
                new SqlParameter
                {
                    ParameterName="@msg", SqlDbType=SqlDbType.VarChar,Size=200,Direction=ParameterDirection.Output
                }
            };
            using (DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetCouponByOpenId", paras))
            {
                string msg = paras[paras.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new MyException(msg);
                }
                if (ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            JObject jo = new JObject {
								{"Title",row["Title"].ToString()},
                                {"CardId",row["CardId"].ToString()},
                                {"ReduceCost",DataConvert.ToDecimal(row["ReduceCost"],0)/100},
                                {"UserCardCode",row["UserCardCode"].ToString()},
                                {"ExpireDate",row["ExpireDate"].ToString()},
                                {"CardType",row["CardType"].ToString()}
                            };
                            data.Add(jo);
                        }
                    }
                }
                return data;
            }
        }
    }
}
