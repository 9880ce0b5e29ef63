/*
 * Turns rows of Member_UpdateHistory into MemberUpdateHistoryInfo entities for BaseDAL. It is
 * configured with Id as the primary key and DateAdded as the sort field, in descending order.
 */
using System.Data.SqlClient;
using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
    public class MemberUpdateHistory : BaseDAL<MemberUpdateHistoryInfo>
    {
        public MemberUpdateHistory()
        {
            _tableName = "Member_UpdateHistory";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true; //降序
        }

        /// <summary>
        ///     转换一个IDataReader为实体
        /// </summary>
        protected override MemberUpdateHistoryInfo DataReaderToEntity(SqlDataReader dr)
        {
            // Each record links an UpdateContent text to a MemberId and a CompanyCode, with 0 and
            // an empty string as the fallbacks.
            var entity = new MemberUpdateHistoryInfo();
            entity.Id = DataConvert.ToInt32(dr["Id"], 0);

            entity.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            entity.CompanyCode = DataConvert.ToString(dr["CompanyCode"], "");
            entity.UpdateContent = DataConvert.ToString(dr["UpdateContent"], "");
            entity.MemberId = DataConvert.ToInt32(dr["MemberId"], 0);
            return entity;
        }
    }
}
