/*
 * Loads a company's payment settings through the stored procedure proc_Mem_GetPaySetting and
 * returns them as a JObject. The class is typed on ImMsgRecordInfo and sets no table name, so only
 * the inherited _sqlCon is used.
 */
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;
namespace CydeDex.DAL
{
   public class PaySetting:BaseDAL<ImMsgRecordInfo>
    {
        public PaySetting()
        {
        }
        public JObject GetPaySetting(string comCode)
        {
            JObject json = new JObject();
            SqlParameter[] parameters = {
                    new SqlParameter("@CompanyCode", comCode),
                    new SqlParameter{ParameterName="@msg",SqlDbType=SqlDbType.VarChar,Size=200,Direction=ParameterDirection.Output}
                                   };
            using( DataSet ds = SqlHelper.ExecuteDataset(_sqlCon, CommandType.StoredProcedure, "proc_Mem_GetPaySetting",  parameters))
            {
                // @msg has to stay the last parameter because it is read back by position; its
                // value is available once ExecuteDataset has filled the DataSet.
                string message = parameters[parameters.Length - 1].Value.ToString();
                if (!string.IsNullOrEmpty(message))
                {
                    throw new MyException(message);
                }
                if (ds.Tables.Count > 0 )
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        JObject jobj = new JObject();
                        jobj.Add("AppId", dt.Rows[0]["AppId"].ToString());
                        jobj.Add("AppSecret", dt.Rows[0]["AppSecret"].ToString());
                        jobj.Add("MchId", dt.Rows[0]["MchId"].ToString());
                        jobj.Add("Key", dt.Rows[0]["Key"].ToString());
                        json = jobj;
                    }
                }

            }
            return json;
        }

    }
}
