/*
 * Checks the member-data report and its Excel export against a small fixed data set that Seed
 * writes straight into the database for a new company. Seed places members, orders, evaluations,
 * fans, a chat record and a lost record around one Day through Exec, which runs SQL on the PSIDB
 * connection with values bound to @p0, @p1 and so on in argument order. Para builds the request,
 * where Type 1 gives shop rows, Type 2 gives agent rows, and Type 0 gives no export. The same seed
 * is read through three paths chosen by accessControl and shopId, and the exported workbook is
 * read back with NPOI by ReadSheet, which then deletes the file.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using CydeDex.DAL;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace CydeDex.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Both report bounds and most seeded records fall on this day; member 2's join date (30
        /// days earlier) and order A0 (40 days earlier) lie outside it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 5, 10);

        /// <summary>
        /// Keys of the integer shop-row counts, in the same order as the expected array in the
        /// theory, so the two must be changed together.
        /// </summary>
        private static readonly string[] ShopCounts =
        {
            "TotalCustomer", "TotalLingSan", "NewLingSan", "TotalLinShi", "NewLinShi", "TotalMembers", "NewMemberNum",
            "NewGZHMemberNum", "NewQYWXMemberNum", "LostMemberNum", "LostGZHMemberNum", "LostQYWXMemberNum", "OrderCount"
        };

        /// <summary>
        /// With accessControl 0, or 1 and shop 0, the platform row and shop 7 both appear, with
        /// agents 31 and 32; with accessControl 1 and shop 7 only shop 7 and agent 31 remain. The
        /// total score is 3.00 from scores 4 (order A1) and 2 (order A3), and 4.00 when only agent
        /// 31 is in scope.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "平台,一号店", "31,32", "3.00")] // proc_Mem_Report4MemData_V2
        [InlineData(1, 0, "平台,一号店", "31,32", "3.00")] // proc_Mem_Report4MemData_InShopDetailOfPlatform_V2
        [InlineData(1, 7, "一号店", "31", "4.00")]         // proc_Mem_Report4MemData_InShopDetail_V2
        public void ReportGivesAShopRowAndAnAgentRowPerPath(int accessControl, int shopId, string shops, string agents, string totalScore)
        {
            string comCode = Seed();
            Report report = DALFactory<Report>.Instance;

            JObject shopReport = report.ReportForMemberData(comCode, accessControl, shopId, Para(1));
            JArray rows = (JArray)shopReport["Data"];
            Assert.Equal(shops, string.Join(",", rows.Select(r => (string)r["ShopName"])));
            // RowId must number the returned rows 1, 2, ... in order.
            Assert.Equal(Enumerable.Range(1, rows.Count), rows.Select(r => (int)r["RowId"]));
            JToken shop = rows.Last;
            // The last row is shop 7: TotalCustomer 4 is members 1, 2 and 3 plus the phone on
            // walk-in order A2, and OrderCount 2 with OrderMoney 150 is A1 (100) plus A2 (50).
            Assert.Equal(new[] { 4, 1, 1, 1, 1, 2, 1, 1, 0, 1, 0, 1, 2 }, ShopCounts.Select(k => (int)shop[k]));
            Assert.Equal(150m, (decimal)shop["OrderMoney"]);
            // Total OrderMoney must equal the sum of the rows, e.g. 30 + 150 = 180 when the
            // platform row is present.
            Assert.Equal(rows.Sum(r => (decimal)r["OrderMoney"]), (decimal)shopReport["Total"]["OrderMoney"]);

            JObject agentReport = report.ReportForMemberData(comCode, accessControl, shopId, Para(2));
            JArray agentRows = (JArray)agentReport["Data"];
            // Agent rows are keyed by UserId, with agent 31 first.
            Assert.Equal(agents, string.Join(",", agentRows.Select(r => (string)r["UserId"])));
            JToken agent = agentRows[0];
            // Agent 31 has TotalMembers 2 (members 1 and 2) and 100.00 from order A1 alone; over a
            // one-day range MoneyPerDay equals OrderMoney and MembersPerDay equals Members.
            Assert.Equal(new[] { "客服甲", "一号店", "2", "1", "1", "1", "100.00", "1", "100.00", "1.00" },
                new[] { "UserNameAdded", "ShopName", "TotalMembers", "Members", "MemberFans", "ChatMemberCount", "OrderMoney",
                    "OrderEvaluationCount", "MoneyPerDay", "MembersPerDay" }.Select(k => (string)agent[k]));
            // Parsed as a decimal so the check does not depend on how many decimal places the
            // row's score is written with.
            Assert.Equal(4m, decimal.Parse((string)agent["OrderEvaluationAvgScore"]));
            Assert.Equal(totalScore, (string)agentReport["Total"]["OrderEvaluationAvgScore"]);
            // Agent OrderMoney values are two-decimal strings, so the sum is formatted with 0.00
            // before the comparison, e.g. 100 + 30 = 130.00 when both agents are shown.
            Assert.Equal(agentRows.Sum(r => decimal.Parse((string)r["OrderMoney"])).ToString("0.00"), (string)agentReport["Total"]["OrderMoney"]);
        }

        [Fact]
        public void ReportTotalsEveryRowAndPagesInMemory()
        {
            JObject para = Para(1);
            // Page 2 of size 1 over the two rows returns only shop 7, with RowId 2, so RowId
            // counts across pages instead of restarting on each page.
            para["PageIndex"] = 2;
            para["PageSize"] = 1;

            JObject result = DALFactory<Report>.Instance.ReportForMemberData(Seed(), 0, 0, para);

            Assert.Equal(new[] { 2, 1, 2, 2 }, new[] { "PageIndex", "PageSize", "TotalRows", "TotalPages" }.Select(k => (int)result[k]));
            JToken row = Assert.Single((JArray)result["Data"]);
            Assert.Equal(2, (int)row["RowId"]);
            Assert.Equal("一号店", (string)row["ShopName"]);
            // Totals cover every row, not just the page shown: TotalCustomer 5 is shop 7's 4 plus
            // member 4, and OrderMoney 180 is 150 + 30.
            Assert.Equal(5, (int)result["Total"]["TotalCustomer"]);
            Assert.Equal(180m, (decimal)result["Total"]["OrderMoney"]);
        }

        [Fact]
        public void ExportWritesTheShopAndAgentSheetsAndNothingForStaff()
        {
            string comCode = Seed();
            Report report = DALFactory<Report>.Instance;

            // ReportForMemberExport returns the path of the written workbook; ReadSheet reads the
            // named sheet and deletes the file.
            List<string[]> shops = ReadSheet(report.ReportForMemberExport(comCode, 0, 0, Para(1)), "门店报表");
            Assert.Equal(new[] { "门店", "客户总数", "零散客户总数", "临时客户总数", "会员总数", "新增零散客户", "新增临时客户", "新增会员",
                "新增公众号会员", "新增企业微信会员", "流失会员", "流失公众号会员", "流失企业微信会员", "订单数", "消费金额" }, shops[0]);
            // Row 1 (the platform) is not checked; four rows are the header, the two shops and the
            // 合计 total. Numeric cells are read through ToString, so 150 shows without decimals.
            Assert.Equal(new[] { "一号店", "4", "1", "1", "2", "1", "1", "1", "1", "0", "1", "0", "1", "2", "150" }, shops[2]);
            Assert.Equal(new[] { "合计", "5", "1", "1", "3", "1", "1", "2", "2", "0", "1", "0", "1", "3", "180" }, shops[3]);
            Assert.Equal(4, shops.Count);

            List<string[]> agents = ReadSheet(report.ReportForMemberExport(comCode, 0, 0, Para(2)), "客服报表");
            Assert.Equal("客服", agents[0][0]);
            Assert.Equal(new[] { "客服甲", "一号店", "2", "1", "1", "100", "1", "1", "4", "100", "100", "1", "1" }, agents[1]);
            // Index 3 is the total row, after the header and the two agent rows.
            Assert.Equal(new[] { "合计", "", "3", "2", "1", "130", "2", "2", "3", "65", "130", "2", "1" }, agents[3]);

            // Type 0 writes no sheet, and the export returns an empty string instead of a path.
            Assert.Equal("", report.ReportForMemberExport(comCode, 0, 0, Para(0)));
        }

        private static JObject Para(int type)
        {
            // PageIndex and PageSize are absent unless a test adds them afterwards.
            return new JObject { { "Type", type }, { "StartDate", Day }, { "EndDate", Day } };
        }

        /// <summary>
        /// A company with shop 7 (一号店, agent 31) and the platform (shop 0, agent 32), its members both in Member and in
        /// Member_InShopDetail. On Day: new member 1 (公众号, followed, chatted with agent 31, rated order A1), member 2
        /// (older, 企业微信) lost on 企业微信, temporary customer 3, platform member 4; orders A1 (member 1, 100) and A2
        /// (walk-in, 50) at shop 7, A3 (member 4, 30, rated 2) on the platform; and member 1's order A0 forty days before.
        /// </summary>
        private static string Seed()
        {
            string comCode = TestData.NewCompany();
            // Arguments are phone, shop, agent, status, join time, open id and corp user id; only
            // member 2 joined before Day.
            int m1 = AddMember(comCode, "13800000001", 7, 31, 1, Day.AddHours(10), "o1", "");
            int m2 = AddMember(comCode, "13800000002", 7, 31, 1, Day.AddDays(-30), "", "wx2");
            AddMember(comCode, "13800000003", 7, 31, 0, Day.AddHours(11), "", "");
            int m4 = AddMember(comCode, "13800000004", 0, 32, 1, Day.AddHours(9), "o4", "");
            // A0 lies outside Day; if the range filter let it in, shop 7's OrderMoney would read
            // 1149 instead of 150.
            AddOrder(comCode, "A0", m1, 7, 999m, Day.AddDays(-40));
            AddOrder(comCode, "A1", m1, 7, 100m, Day.AddHours(11));
            AddOrder(comCode, "A2", 0, 7, 50m, Day.AddHours(12));
            AddOrder(comCode, "A3", m4, 0, 30m, Day.AddHours(13));
            Exec("INSERT INTO Member_OrderEvaluation (DateAdded, CompanyCode, OrderCode, Score) VALUES (@p0, @p1, 'A1', 4)", Day.AddHours(14), comCode);
            Exec("INSERT INTO Member_OrderEvaluation (DateAdded, CompanyCode, OrderCode, Score) VALUES (@p0, @p1, 'A3', 2)", Day.AddHours(14), comCode);
            // subscribe_time is stored as text holding Unix seconds for 10:00 on Day;
            // DateTimeOffset applies the local offset to this unspecified-kind time.
            Exec("INSERT INTO WX_Fans (DateAdded, CompanyCode, openid, subscribe, subscribe_time) VALUES (@p0, @p1, 'o1', 1, @p2)",
                Day, comCode, new DateTimeOffset(Day.AddHours(10)).ToUnixTimeSeconds().ToString());
            // Agent "31" to member 1's id, stored as text, giving agent 31 a ChatMemberCount of 1.
            Exec("INSERT INTO Member_ImMsgRecord (DateAdded, CompanyCode, FromId, ToId) VALUES (@p0, @p1, '31', @p2)", Day.AddHours(10), comCode, m1.ToString());
            Exec("INSERT INTO Member_LostRecord (DateAdded, CompanyCode, MemberId, Channel) VALUES (@p0, @p1, @p2, 2)", Day.AddHours(15), comCode, m2);
            return comCode;
        }

        private static int AddMember(string comCode, string phone, int shopId, int kfId, int status, DateTime added, string openId, string corpUserId)
        {
            // Shop 0 gets an empty shop name, and every agent other than 31 is named 客服乙.
            string shopName = shopId == 0 ? "" : "一号店", kfName = kfId == 31 ? "客服甲" : "客服乙";
            int id = TestData.AddMember(comCode, phone, m =>
            {
                m.ShopId = shopId; m.ShopName = shopName; m.KFId = kfId; m.KFName = kfName; m.UserIdAdded = 41; m.UserNameAdded = "员工甲";
                m.Status = status; m.DateAdded = added; m.OpenId = openId; m.corp_user_id = corpUserId;
            }).Id;
            // Repeats the member's join time, shop, agent and adder fields so that this table
            // matches the Member row written just above.
            Exec("INSERT INTO Member_InShopDetail (DateAdded, CompanyCode, MemberId, ShopId, ShopName, KFId, KFName, UserIdAdded, UserNameAdded)"
                + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 41, '员工甲')", added, comCode, id, shopId, shopName, kfId, kfName);
            return id;
        }

        private static void AddOrder(string comCode, string orderCode, int memberId, int shopId, decimal money, DateTime date)
        {
            // @p0 appears twice, so DateAdded and OrderDate hold the same time; memberId 0 gets a
            // fixed phone while members get an empty one, and shop 0 gets an empty shop name.
            Exec("INSERT INTO Member_ConsumeHistory (DateAdded, CompanyCode, OrderCode, OrderDate, MemberId, OrderMoney, Phone, ShopId, ShopName)"
                + " VALUES (@p0, @p1, @p2, @p0, @p3, @p4, @p5, @p6, @p7)",
                date, comCode, orderCode, memberId, money, memberId == 0 ? "13900000009" : "", shopId, shopId == 0 ? "" : "一号店");
        }

        private static void Exec(string sql, params object[] values)
        {
            // Parameters are named by position, so the first value binds to @p0 and the next to
            // @p1, and the SQL must number its placeholders in argument order.
            SqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["PSIDB"].ConnectionString, CommandType.Text, sql,
                values.Select((v, i) => new SqlParameter("@p" + i, v)).ToArray());
        }

        /// <summary>The cells of the exported workbook's one sheet as text, row by row; the file is deleted.</summary>
        private static List<string[]> ReadSheet(string path, string sheetName)
        {
            // Fails at once when the export returns no .xlsx path.
            Assert.EndsWith(".xlsx", path);
            var rows = new List<string[]>();
            using (FileStream fs = File.OpenRead(path))
            {
                ISheet sheet = new XSSFWorkbook(fs).GetSheet(sheetName);
                // LastRowNum is zero-based, so <= reads every row; numeric cells are turned into
                // text with double.ToString, and all other cells are read as strings.
                for (int i = 0; i <= sheet.LastRowNum; i++)
                    rows.Add(sheet.GetRow(i).Cells.Select(c => c.CellType == CellType.Numeric ? c.NumericCellValue.ToString() : c.StringCellValue).ToArray());
            }
            // The using block has already closed the stream before the file is deleted.
            File.Delete(path);
            return rows;
        }
    }
}
