/*
 * Reads corp_article_material rows into CorpArticleMaterialInfo objects, replacing the inherited
 * _sqlCon with the BUSINESS connection string from application configuration.
 */
using CydeDex.Model;
using CydeDex.utility;
using System.Configuration;

namespace CydeDex.DAL
{
    public  class CorpArticleMaterial:BaseDAL<CorpArticleMaterialInfo>
    {
        public CorpArticleMaterial()
        {
            _tableName = "corp_article_material";
            // The BUSINESS entry must exist in configuration; if it is absent the indexer returns
            // null and reading ConnectionString throws, so construction itself fails. No
            // _primaryKey is assigned here.
            _sqlCon = ConfigurationManager.ConnectionStrings["BUSINESS"].ConnectionString;
        }
        /// <summary>
        /// Copies the eight listed columns by name, so every query feeding this mapper must select
        /// all of them.
        /// </summary>
        protected override CorpArticleMaterialInfo DataReaderToEntity(System.Data.SqlClient.SqlDataReader dr)
        {
            CorpArticleMaterialInfo model = new CorpArticleMaterialInfo();
            model.Id = DataConvert.ToInt32(dr["Id"],0);
            model.DateAdded = DataConvert.ToDateTime(dr["DateAdded"]);
            model.CompanyCode = DataConvert.ToString(dr["CompanyCode"],"");
            model.title = DataConvert.ToString(dr["title"],"");
            model.author = DataConvert.ToString(dr["author"],"");
            model.content = DataConvert.ToString(dr["content"],"");
            model.cover_pic = DataConvert.ToString(dr["cover_pic"],"");
            model.forward_times = DataConvert.ToInt32(dr["forward_times"],0);
            return model;
        }
    }
}
