/*
 * Reads instant-message records and chat statistics from the Member_ImMsgRecord table and three
 * stored procedures, and shapes the rows into JSON for callers. The constructor gives the
 * inherited base data-access class its table, key and sort settings, and DataReaderToEntity maps
 * one reader row to an ImMsgRecordInfo. Each query method builds a SqlParameter array ending in an
 * @msg output, runs a stored procedure through SqlHelper.ExecuteDataset, and throws MyException
 * when @msg comes back non-empty. It then turns the rows of the first result table into a JArray.
 * The two paged methods serialize a PageInfo and attach the rows under "Data".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
	public class ImMsgRecord : BaseDAL<ImMsgRecordInfo>
	{
		/// <summary>
		/// Records are sorted on DateAdded in descending order, so the newest come first.
		/// </summary>
		public ImMsgRecord()
		{
			this._tableName = "Member_ImMsgRecord";
			this._primaryKey = "Id";
			this._sortField = "DateAdded";
			this._isDesc = true;
		}

		/// <summary>
		/// Each column is read with a fallback passed to DataConvert: 0 for numeric columns and an
		/// empty string for text columns.
		/// </summary>
		protected override ImMsgRecordInfo DataReaderToEntity(SqlDataReader dr)
		{
			return new ImMsgRecordInfo
			{
				Id = DataConvert.ToInt32(dr["Id"], 0),
				DateAdded = DataConvert.ToDateTime(dr["DateAdded"].ToString()),
				CompanyCode = DataConvert.ToString(dr["CompanyCode"].ToString(), ""),
				fromUserId = DataConvert.ToString(dr["fromUserId"], ""),
				toUserId = DataConvert.ToString(dr["toUserId"], ""),
				msgUID = DataConvert.ToString(dr["msgUID"], ""),
				objectName = DataConvert.ToString(dr["objectName"], ""),
				content = DataConvert.ToString(dr["content"], ""),
				channelType = DataConvert.ToString(dr["channelType"], ""),
				sensitiveType = DataConvert.ToString(dr["sensitiveType"], ""),
				source = DataConvert.ToInt32(dr["source"], 0),
				msgTimestamp = DataConvert.ToInt64(dr["msgTimestamp"], 0),
				FromId = DataConvert.ToString(dr["FromId"], ""),
				ToId = DataConvert.ToString(dr["ToId"], "")
			};
		}

		public JObject GetIMMsgRecord(string comCode, JObject jsonPara)
		{
			JObject jObject = new JObject();
			// Missing request keys fall back to their defaults: empty strings for the filters,
			// page 1, and a page size of 15.
			string memUser = jsonPara.GetValueExt("memUser", "", false, true, "", "");
			string kfUser = jsonPara.GetValueExt("kfUser", "", false, true, "", "");
			string startDate = jsonPara.GetValueExt("startDate", "", false, true, "", "");
			string endDate = jsonPara.GetValueExt("endDate", "", false, true, "", "");
			int pageIndex = jsonPara.GetValueExt("pageIndex", 1, false, "");
			int pageSize = jsonPara.GetValueExt("pageSize", 15, false, "");
			PageInfo pageInfo = new PageInfo
			{
				PageIndex = pageIndex,
				PageSize = pageSize
			};
			JArray jArray = new JArray();
			// The output parameters are read back by their position from the end of this array.
			// @TotalPages must stay third from last, @TotalRows second from last and @msg last.
			// Adding a parameter after them would shift those indices.
			SqlParameter[] parameterValues = new SqlParameter[]
			{
				new SqlParameter("@CompanyCode", comCode),
				new SqlParameter("@MemberUser", memUser),
				new SqlParameter("@KFUser", kfUser),
				new SqlParameter("@StartDate", startDate),
				new SqlParameter("@EndDate", endDate),
				new SqlParameter("@PageIndex", pageIndex),
				new SqlParameter("@PageSize", pageSize),
				new SqlParameter
				{
					ParameterName = "@TotalPages",
					SqlDbType = System.Data.SqlDbType.Int,
					Size = 8,
					Direction = System.Data.ParameterDirection.Output
				},
				new SqlParameter
				{
					ParameterName = "@TotalRows",
					SqlDbType = System.Data.SqlDbType.Int,
					Size = 8,
					Direction = System.Data.ParameterDirection.Output
				},
				new SqlParameter
				{
					ParameterName = "@msg",
					SqlDbType = System.Data.SqlDbType.VarChar,
					Size = 200,
					Direction = System.Data.ParameterDirection.Output
				}
			};
			using (System.Data.DataSet dataSet = SqlHelper.ExecuteDataset(this._sqlCon, System.Data.CommandType.StoredProcedure, "proc_Mem_GetIMMsgRecord", parameterValues))
			{
				// A non-empty @msg is treated as an error reported by the procedure, so no rows
				// are processed.
				string msg = parameterValues[parameterValues.Length - 1].Value.ToString();
				if (!string.IsNullOrEmpty(msg))
				{
					throw new MyException(msg);
				}
				// Paging happens in the procedure here, so the totals come from its output
				// parameters rather than from counting rows.
				pageInfo.TotalPages = DataConvert.ToInt32(parameterValues[parameterValues.Length - 3].Value, 0);
				pageInfo.TotalRows = DataConvert.ToInt32(parameterValues[parameterValues.Length - 2].Value, 0);
				if (dataSet.Tables.Count > 0)
				{
					System.Data.DataTable dataTable = dataSet.Tables[0];
					if (dataTable.Rows.Count > 0)
					{
						foreach (System.Data.DataRow dataRow in dataTable.Rows)
						{
							// Each stored content value is parsed as JSON, and only its inner
							// "content" property is returned. A row whose content is not valid
							// JSON makes JObject.Parse throw.
							jArray.Add(new JObject
							{
								{
									"fromUserId",
									dataRow["fromUserId"].ToString()
								},
								{
									"toUserId",
									dataRow["toUserId"].ToString()
								},
								{
									"objectName",
									dataRow["objectName"].ToString()
								},
								{
									"content",
									JObject.Parse(dataRow["content"].ToString()).GetValueExt("content", "", false, true, "", "")
								},
								{
									"DateAdded",
									dataRow["DateAdded"].ToString()
								},
								{
									"msgTimestamp",
									dataRow["msgTimestamp"].ToString()
								}
							});
						}
					}
				}
				// Serializing PageInfo and parsing it back turns its properties into a JObject, to
				// which the row array is then added.
				jObject = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(pageInfo));
				jObject.SetProperty("Data", jArray);
			}
			return jObject;
		}

		/// <summary>
		/// The ids are joined with commas, so {3, 7} is sent as "3,7" and an empty array as "". The
		/// method returns one KFId/MemberCount pair per result row, with both values as strings.
		/// </summary>
		public JArray GetChatedMemberCount(string comCode, int[] kfIds)
		{
			JArray jArray = new JArray();
			SqlParameter[] spParams = new SqlParameter[]
			{
				new SqlParameter("@CompanyCode", comCode),
				new SqlParameter("@KFUser", string.Join(",", kfIds)),
				new SqlParameter
				{
					ParameterName = "@msg",
					SqlDbType = System.Data.SqlDbType.VarChar,
					Size = 200,
					Direction = System.Data.ParameterDirection.Output
				}
			};
			using (System.Data.DataSet dataSet = SqlHelper.ExecuteDataset(this._sqlCon, System.Data.CommandType.StoredProcedure, "proc_Mem_GetChatedMemberCount", spParams))
			{
				string msg = spParams[spParams.Length - 1].Value.ToString();
				if (!string.IsNullOrEmpty(msg))
				{
					throw new MyException(msg);
				}
				// When the procedure returns no result table, an empty array is returned.
				if (dataSet.Tables.Count <= 0)
				{
					return jArray;
				}
				System.Data.DataTable dataTable = dataSet.Tables[0];
				foreach (System.Data.DataRow dataRow in dataTable.Rows)
				{
					jArray.Add(new JObject
					{
						{
							"KFId",
							dataRow["KFID"].ToString()
						},
						{
							"MemberCount",
							dataRow["MemberCount"].ToString()
						}
					});
				}
			}
			return jArray;
		}

		/// <summary>
		/// Unlike GetIMMsgRecord, the page values are not sent to the procedure. All chatted
		/// members are fetched, filtered in memory by Keys, and then paged by
		/// Commons.GetPagingInfo.
		/// </summary>
		public JObject GetChatedMembers(string comCode, JObject jsonPara)
		{
			JObject jObject = new JObject();
			string keys = jsonPara.GetValueExt("Keys", "", false, true, "", "");
			string kfUser = jsonPara.GetValueExt("kfUser", "", false, true, "", "");
			int pageIndex = jsonPara.GetValueExt("pageIndex", 1, false, "");
			int pageSize = jsonPara.GetValueExt("pageSize", 15, false, "");
			PageInfo pageInfo = new PageInfo
			{
				PageIndex = pageIndex,
				PageSize = pageSize
			};
			JArray jArray = new JArray();
			SqlParameter[] parameterValues = new SqlParameter[]
			{
				new SqlParameter("@CompanyCode", comCode),
				new SqlParameter("@KFUser", kfUser),
				new SqlParameter
				{
					ParameterName = "@msg",
					SqlDbType = System.Data.SqlDbType.VarChar,
					Size = 200,
					Direction = System.Data.ParameterDirection.Output
				}
			};
			using (System.Data.DataSet dataSet = SqlHelper.ExecuteDataset(this._sqlCon, System.Data.CommandType.StoredProcedure, "proc_Mem_GetChatedMembers", parameterValues))
			{
				string msg = parameterValues[parameterValues.Length - 1].Value.ToString();
				if (!string.IsNullOrEmpty(msg))
				{
					throw new MyException(msg);
				}
				if (dataSet.Tables.Count > 0)
				{
					System.Data.DataTable dataTable = dataSet.Tables[0];
					if (dataTable.Rows.Count > 0)
					{
						foreach (System.Data.DataRow dataRow in dataTable.Rows)
						{
							// The Keys filter is a case-sensitive substring match against either
							// RealName or NickName. An empty Keys value keeps every row.
							if (!string.IsNullOrEmpty(keys))
							{
								if (dataRow["RealName"].ToString().Contains(keys) || dataRow["NickName"].ToString().Contains(keys))
								{
									// RowId counts only the rows kept so far, starting at 1. If
									// only the 2nd and 5th rows match, they get RowId 1 and 2.
									// "Real" falls back to NickName when RealName is empty.
									jArray.Add(new JObject
									{
										{
											"RowId",
											jArray.Count + 1
										},
										{
											"Id",
											dataRow["Id"].ToString()
										},
										{
											"MemberUser",
											dataRow["member"].ToString()
										},
										{
											"DateAdded",
											dataRow["DateAdded"].ToString()
										},
										{
											"Real",
											(dataRow["RealName"].ToString() == "") ? dataRow["NickName"].ToString() : dataRow["RealName"].ToString()
										},
										{
											"AvatarUrl",
											dataRow["AvatarUrl"].ToString()
										}
									});
								}
							}
							else
							{
								jArray.Add(new JObject
								{
									{
										"RowId",
										jArray.Count + 1
									},
									{
										"Id",
										dataRow["Id"].ToString()
									},
									{
										"MemberUser",
										dataRow["member"].ToString()
									},
									{
										"DateAdded",
										dataRow["DateAdded"].ToString()
									},
									{
										"Real",
										(dataRow["RealName"].ToString() == "") ? dataRow["NickName"].ToString() : dataRow["RealName"].ToString()
									},
									{
										"AvatarUrl",
										dataRow["AvatarUrl"].ToString()
									}
								});
							}
						}
					}
				}
				// Paging is applied after filtering, so the page is cut from the matching rows
				// only.
				JArray pagingInfo = Commons.GetPagingInfo(jArray, pageInfo);
				jObject = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(pageInfo));
				jObject.SetProperty("Data", pagingInfo);
			}
			return jObject;
		}
	}
}
