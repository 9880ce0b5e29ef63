/*
 * Integration tests for the member stored procedures, driven through the Member and MemberTag DAL
 * methods rather than raw SQL. Seed rows mostly go in through each table's own DAL Insert, wrapped
 * by small helpers for orders, fans and per-shop totals. Every test works under a fresh company
 * code, so member, fan and money totals start at zero and can be asserted exactly. After the
 * procedure under test runs, several tests read state back through FindByPrimaryKey, List and
 * Count to check what it wrote.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using CydeDex.DAL;
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    /// <summary>
    /// The member procedures through Member's and MemberTag's own methods.
    /// </summary>
    public class MemberProcedureTests
    {
        /// <summary>
        /// Resolves the Member DAL through DALFactory on each access.
        /// </summary>
        private static Member Dal => DALFactory<Member>.Instance;

        /// <summary>
        /// Adds one consume-history row whose DateAdded equals its OrderDate, so day-based figures
        /// count the order on its own day. A memberId of 0 stands for an order with no member, and
        /// userId and userName record the seller.
        /// </summary>
        private static void AddOrder(string comCode, int memberId, string orderCode, decimal money, DateTime date, int userId = 0, string userName = "", string details = "[]")
        {
            DALFactory<MemberConsumeHistory>.Instance.Insert(new MemberConsumeHistoryInfo
            {
                CompanyCode = comCode, MemberId = memberId, OrderCode = orderCode, OrderMoney = money, OrderDate = date, DateAdded = date,
                UserIdAdded = userId, UserNameAdded = userName, Details = details, ShopName = "", Phone = ""
            });
        }

        /// <summary>
        /// subscribe 1 is a current fan and 0 an unsubscribed one. A random openid keeps every fan
        /// distinct, and subscribe_time is now in Unix seconds.
        /// </summary>
        private static void AddFan(string comCode, int subscribe)
        {
            DALFactory<WxFans>.Instance.Insert(new WxFansInfo
            {
                CompanyCode = comCode, DateAdded = DateTime.Now, subscribe = subscribe, openid = Guid.NewGuid().ToString("N"),
                subscribe_time = DateTimeOffset.Now.ToUnixTimeSeconds().ToString()
            });
        }

        /// <summary>
        /// Adds a member's per-shop totals row, named from the shop id, with the given money and
        /// the current time as last purchase.
        /// </summary>
        private static void AddInShop(string comCode, int memberId, int shopId, decimal money = 0)
        {
            DALFactory<MemberInShopDetail>.Instance.Insert(new MemberInShopDetailInfo
            {
                CompanyCode = comCode, MemberId = memberId, ShopId = shopId, ShopName = "店" + shopId, TotalOrderMoney = money,
                DateAdded = DateTime.Now, LastConsumerDate = DateTime.Now
            });
        }

        /// <summary>Rows of tables no DAL class writes (Member_VerifyCode, Member_LostRecord).</summary>
        private static void Exec(string sql, params SqlParameter[] parms)
        {
            // Runs the statement on the same PSIDB connection the DAL reads from.
            SqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["PSIDB"].ConnectionString, CommandType.Text, sql, parms);
        }

        [Fact]
        public void MemberListFiltersSortsAndPages()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13800000001", m => { m.Gender = 1; m.TotalOrderMoney = 100; });
            var cheap = TestData.AddMember(com, "13800000002", m => { m.Gender = 2; m.TotalOrderMoney = 50; });

            // The Gender filter keeps only the 100-money member, and rows reports that 1 match.
            DataSet men = Dal.MemberList(new JObject { ["Gender"] = 1 }, com, out int pages, out int rows);
            Assert.Equal("13800000001", men.Tables[0].Rows.Cast<DataRow>().Single()["Phone"]);
            Assert.Equal(1, rows);

            // SortType 0 sorts ascending, so the 50-money member comes first. PageSize 1 over 2
            // rows gives 2 pages.
            DataSet first = Dal.MemberList(new JObject { ["SortField"] = "TotalOrderMoney", ["SortType"] = 0, ["PageSize"] = 1 }, com, out pages, out rows);
            Assert.Equal(cheap.Id, Convert.ToInt32(first.Tables[0].Rows.Cast<DataRow>().Single()["Id"]));
            Assert.Equal(2, rows);
            Assert.Equal(2, pages);

            // Page numbers start at 1; a PageIndex of 0 throws MyException.
            Assert.Throws<MyException>(() => Dal.MemberList(new JObject { ["PageIndex"] = 0 }, com, out pages, out rows));
        }

        [Fact]
        public void MemberListExportGivesEveryKeyMatchOnOnePage()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13800000011");
            TestData.AddMember(com, "13800000012");
            // "0012" occurs only in the second phone. PageSize 1 is deliberately small.
            var para = new JObject { ["Keys"] = "0012", ["PageSize"] = 1 };

            DataSet ds = Dal.MemberListExport(para, com, out int pages, out int rows);

            Assert.Equal("13800000012", ds.Tables[0].Rows.Cast<DataRow>().Single()["Phone"]);
            Assert.Equal(1, rows);
            // The export overwrites PageSize in the caller's JObject with 100000, so every match
            // lands on one page.
            Assert.Equal(100000, (int)para["PageSize"]);
        }

        [Fact]
        public void MemberListByBirthKeepsThisMonthsBirthdays()
        {
            string com = TestData.NewCompany();
            var born = TestData.AddMember(com, "13800000021", m => m.BirthDay = "1990-" + DateTime.Now.Month.ToString("00") + "-15");
            // Month % 12 + 1 gives next month and wraps 12 to 1, so this birthday is never in the
            // current month.
            TestData.AddMember(com, "13800000022", m => m.BirthDay = "1990-" + (DateTime.Now.Month % 12 + 1).ToString("00") + "-15");
            var page = new PageInfo { PageIndex = 1, PageSize = 10 };

            // Besides the list, the method fills TotalRows on the PageInfo passed in.
            List<MemberInfo> members = DALFactory<MemberTag>.Instance.MemberListByBirth(com, page);

            Assert.Equal(born.Id, members.Single().Id);
            Assert.Equal(1, page.TotalRows);
        }

        [Fact]
        public void MemberListByTagIdKeepsTheTaggedMembersOfTheBranch()
        {
            string com = TestData.NewCompany();
            var inShop = TestData.AddMember(com, "13800000031");
            var other = TestData.AddMember(com, "13800000032");
            TestData.AddMember(com, "13800000033");
            // Tag 77 goes on two members; the third has no tag.
            foreach (var m in new[] { inShop, other })
            {
                DALFactory<MemberUserTags>.Instance.Insert(new MemberUserTagsInfo { CompanyCode = com, MemberId = m.Id, TagId = 77, DateAdded = DateTime.Now });
            }
            AddInShop(com, inShop.Id, 7, 30);

            // Branch 0 applies no shop filter. Branch 7 keeps only members with a shop-7 totals
            // row.
            var all = DALFactory<MemberTag>.Instance.MemberListByTagId("77", com, new PageInfo { PageIndex = 1, PageSize = 10 }, 0);
            var branch = DALFactory<MemberTag>.Instance.MemberListByTagId("77", com, new PageInfo { PageIndex = 1, PageSize = 10 }, 7);

            Assert.Equal(new[] { inShop.Id, other.Id }, all.Select(m => m.Id).OrderBy(i => i));
            Assert.Equal(inShop.Id, branch.Single().Id);
            // The branch result's TotalOrderMoney matches the 30 on the shop-7 row.
            Assert.Equal(30m, branch.Single().TotalOrderMoney);
        }

        [Fact]
        public void MemberInfoGivesTheProfileLastOrderAndBrands()
        {
            string com = TestData.NewCompany();
            // Joined 3 days ago, with 200 over 2 orders, which gives JoinDays "3" and a
            // PerCustomerTransaction of 200 / 2 = "100.00".
            var member = TestData.AddMember(com, "13800000041", m => { m.DateAdded = DateTime.Now.AddDays(-3); m.TotalOrderMoney = 200; m.TotalOrderCount = 2; });
            AddOrder(com, member.Id, "O-OLD", 120, DateTime.Now.AddDays(-2));
            AddOrder(com, member.Id, "O-NEW", 80, DateTime.Now.AddDays(-1));
            foreach (var (brand, count, price) in new[] { ("A", 2, 50m), ("B", 1, 20m) })
            {
                DALFactory<MemberConsumeDetail>.Instance.Insert(new MemberConsumeDetailInfo
                {
                    CompanyCode = com, MemberId = member.Id, OrderCode = "O-OLD", Brand = brand, ProCount = count, ProPrice1 = price, DateAdded = DateTime.Now
                });
            }
            // Vouchers in status 1 and 2 give a CouponsCount of 1, so only one of the two statuses
            // is counted.
            foreach (int status in new[] { 1, 2 })
            {
                DALFactory<MemberUserVouchers>.Instance.Insert(new MemberUserVouchersInfo
                {
                    CompanyCode = com, MemberId = member.Id, Status = status, DateAdded = DateTime.Now, ExpireDate = DateTime.Now.AddDays(30)
                });
            }

            JObject info = Dal.MemberInfo(member.Id, 0);

            Assert.Equal("3", (string)info["BaseInfo"]["JoinDays"]);
            Assert.Equal("1", (string)info["BaseInfo"]["CouponsCount"]);
            Assert.Equal("100.00", (string)info["ConsumeTotalInfo"]["PerCustomerTransaction"]);
            // The later order, O-NEW, is reported as the last deal.
            Assert.Equal("O-NEW", (string)info["LastDealInfo"]["OrderCode"]);
            // Brand A totals 2 x 50 = 100 and B totals 1 x 20 = 20, followed by a catch-all entry.
            Assert.Equal(new[] { "A", "B", "其他" }, info["FavorInfo"].Select(f => (string)f["Brand"]));
            Assert.Equal(100m, (decimal)info["FavorInfo"][0]["BrandTotal"]);
            // The catch-all total comes back as a two-decimal string. Its 80.00 equals the 200
            // total less the 120 under brands.
            Assert.Equal("80.00", (string)info["FavorInfo"][2]["BrandTotal"]);

            // An unknown member Id throws MyException with the not-found message.
            Assert.Equal("会员不存在", Assert.Throws<MyException>(() => Dal.MemberInfo(-1, 0)).Message);
        }

        [Fact]
        public void IndexDataCountsTodayAndYesterday()
        {
            string com = TestData.NewCompany();
            var today = TestData.AddMember(com, "13800000051");
            var yesterday = TestData.AddMember(com, "13800000052", m => m.DateAdded = DateTime.Now.AddDays(-1));
            AddOrder(com, today.Id, "O-1", 30, DateTime.Now);
            AddOrder(com, yesterday.Id, "O-2", 20, DateTime.Now.AddDays(-1));
            AddFan(com, 1);
            AddFan(com, 0);
            // fromUserId packs the company code and the member Id after a wx_ prefix, and this
            // message counts as one of today's services.
            DALFactory<ImMsgRecord>.Instance.Insert(new ImMsgRecordInfo
            {
                CompanyCode = com, DateAdded = DateTime.Now, fromUserId = "wx_" + com + "_" + today.Id, toUserId = "5", content = "{}"
            });

            JObject data = Dal.MemberIndexData(com, 0);

            // Today's 30 and yesterday's 20 are kept apart because each order's DateAdded is its
            // own order date.
            Assert.Equal(30m, (decimal)data["MoneyInfo"]["TotalMoneyOfToday"]);
            Assert.Equal(20m, (decimal)data["MoneyInfo"]["TotalMoneyOfLastDay"]);
            Assert.Equal(1, (int)data["MemberInfo"]["MemberCountOfToday"]);
            Assert.Equal(1, (int)data["MemberInfo"]["MemberCountOfLastDay"]);
            Assert.Equal(2, (int)data["MemberInfo"]["TotalMemberCount"]);
            Assert.Equal(1, (int)data["FansInfo"]["FansCountOfToday"]);
            // Of the two fans only the subscribed one counts for today, and the other counts as
            // unsubscribed.
            Assert.Equal(1, (int)data["FansInfo"]["TotalUnSubscribeFansCount"]);
            Assert.Equal(1, (int)data["SeriveInfo"]["ServiceCountOfToday"]);
        }

        [Fact]
        public void IndexDataRatesTheWeeksMoneyWithItsCents()
        {
            string com = TestData.NewCompany();
            var member = TestData.AddMember(com, "13800000053");
            // Cents are kept in the weekly rate: (0.4 - 0.3) / 0.3 x 100 = 33.33, rounded to two
            // places.
            AddOrder(com, member.Id, "W-1", 0.4m, DateTime.Now);
            AddOrder(com, member.Id, "W-2", 0.3m, DateTime.Now.AddDays(-7));

            Assert.Equal(33.33m, (decimal)Dal.MemberIndexData(com, 0)["MoneyInfo"]["MoneyRateOfThisWeek"]);
        }

        [Fact]
        public void IndexDataV2SplitsTheChannels()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13800000061");
            // Members with no OpenId but a corp_user_id count on the QYWX side; the member with an
            // OpenId counts on the GZH side.
            TestData.AddMember(com, "13800000062", m => { m.OpenId = ""; m.corp_user_id = "zhang"; });
            // This QYWX member has Status 0 and a channel-2 loss record, so QYWX shows 2 fans but
            // 1 member, and 1 lost fan.
            var lost = TestData.AddMember(com, "13800000063", m => { m.OpenId = ""; m.corp_user_id = "zhang"; m.Status = 0; });
            Exec("INSERT INTO Member_LostRecord (DateAdded, CompanyCode, MemberId, Channel) VALUES (GETDATE(), @c, @m, 2)",
                new SqlParameter("@c", com), new SqlParameter("@m", lost.Id));
            AddFan(com, 1);
            AddFan(com, 0);

            JObject data = Dal.MemberIndexDataV2(com, 0);

            // The GZH fan figures come from the fans seeded below: 1 subscribed and 1 lost.
            Assert.Equal(1, (int)data["GZHMemberNum"]);
            Assert.Equal(1, (int)data["GZHNewMemberNum"]);
            Assert.Equal(1, (int)data["GZHFansNum"]);
            Assert.Equal(1, (int)data["GZHLostFansNum"]);
            Assert.Equal(2, (int)data["QYWXFansNum"]);
            Assert.Equal(1, (int)data["QYWXMemberNum"]);
            Assert.Equal(1, (int)data["QYWXLostFansNum"]);
            Assert.Equal(0, (int)data["QYWXLostMemberNum"]);
        }

        [Fact]
        public void IndexChartDataSumsTheDaysInTheRange()
        {
            string com = TestData.NewCompany();
            DateTime day1 = DateTime.Today.AddDays(-5), day3 = DateTime.Today.AddDays(-3);
            TestData.AddMember(com, "13800000071", m => { m.DateAdded = day1; m.UserIdAdded = 3; m.UserNameAdded = "李"; });
            TestData.AddMember(com, "13800000072", m => { m.DateAdded = day1; m.UserIdAdded = 3; m.UserNameAdded = "李"; });
            TestData.AddMember(com, "13800000073", m => { m.DateAdded = day3; m.UserIdAdded = 4; });
            // The Status 0 member on day1 is left out, so day1 shows 2 members. The day3 member
            // falls outside the range.
            TestData.AddMember(com, "13800000074", m => { m.DateAdded = day1; m.UserIdAdded = 3; m.UserNameAdded = "李"; m.Status = 0; });
            AddOrder(com, 0, "O-1", 10, day1, 3, "李");
            AddOrder(com, 0, "O-2", 5, day1.AddDays(1), 3, "李");
            AddOrder(com, 0, "O-3", 7, day3, 4, "王");

            // Type 1 returns the member charts and type 2 the money charts for the same range.
            JObject members = Dal.MemberIndexChartData(com, 0, 1, day1, day1.AddDays(1));
            JObject money = Dal.MemberIndexChartData(com, 0, 2, day1, day1.AddDays(1));

            Assert.Equal("2", (string)members["MemberChartInfo"].Single()["MemberCount"]);
            Assert.Equal("李", (string)members["OpenAccountInfo"].Single()["UserNameAdded"]);
            Assert.Equal("2", (string)members["OpenAccountInfo"].Single()["MemberCount"]);
            // Money has one row per day in range, 10 and 5. The seller's total is 10 + 5 = 15, and
            // O-3 on day3 falls outside.
            Assert.Equal(2, money["TotalMoneyInfo"].Count());
            Assert.Equal(15m, (decimal)money["SalerTotalMoneyInfo"].Single()["TotalMoney"]);

            // A begin date later than the end date throws MyException.
            Assert.Throws<MyException>(() => Dal.MemberIndexChartData(com, 0, 1, day3, day1));
        }

        [Fact]
        public void CheckVerifyCodeAcceptsOnlyTheStoredCodeOfThatPhoneAndCompany()
        {
            string com = TestData.NewCompany();
            // Only the exact stored code for this phone under this company passes. A wrong code,
            // or the right code under another company, fails.
            Exec("INSERT INTO Member_VerifyCode (DateAdded, CompanyCode, Phone, Code) VALUES (GETDATE(), @c, '13800000081', '4321')", new SqlParameter("@c", com));

            Assert.True(Dal.CheckVerifyCode(com, "13800000081", "4321"));
            Assert.False(Dal.CheckVerifyCode(com, "13800000081", "1234"));
            Assert.False(Dal.CheckVerifyCode(TestData.NewCompany(), "13800000081", "4321"));
        }

        [Fact]
        public void AppIndexDataCountsWithinTheRolesScope()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13800000091", m => m.ShopId = 1);
            TestData.AddMember(com, "13800000092", m => { m.ShopId = 2; m.DateAdded = DateTime.Now.AddDays(-2); });

            // The first call counts the whole company: 2 members, 1 added today. The second call's
            // figures match only the ShopId 2 member, who joined two days ago, so its today count
            // is 0.
            JObject company = Dal.PSIGetAppIndexData(com, 1, 0, 0);
            JObject shop = Dal.PSIGetAppIndexData(com, 3, 0, 2);

            Assert.Equal("2", (string)company["MembersTotal"]);
            Assert.Equal("1", (string)company["MembersToday"]);
            Assert.Equal("1", (string)shop["MembersTotal"]);
            Assert.Equal("0", (string)shop["MembersToday"]);
        }

        [Fact]
        public void MemberSearch4AppFindsTheKeysWithinTheScope()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13800000101");
            var b = TestData.AddMember(com, "13800000102");
            AddInShop(com, b.Id, 9);

            // Keys "0101" matches one phone, while memberTotal still counts both members of the
            // company.
            JArray found = Dal.MemberSearch4App(new UserInfo { CompanyCode = com, IsBranch = 0 }, 0, new JObject { ["Keys"] = "0101" },
                out int memberTotal, out int pages, out int rows);
            // A branch user with BranchId 9 gets only the member with a shop-9 totals row,
            // returned with ShopId 9.
            JArray inShop = Dal.MemberSearch4App(new UserInfo { CompanyCode = com, IsBranch = 1, BranchId = 9 }, 1, new JObject(),
                out int shopTotal, out pages, out rows);

            Assert.Equal("13800000101", (string)found.Single()["Phone"]);
            Assert.Equal(2, memberTotal);
            Assert.Equal(b.Id.ToString(), (string)inShop.Single()["Id"]);
            Assert.Equal(9, (int)inShop.Single()["ShopId"]);
            Assert.Equal(1, shopTotal);
        }

        [Fact]
        public void MemberOverviewCountsMembersFansCustomersAndLosses()
        {
            string com = TestData.NewCompany();
            var member = TestData.AddMember(com, "13800000111");
            // This Status 0 member is not counted in MemberCount.
            TestData.AddMember(com, "13800000112", m => m.Status = 0);
            // A walk-in order with no member is seeded alongside the members and fans before
            // CustomerCount is checked.
            AddOrder(com, 0, "O-WALKIN", 9, DateTime.Now);
            Exec("INSERT INTO Member_LostRecord (DateAdded, CompanyCode, MemberId, Channel) VALUES (GETDATE(), @c, @m, 1)",
                new SqlParameter("@c", com), new SqlParameter("@m", member.Id));
            AddFan(com, 1);
            AddFan(com, 1);
            AddFan(com, 0);

            JObject overview = Dal.MemberOverview(com, 0);

            Assert.Equal(1, (int)overview["MemberCount"]);
            Assert.Equal(2, (int)overview["FansCount"]);
            Assert.Equal(3, (int)overview["CustomerCount"]);
            // MemberChurnRate is 0.5, one of the two members. FansChurnRate is one unsubscribed
            // fan out of three: 1 / 3 rounded to four places gives 0.3333.
            Assert.Equal(0.5m, (decimal)overview["MemberChurnRate"]);
            Assert.Equal(0.3333m, (decimal)overview["FansChurnRate"]);
        }

        [Fact]
        public void PaySuccessAddsEachOrderToTheMember()
        {
            string com = TestData.NewCompany();
            var member = TestData.AddMember(com, "13800000121", m => m.VipCardNum = "C-1");
            string details = "[{\"ProId\":1,\"ProName\":\"鞋\",\"ProCount\":2,\"ProPrice1\":40,\"Brand\":\"A\",\"Point\":8}]";

            // The first payment finds the member by phone. The next two find it by card number,
            // and the third goes to shop 4 with a fixed order date.
            JObject first = Dal.MemberUpdate4PaySuccess(1, com, "13800000121", "", 3, "店3", "P-1", 80, DateTime.Now, details, 0, 0, 5, "李", 8, out string err1);
            Dal.MemberUpdate4PaySuccess(1, com, "", "C-1", 3, "店3", "P-2", 50, DateTime.Now, "[]", 0, 0, 5, "李", 5, out string err2);
            Dal.MemberUpdate4PaySuccess(1, com, "", "C-1", 4, "店4", "P-4", 20, new DateTime(2026, 1, 2), "[]", 0, 0, 5, "李", 2, out _);

            MemberInfo after = Dal.FindByPrimaryKey(member.Id.ToString());
            Assert.Equal(member.Id.ToString(), (string)first["MemberId"]);
            Assert.Equal("", err1 + err2);
            // Money 80 + 50 + 20 = 150 over 3 orders; points follow the last arguments, 8 + 5 + 2
            // = 15.
            Assert.Equal(150m, after.TotalOrderMoney);
            Assert.Equal(3, after.TotalOrderCount);
            Assert.Equal(15m, after.Points);
            Assert.Equal(3, DALFactory<MemberConsumeHistory>.Instance.Count("where MemberId = " + member.Id));
            var shops = DALFactory<MemberInShopDetail>.Instance.List("where MemberId = " + member.Id).OrderBy(s => s.ShopId);
            // Per shop: shop 3 has 80 + 50 = 130 over 2 orders with 8 + 5 = 13 points; shop 4 has
            // 20, 1 order and 2 points.
            Assert.Equal(new[] { "3 店3 130 2 13", "4 店4 20 1 2" }, shops.Select(s => $"{s.ShopId} {s.ShopName} {s.TotalOrderMoney:0} {s.TotalOrderCount} {s.Points}"));
            // The shop row's LastConsumerDate takes the order date passed in.
            Assert.Equal(new DateTime(2026, 1, 2), shops.Last().LastConsumerDate);
            // Only the first order had detail lines, giving one detail row with ProCount 2.
            Assert.Equal(2, DALFactory<MemberConsumeDetail>.Instance.List("where MemberId = " + member.Id).Single().ProCount);

            // An unknown phone does not throw. It returns an empty MemberId and the not-found
            // message through err.
            JObject none = Dal.MemberUpdate4PaySuccess(1, com, "13900000000", "", 3, "店3", "P-3", 10, DateTime.Now, "[]", 0, 0, 5, "李", 1, out string err);
            Assert.Equal("会员不存在", err);
            Assert.Equal("", (string)none["MemberId"]);
        }

        [Fact]
        public void ReturnTakesTheOrderOffTheMember()
        {
            string com = TestData.NewCompany();
            var member = TestData.AddMember(com, "13800000131");
            // The shop row starts at 500 before the 100 payment, so the return must bring it back
            // to exactly 500, 0 orders and 0 points.
            AddInShop(com, member.Id, 3, 500);
            string details = "[{\"ProId\":1,\"ProCount\":1,\"ProPrice1\":100,\"Point\":10}]";
            Dal.MemberUpdate4PaySuccess(1, com, "13800000131", "", 3, "店3", "R-1", 100, DateTime.Now, details, 0, 5, 5, "李", 10, out _);

            // The return removes the 100 and 10 points that the payment added, taking the member's
            // totals back to zero.
            JObject result = Dal.MemberUpdate4Return(com, "13800000131", "R-1", 100, 100, 1, 5, "李", 10, 3, out string errMsg);

            MemberInfo after = Dal.FindByPrimaryKey(member.Id.ToString());
            Assert.Equal(0m, after.TotalOrderMoney);
            Assert.Equal(0, after.TotalOrderCount);
            Assert.Equal(0m, after.Points);
            MemberInShopDetailInfo shop = DALFactory<MemberInShopDetail>.Instance.List("where MemberId = " + member.Id).Single();
            Assert.Equal((500m, 0, 0), (shop.TotalOrderMoney, shop.TotalOrderCount, shop.Points));
            // The result carries the member, the order's shop and its stored detail lines, along
            // with the coupon flag 1.
            Assert.Equal(member.Id, (int)result["MemberId"]);
            Assert.Equal(3, (int)result["ShopId"]);
            Assert.Equal(1, (int)result["Details"][0]["ProId"]);
            Assert.Equal(1, (int)result["UseWechatPayCoupon"]);
            // The history row of the returned order ends with Status 3.
            Assert.Equal(3, DALFactory<MemberConsumeHistory>.Instance.List("where OrderCode = 'R-1' and CompanyCode = '" + com + "'").Single().Status);

            // An unknown order code throws MyException, with the not-found text at the end of the
            // message.
            var ex = Assert.Throws<MyException>(() => Dal.MemberUpdate4Return(com, "13800000131", "R-404", 1, 1, 1, 5, "李", 0, 3, out _));
            Assert.EndsWith("订单不存在", ex.Message);
        }
    }
}
