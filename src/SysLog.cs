/*
 * Maps rows of the Member_SysLog table, holding API call records with URL, IP, parameters, result,
 * token and a numeric type, into SysLogInfo objects.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class SysLog : BaseDAL<SysLogInfo>
    {
        public SysLog()
        {
            this._tableName = "Member_SysLog";
            this._primaryKey = "Id";
            // Default listing order is DateAdded descending, so the newest entries come first.
            this._sortField = "DateAdded";
            this._isDesc = true;
        }
        protected override SysLogInfo DataReaderToEntity(SqlDataReader dr)
        {
            return new SysLogInfo
            {
                Id = DataConvert.ToInt32(dr["Id"], 0),
                DateAdded = DataConvert.ToDateTime(dr["DateAdded"].ToString()),
                ApiUrl = DataConvert.ToString(dr["ApiUrl"], ""),
                IP = DataConvert.ToString(dr["IP"], ""),
                Para = DataConvert.ToString(dr["Para"], ""),
                Result = DataConvert.ToString(dr["Result"], ""),
                Token = DataConvert.ToString(dr["Token"], ""),
                Type = DataConvert.ToInt32(dr["Type"], 0)
            };
        }
    }
}
