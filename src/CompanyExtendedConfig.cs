/*
 * Maps rows of the CompanyExtendedConfig table to CompanyExtendedConfigInfo objects. The
 * constructor points the inherited base-class fields at the table, its Id key and a DateAdded sort
 * with the descending flag on.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class CompanyExtendedConfig : BaseDAL<CompanyExtendedConfigInfo>
	{
		public CompanyExtendedConfig()
		{
			_tableName = "CompanyExtendedConfig";
            _primaryKey = "Id";
            _sortField = "DateAdded";
            _isDesc = true;
		}
        /// <summary>
        /// Builds one entity per reader row by column name; if any of the six columns is missing
        /// from the result set, the reader's indexer throws IndexOutOfRangeException.
        /// </summary>
        protected override CompanyExtendedConfigInfo DataReaderToEntity(SqlDataReader dr)
        {
            CompanyExtendedConfigInfo model = new CompanyExtendedConfigInfo();
            model.Id = DataConvert.ToInt32(dr["Id"],0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"],"");
            model.ChangeKFWithOrder = DataConvert.ToInt32(dr["ChangeKFWithOrder"],0);
            model.AccessControl = DataConvert.ToInt32(dr["AccessControl"],0);
            model.FixedLevel = DataConvert.ToInt32(dr["FixedLevel"],0);
            return model;
        }
    }
}
