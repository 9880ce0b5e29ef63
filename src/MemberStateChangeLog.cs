/*
 * Binds the generic base to the Member_StateChangeLog table and overrides nothing else.
 */
using System.Data.SqlClient;

using CydeDex.Model;
using CydeDex.utility;

namespace CydeDex.DAL
{
	public  class MemberStateChangeLog : BaseDAL<MemberStateChangeLogInfo>
	{
		public MemberStateChangeLog()
		{
			_tableName = "Member_StateChangeLog";
		}
	}
}
