/*
 * Computes loyalty points for the lines of an order from the company's rules in Member_PointRule
 * and records one consumption-detail row per line. GetOrderPoint1 serves a known member and
 * GetOrderPoint a guest stored with MemberId 0 and SNCode kept. Both load the company's rules once
 * and pick a rule per line by root category, falling back to the CateId 0 rule. They store each
 * line's points and return their sum. The caller's details array is replaced through its ref
 * parameter, and lines carry a Point value when the company has any rule.
 */
using Newtonsoft.Json.Linq;
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace CydeDex.DAL
{
	public class MemberPointRule : BaseDAL<MemberPointRuleInfo>
	{
		/// <summary>
		/// Points the base data-access class at the Member_PointRule table keyed by Id.
		/// </summary>
		public MemberPointRule()
		{
			this._tableName = "Member_PointRule";
			this._primaryKey = "Id";
		}

		/// <summary>
		/// Maps one rule row to a MemberPointRuleInfo; PointsGiveUpperLimit read here is the
		/// per-line cap the point methods apply when it is positive.
		/// </summary>
		protected override MemberPointRuleInfo DataReaderToEntity(SqlDataReader dr)
		{
			MemberPointRuleInfo info = new MemberPointRuleInfo
			{
				Id = DataConvert.ToInt32(dr["Id"], 0),
				DateAdded = DataConvert.ToDateTime(dr["DateAdded"]),
				CompanyCode = DataConvert.ToString(dr["CompanyCode"], ""),
				PointsGive = DataConvert.ToInt32(dr["PointsGive"], 0),
				ReachMoney = DataConvert.ToDecimal(dr["ReachMoney"], 0),
				CateId = DataConvert.ToInt32(dr["CateId"], 0),
				CateName = DataConvert.ToString(dr["CateName"], ""),
				Cates = DataConvert.ToString(dr["Cates"], ""),
				Remark = DataConvert.ToString(dr["Remark"], ""),
                PointsGiveUpperLimit= DataConvert.ToInt32(dr["PointsGiveUpperLimit"],0),
            };
			return info;
		}

        /// <summary>
        /// 根据会员ID获取
        /// </summary>
		public int GetOrderPoint1(string comcode, string orderCode,int memId,ref JArray details)
		{
			int point = 0;
			SearchCondition condition = new SearchCondition();
			condition.AddCondition("CompanyCode", comcode, OperateType.Equal);
			// An empty rule list sends every line to the branch below, where lines are recorded
			// with zero points.
			List<MemberPointRuleInfo> list = DALFactory<MemberPointRule>.Instance.List(condition.ConditionStr);
			JArray newdt = new JArray();
			if (list.Count > 0)
			{
                foreach (JObject product in details)
                {
                    MemberPointRuleInfo rule = null;
                    int linePoint = 0;
                    int rootCateId = product.GetValueExt("RootCateId", 0);
                    // A rule for the line's root category wins over the default; if several rules
                    // share that CateId, Find takes the first in list order, and a line without
                    // RootCateId reads as 0 and so matches the default rule directly.
                    MemberPointRuleInfo cateRule = list.Find(ti => ti.CateId== rootCateId);
                    if (cateRule != null)
                    {
                        rule = cateRule;
                    }
                    else
                    {
                        // CateId 0 marks the company-wide default rule; with neither match the
                        // line earns nothing.
                        MemberPointRuleInfo defaultRule = list.FirstOrDefault(ti => ti.CateId == 0);
                        if (defaultRule != null)
                        {
                            rule = defaultRule;
                        }
                    }
                    if (rule != null)
                    {
                        // Line amount is ProPrice1 times ProCount; a missing value reads as 0 and
                        // makes the amount 0.
                        decimal price = product.GetValueExt("ProPrice1",0m) * product.GetValueExt("ProCount", 0);
                        // A line below the threshold keeps linePoint 0 but is still recorded.
                        if (price >= rule.ReachMoney)
                        {
                            // Points are granted per whole multiple of ReachMoney, the int cast
                            // truncating the quotient. Example: price 25.5 and count 4 give 102;
                            // with ReachMoney 50 the quotient 2.04 becomes 2, PointsGive 3 yields
                            // 6, and a PointsGiveUpperLimit of 5 cuts that to 5.
                            linePoint = (int)(price / rule.ReachMoney) * rule.PointsGive;
                            // An upper limit of 0 or less means no cap, as for guests.
                            if (rule.PointsGiveUpperLimit > 0 && linePoint > rule.PointsGiveUpperLimit)
                            {
                                linePoint = rule.PointsGiveUpperLimit;
                            }
                        }
                    }
                    // ProPrice1 is stored in both ProPrice and ProPrice1; SNCode is not set here,
                    // unlike the guest variant.
                    MemberConsumeDetailInfo model = new MemberConsumeDetailInfo
                    {
                        DateAdded = DateTime.Now,
                        CompanyCode = comcode,
                        OrderCode = orderCode,
                        Brand = product.GetValueExt("Brand", "", true, "", ""),
                        CategoryId = product.GetValueExt("CategoryId", 0),
                        MemberId = memId,
                        CategoryName = product.GetValueExt("CategoryName", "", true, "", ""),
                        RootCateId = product.GetValueExt("RootCateId", 0),
                        ProPrice = product.GetValueExt("ProPrice1", 0m),
                        ProPoints = linePoint,
                        Status = 2,
                        ProCount = product.GetValueExt("ProCount", 0),
                        ProId = product.GetValueExt("ProId", 0),
                        ProName = product.GetValueExt<string>("ProName", null),
                        ProPrice1 = product.GetValueExt("ProPrice1", 0m)
                    };
                   
                    // One insert per line inside the loop, so an order of N lines writes N rows
                    // before the method returns.
                    DALFactory<MemberConsumeDetail>.Instance.Insert(model, null);
                    point += linePoint;
                    // Writes the line's points onto the line object so the caller sees them in the
                    // returned details.
                    product.SetProperty("Point", linePoint);
                    newdt.Add(product);
                }
            
			}else
			{
                // No rules for the company: lines are recorded with ProPoints 0 and get no Point
                // property.
                foreach (JObject product in details)
                {
                    MemberConsumeDetailInfo model = new MemberConsumeDetailInfo
                    {
                        DateAdded = DateTime.Now,
                        CompanyCode = comcode,
                        OrderCode = orderCode,
                        Brand = product.GetValueExt("Brand", "", true, "", ""),
                        CategoryId = product.GetValueExt("CategoryId", 0),
                        MemberId = memId,
                        CategoryName = product.GetValueExt("CategoryName", "", true, "", ""),
                        RootCateId = product.GetValueExt("RootCateId", 0),
                        ProPrice = product.GetValueExt("ProPrice1", 0m),
                        ProPoints = 0,
                        Status = 2,
                        ProCount = product.GetValueExt("ProCount", 0),
                        ProId = product.GetValueExt("ProId", 0),
                        ProName = product.GetValueExt<string>("ProName", null),
                        ProPrice1 = product.GetValueExt("ProPrice1", 0m)
                    };
                    DALFactory<MemberConsumeDetail>.Instance.Insert(model, null);
                    newdt.Add(product);
                }
            }
            // Replaces the caller's array through the ref parameter, with lines in their original
            // order.
            details = newdt;

            // Sum of the per-line points after each line's cap, so the cap limits lines, not the
            // order total.
            return point;
		}

        /// <summary>
        /// 游客
        /// </summary>
        public int GetOrderPoint(string comcode, string orderCode, ref JArray details)
        {
            int point = 0;
            SearchCondition condition = new SearchCondition();
            condition.AddCondition("CompanyCode", comcode, OperateType.Equal);
            List<MemberPointRuleInfo> list = DALFactory<MemberPointRule>.Instance.List(condition.ConditionStr);
            JArray newdt = new JArray();
            if (list.Count > 0)
            {
                foreach (JObject product in details)
                {
                    MemberPointRuleInfo rule = null;
                    int linePoint = 0;

                    int rootCateId = product.GetValueExt("RootCateId", 0);
                    MemberPointRuleInfo cateRule = list.Find(ti => ti.CateId == rootCateId);
                    if (cateRule != null)
                    {
                        rule = cateRule;
                    }
                    else
                    {
                        MemberPointRuleInfo defaultRule = list.FirstOrDefault(ti => ti.CateId == 0);
                        if (defaultRule != null)
                        {
                            rule = defaultRule;
                        }
                    }
                    if (rule != null)
                    {
                        decimal price = product.GetValueExt("ProPrice1", 0m) * product.GetValueExt("ProCount", 0);
                        if (price >= rule.ReachMoney)
                        {
                            linePoint = (int)(price / rule.ReachMoney) * rule.PointsGive;
                            // The cap is applied per line, before the amount is added to point.
                            if (rule.PointsGiveUpperLimit > 0 && linePoint > rule.PointsGiveUpperLimit)
                            {
                                linePoint = rule.PointsGiveUpperLimit;
                            }
                        }
                    }
                    // MemberId 0 marks a row with no member; SNCode comes from the line, or null
                    // when the line has none.
                    MemberConsumeDetailInfo model = new MemberConsumeDetailInfo
                    {
                        DateAdded = DateTime.Now,
                        CompanyCode = comcode,
                        OrderCode = orderCode,
                        Brand = product.GetValueExt("Brand", "", true, "", ""),
                        CategoryId = product.GetValueExt("CategoryId", 0),
                        MemberId = 0,
                        CategoryName = product.GetValueExt("CategoryName", "", true, "", ""),
                        RootCateId = product.GetValueExt("RootCateId", 0),
                        ProPrice = product.GetValueExt("ProPrice1", 0m),
                        ProPoints = linePoint,
                        Status = 2,
                        ProCount = product.GetValueExt("ProCount", 0),
                        ProId = product.GetValueExt("ProId", 0),
                        ProName = product.GetValueExt<string>("ProName", null),
                        ProPrice1 = product.GetValueExt("ProPrice1", 0m),
                        SNCode = product.GetValueExt<string>("SNCode", null)
                    };
                    DALFactory<MemberConsumeDetail>.Instance.Insert(model, null);
                    point += linePoint;
                   
                    product.SetProperty("Point", linePoint);
                    newdt.Add(product);
                }
            }
            else
            {
                // Without rules the guest lines are stored with zero points and passed on without
                // a Point value.
                foreach (JObject product in details)
                {
                    MemberConsumeDetailInfo model = new MemberConsumeDetailInfo
                    {
                        DateAdded = DateTime.Now,
                        CompanyCode = comcode,
                        OrderCode = orderCode,
                        Brand = product.GetValueExt("Brand", "", true, "", ""),
                        CategoryId = product.GetValueExt("CategoryId", 0),
                        MemberId = 0,
                        CategoryName = product.GetValueExt("CategoryName", "", true, "", ""),
                        RootCateId = product.GetValueExt("RootCateId", 0),
                        ProPrice = product.GetValueExt("ProPrice1", 0m),
                        ProPoints = 0,
                        Status = 2,
                        ProCount = product.GetValueExt("ProCount", 0),
                        ProId = product.GetValueExt("ProId", 0),
                        ProName = product.GetValueExt<string>("ProName", null),
                        ProPrice1 = product.GetValueExt("ProPrice1", 0m),
                        SNCode = product.GetValueExt<string>("SNCode", null)
                    };
                    DALFactory<MemberConsumeDetail>.Instance.Insert(model, null);
                    newdt.Add(product);
                }
            }
            details = newdt;

            return point;
        }
    }
}
