/*
 * Maps rows of Copartner_OrderDetail_4Package to OrderDetailPackageInfo objects keyed by Id;
 * DataReaderToEntity copies the reader's current row into a new entity.
 */
using CydeDex.Model;
using CydeDex.utility;
using System;
using System.Data.SqlClient;

namespace CydeDex.DAL
{
    public class OrderDetailPackage : BaseDAL<OrderDetailPackageInfo>
    {
        public OrderDetailPackage()
		{
			this._tableName = "Copartner_OrderDetail_4Package";
			this._primaryKey = "Id";
		}

        protected override OrderDetailPackageInfo DataReaderToEntity(SqlDataReader dr)
        {
            OrderDetailPackageInfo aInfo = new OrderDetailPackageInfo();
            // Id, SKUId and StandardId use int.Parse and DateAdded uses DateTime.Parse on the
            // column text, so these must be non-null and parseable; the ZGJPro columns go through
            // DataConvert instead.
            aInfo.Id = int.Parse(dr["Id"].ToString());
            aInfo.DateAdded = DateTime.Parse(dr["DateAdded"].ToString());
            aInfo.OrderCode = dr["OrderCode"].ToString();
            aInfo.SKUId = int.Parse(dr["SKUId"].ToString());
            aInfo.StandardId = int.Parse(dr["StandardId"].ToString());
            aInfo.StandardCount = DataConvert.ToInt32(dr["StandardCount"]);
            aInfo.ZGJProId = DataConvert.ToInt32(dr["ZGJProId"]);
            aInfo.ZGJProName = dr["ZGJProName"].ToString();
            aInfo.ZGJProPrice = DataConvert.ToDecimal(dr["ZGJProPrice"]);
            aInfo.ZGJProPrice1 = DataConvert.ToDecimal(dr["ZGJProPrice1"]);
            aInfo.ZGJProCount = DataConvert.ToInt32(dr["ZGJProCount"]);
            aInfo.ZGJProSendCount = DataConvert.ToInt32(dr["ZGJProSendCount"]);
            return aInfo;
        }

    }
}
