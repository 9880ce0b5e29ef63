/*
 * Maps Member_ServicePointsConfig rows, each pairing a ServiceType text with a ServicePoints
 * number, into MemberServicePointsConfigInfo objects, with a DateAdded sort and the descending
 * flag set.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberServicePointsConfig : BaseDAL<MemberServicePointsConfigInfo>
	{
		public MemberServicePointsConfig()
		{
			_tableName = "Member_ServicePointsConfig";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
		}
        /// <summary>
        /// Reads the five columns by name; ServicePoints gets 0 and ServiceType an empty string as
        /// the DataConvert second argument.
        /// </summary>
        protected override MemberServicePointsConfigInfo DataReaderToEntity(SqlDataReader dr)
        {
            MemberServicePointsConfigInfo model = new MemberServicePointsConfigInfo();
            model.Id = DataConvert.ToInt32(dr["Id"],0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"],"");
            model.ServiceType = DataConvert.ToString(dr["ServiceType"],"");
            model.ServicePoints = DataConvert.ToInt32(dr["ServicePoints"],0);
            return model;
        }
    }
}
