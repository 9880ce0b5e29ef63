/*
 * Maps Member_Level rows to MemberLevelInfo and recalculates a member's automatic tags and level
 * from stored totals. MemberLevelAuto first adds any company auto-tags the member now qualifies
 * for, catching and logging failures in that part. It then picks the highest level whose
 * ReachMoney the member's TotalOrderMoney meets and writes it to the member with an update-history
 * record. Only errors in the level step reach the caller. All data access goes through DALFactory
 * instances of other DAL classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;

namespace CydeDex.DAL
{
	public  class MemberLevel : BaseDAL<MemberLevelInfo>
	{
		public MemberLevel()
		{
			_tableName = "Member_Level";
            _primaryKey = "Id";
		}
        protected override MemberLevelInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberLevelInfo model = new MemberLevelInfo();
            model.Id = DataConvert.ToInt32(dr["Id"], 0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            model.Name = DataConvert.ToString(dr["Name"], "");
            model.Level = DataConvert.ToInt32(dr["Level"], 0);
            model.Remark = DataConvert.ToString(dr["Remark"], "");
            model.ReachMoney = DataConvert.ToDecimal(dr["ReachMoney"], 0);
            return model;
        }
        /// <summary>
        /// Works only from the values already on the passed MemberInfo (CompanyCode, Id,
        /// TotalOrderMoney, TotalOrderCount, LevelId, names); it does not reload the member, so
        /// stale totals give stale results.
        /// </summary>
        public void MemberLevelAuto(MemberInfo member)
        {
            try
            {
                //会员标签设置
                string tags = member.Tags;
                decimal points = member.Points;
                decimal totalMoney = member.TotalOrderMoney;
                int totalCount = member.TotalOrderCount;
                SearchCondition sc = new SearchCondition();
                try
                {
                    // Only tags of the member's company with IsAuto equal to 1 take part in
                    // automatic assignment.
                    sc.AddCondition("CompanyCode", member.CompanyCode, OperateType.Equal);
                    sc.AddCondition("IsAuto", "1", OperateType.Equal);
                    List<MemberTagsInfo> tagList = DALFactory<MemberTag>.Instance.List(sc.ConditionStr);
                    if (tagList != null)
                    {
                        // The member's current tags are loaded once before the loop; tags inserted
                        // during this loop are not added to this list.
                        List<MemberUserTagsInfo> userTags = DALFactory<MemberUserTags>.Instance.List(" WHERE MemberId=" + member.Id);
                        string tagsNew = "";
                        foreach (MemberTagsInfo info in tagList)
                        {
                            bool reached = false;
                            // AutoCondition 1 compares the total order money and AutoCondition 2
                            // the total order count against AutoValue; any other condition value
                            // never matches. For example, with AutoCondition 1, AutoValue 500 and
                            // TotalOrderMoney 620, the tag is reached.
                            if (info.AutoCondition == 1 && totalMoney >= info.AutoValue)
                            {
                                tagsNew += info.Name + ",";
                                reached = true;
                            }
                            else if (info.AutoCondition == 2 && totalCount >= info.AutoValue)
                            {
                                tagsNew += info.Name + ",";
                                reached = true;
                            }
                            // A reached tag is inserted only when the member does not have it yet.
                            if (reached && !string.IsNullOrEmpty(tagsNew) && !userTags.Exists(t => t.TagId == info.Id))
                            {
                                MemberUserTagsInfo tag = new MemberUserTagsInfo() { CompanyCode = info.CompanyCode, MemberId = member.Id, TagColor = info.Color, TagId = info.Id, TagName = info.Name, DateAdded = DateTime.Now };
                                DALFactory<MemberUserTags>.Instance.Insert(tag, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A tag failure is logged with the member's id and names and then swallowed,
                    // so the level step below still runs.
                    string msg = "会员[" + member.Id.ToString() + "][" + member.NickName + "," + member.RealName + "]自动标签设置失败，" + ex.Message;
                    Log.Error(this.GetType(), msg);
                }
                //会员等级设置
                MemberLevelInfo levelChange = null;
                int levelId = 0;
                sc = new SearchCondition();
                sc.AddCondition("CompanyCode", member.CompanyCode, OperateType.Equal);
                // Only levels of the member's company are considered.
                List<MemberLevelInfo> levelList = DALFactory<MemberLevel>.Instance.List(sc.ConditionStr);
                if (levelList.Count > 0)
                {
                    // Keeps levels whose ReachMoney is at or below TotalOrderMoney and takes the
                    // one with the highest ReachMoney. For example, with levels at 0, 1000 and
                    // 5000 and a total of 3200, the 1000 level is chosen. OrderByDescending is
                    // stable, so among equal ReachMoney values the first in list order wins.
                    List<MemberLevelInfo> lst = levelList.Where(ti => ti.ReachMoney <= totalMoney).OrderByDescending(ti => ti.ReachMoney).ToList();
                    if (lst.Count() > 0)
                    {
                        levelChange = lst[0];
                        levelId = levelChange.Id;
                    }
                    // No write happens when no level qualifies (levelId stays 0) or when the
                    // chosen level is already the member's LevelId. Any other difference, in
                    // either direction, is written.
                    if (levelId != 0 && levelId != member.LevelId)
                    {
                        JObject jobj = new JObject();
                        jobj.Add("LevelId", levelId);
                        jobj.Add("LevelName", levelChange.Name);
                        sc = new SearchCondition();
                        sc.AddCondition("Id", member.Id.ToString(), OperateType.Equal);
                        // Updates only LevelId and LevelName on the Member row whose Id matches,
                        // passing the two fields as a JSON object.
                        DALFactory<Member>.Instance.UpdateByCondition(jobj.ToString(), sc.ConditionStr, null);

                        // UserIdAdded 0 and an empty UserNameAdded mark this history entry as made
                        // by the automatic process rather than by an operator.
                        MemberUpdateHistoryInfo history = new MemberUpdateHistoryInfo()
                        {
                            MemberId = member.Id,
                            CompanyCode = member.CompanyCode,
                            DateAdded = DateTime.Now,
                            UserIdAdded = 0,
                            UserNameAdded = "",
                            UpdateContent = "自动升级为" + levelChange.Name + "成功"
                        };
                        DALFactory<MemberUpdateHistory>.Instance.Insert(history, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the level lookup, member update or history insert are rethrown to
                // the caller.
                throw ex;
            }
        }
    }
}
