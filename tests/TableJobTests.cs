/*
 * Tests a set of member jobs: finding a member by phone and card, automatic tags and level
 * upgrades, order points per category rule, buying a rights bag, and the member and fan lists
 * picked by tag conditions. Each test makes its own company with TestData.NewCompany and filters
 * every read-back through Where, so tests that share the database do not see each other's rows.
 * AddLevel, AddTag, AddPointRule and AddRightsBag each insert one configuration row and return its
 * id or product id for the assertions. OrderLines gives the same three lines to every points test,
 * and ConsumeDetails reads back the detail rows an order saved, sorted to match those lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeDex.DAL;
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    public class TableJobTests
    {
        private static string Where(string comCode)
        {
            // Callers append AND clauses to this company filter.
            return " WHERE CompanyCode = '" + comCode + "'";
        }

        private static int AddLevel(string comCode, string name, decimal reachMoney)
        {
            var info = new MemberLevelInfo { CompanyCode = comCode, Name = name, ReachMoney = reachMoney, DateAdded = DateTime.Now };
            // InsertRetIdentity returns the new row's identity, which is converted to int for
            // comparison with LevelId.
            return Convert.ToInt32(DALFactory<MemberLevel>.Instance.InsertRetIdentity(info));
        }

        private static int AddTag(string comCode, string name, int isAuto, int autoCondition, decimal autoValue)
        {
            // Color is derived from the name so that the copy of the tag saved on a member can be
            // matched against it.
            var info = new MemberTagsInfo { CompanyCode = comCode, Name = name, Color = name + "-color", IsAuto = isAuto, AutoCondition = autoCondition, AutoValue = autoValue, DateAdded = DateTime.Now };
            return Convert.ToInt32(DALFactory<MemberTag>.Instance.InsertRetIdentity(info));
        }

        /// <summary>
        /// Across the points tests, rule 0 serves line categories that have no rule of their own,
        /// and an upper limit of 0 leaves the points uncapped.
        /// </summary>
        private static void AddPointRule(string comCode, int cateId, decimal reachMoney, int pointsGive, int upperLimit)
        {
            DALFactory<MemberPointRule>.Instance.Insert(new MemberPointRuleInfo { CompanyCode = comCode, CateId = cateId, ReachMoney = reachMoney, PointsGive = pointsGive, PointsGiveUpperLimit = upperLimit, DateAdded = DateTime.Now });
        }

        /// <summary>
        /// Lines of 25 (root category 5), 90 (root category 9) and 3 (root category 5).
        /// </summary>
        private static JArray OrderLines()
        {
            // ProPrice1 × ProCount gives each line's amount: 12.5 × 2 = 25, 30 × 3 = 90, 3 × 1 =
            // 3.
            return JArray.Parse("[{\"ProId\":1,\"ProName\":\"A\",\"RootCateId\":5,\"ProPrice1\":12.5,\"ProCount\":2},"
                + "{\"ProId\":2,\"ProName\":\"B\",\"RootCateId\":9,\"ProPrice1\":30,\"ProCount\":3},"
                + "{\"ProId\":3,\"ProName\":\"C\",\"RootCateId\":5,\"ProPrice1\":3,\"ProCount\":1}]");
        }

        private static List<MemberConsumeDetailInfo> ConsumeDetails(string comCode, string orderCode)
        {
            // Sorted by ProId so the rows line up with the lines of OrderLines (ProId 1, 2, 3).
            return DALFactory<MemberConsumeDetail>.Instance.List(Where(comCode) + " AND OrderCode = '" + orderCode + "'").OrderBy(d => d.ProId).ToList();
        }

        private static int AddRightsBag(string comCode, string services, string vouchers)
        {
            // A random product id from 1000000 up to int.MaxValue keeps the bag lookup apart from
            // other tests' bags in the shared database.
            int proId = Random.Shared.Next(1000000, int.MaxValue);
            // ValidDate 12 shows up as an expiry twelve months after the purchase in the buy test.
            DALFactory<MemberRightsBag>.Instance.Insert(new MemberRightsBagInfo { CompanyCode = comCode, Name = "Gold", ProId = proId, ValidDate = 12, Services = services, Vouchers = vouchers, DateAdded = DateTime.Now });
            return proId;
        }

        [Fact]
        public void GetMemberPrefersTheRecordWithTheCard()
        {
            string com = TestData.NewCompany();
            TestData.AddMember(com, "13700000001", m => m.VipCardNum = "C1");
            MemberInfo second = TestData.AddMember(com, "13700000001", m => m.VipCardNum = "C2");

            // Both members share the phone; card C2 must select the second member even though the
            // first has the lower id.
            Assert.Equal(second.Id, DALFactory<Member>.Instance.GetMember(com, "13700000001", "C2").Id);
        }

        [Fact]
        public void GetMemberFallsBackToTheLowestIdAndIsNullForAnUnknownPhone()
        {
            string com = TestData.NewCompany();
            // Backdated a day, so this member is both the older record and the one with the lower
            // id.
            MemberInfo first = TestData.AddMember(com, "13700000001", m => { m.VipCardNum = "C1"; m.DateAdded = DateTime.Now.AddDays(-1); });
            TestData.AddMember(com, "13700000001", m => m.VipCardNum = "C2");
            TestData.AddMember(TestData.NewCompany(), "13700000009");

            // With an empty card or a card that matches nothing (C9), the lowest id wins; a phone
            // that exists only in another company gives null.
            Assert.Equal(first.Id, DALFactory<Member>.Instance.GetMember(com, "13700000001", "").Id);
            Assert.Equal(first.Id, DALFactory<Member>.Instance.GetMember(com, "13700000001", "C9").Id);
            Assert.Null(DALFactory<Member>.Instance.GetMember(com, "13700000009", ""));
        }

        [Fact]
        public void MemberLevelAutoAddsReachedTagsOnceAndMovesToTheHighestReachedLevel()
        {
            string com = TestData.NewCompany();
            int byMoney = AddTag(com, "ByMoney", 1, 1, 100);
            int byCount = AddTag(com, "ByCount", 1, 2, 3);
            AddTag(com, "TooRich", 1, 1, 1000);
            AddTag(com, "Manual", 0, 1, 0);
            int start = AddLevel(com, "L0", 0);
            AddLevel(com, "L1", 100);
            int reached = AddLevel(com, "L2", 500);
            AddLevel(com, "L3", 1000);
            // With TotalOrderMoney 500 and TotalOrderCount 3, the expected tags are ByMoney
            // (condition 1, value 100) and ByCount (condition 2, value 3, so a value equal to the
            // threshold counts), but not TooRich (1000) or the manual tag.
            MemberInfo member = TestData.AddMember(com, "13600000001", m => { m.TotalOrderMoney = 500; m.TotalOrderCount = 3; m.LevelId = start; m.LevelName = "L0"; });

            DALFactory<MemberLevel>.Instance.MemberLevelAuto(member);
            // Runs a second time on the reloaded member: the tags must not be added twice, and a
            // member already at L2 must not be upgraded again.
            DALFactory<MemberLevel>.Instance.MemberLevelAuto(DALFactory<Member>.Instance.FindByPrimaryKey(member.Id.ToString()));

            List<MemberUserTagsInfo> tags = DALFactory<MemberUserTags>.Instance.List(Where(com) + " AND MemberId = " + member.Id);
            Assert.Equal(new[] { (byMoney, "ByMoney", "ByMoney-color"), (byCount, "ByCount", "ByCount-color") }, tags.OrderBy(t => t.TagId).Select(t => (t.TagId, t.TagName, t.TagColor)));
            MemberInfo after = DALFactory<Member>.Instance.FindByPrimaryKey(member.Id.ToString());
            // The thresholds are 0, 100, 500 and 1000; money 500 reaches L0, L1 and L2, so L2 is
            // the highest reached and an equal threshold counts.
            Assert.Equal((reached, "L2"), (after.LevelId, after.LevelName));
            // Single proves the second run wrote no further history row.
            Assert.Equal("自动升级为L2成功", DALFactory<MemberUpdateHistory>.Instance.List(Where(com) + " AND MemberId = " + member.Id).Single().UpdateContent);
        }

        [Fact]
        public void MemberLevelAutoWritesNothingWhenTheLevelIsUnchanged()
        {
            string com = TestData.NewCompany();
            AddLevel(com, "L0", 0);
            int current = AddLevel(com, "L1", 100);
            // 150 reaches L1, which the member already has; LevelName is "kept" rather than L1, so
            // any rewrite of the member would change it.
            MemberInfo member = TestData.AddMember(com, "13600000001", m => { m.TotalOrderMoney = 150; m.LevelId = current; m.LevelName = "kept"; });

            DALFactory<MemberLevel>.Instance.MemberLevelAuto(member);

            Assert.Equal("kept", DALFactory<Member>.Instance.FindByPrimaryKey(member.Id.ToString()).LevelName);
            Assert.Equal(0, DALFactory<MemberUpdateHistory>.Instance.Count(Where(com) + " AND MemberId = " + member.Id));
        }

        [Fact]
        public void GetOrderPointGivesWholeStepsByCategoryRuleCappedAtTheLimit()
        {
            string com = TestData.NewCompany();
            AddPointRule(com, 5, 10, 3, 0);
            AddPointRule(com, 0, 20, 1, 2);
            JArray lines = OrderLines();

            // Line A (category 5): floor(25 / 10) = 2 steps × 3 = 6, uncapped. Line B (category 9,
            // so rule 0 applies): floor(90 / 20) = 4 × 1 = 4, capped at 2. Line C: floor(3 / 10) =
            // 0. The total is 6 + 2 + 0 = 8.
            Assert.Equal(8, DALFactory<MemberPointRule>.Instance.GetOrderPoint(com, "G1", ref lines));

            // Each line's points are also written onto its JSON object under Point.
            Assert.Equal(new[] { 6, 2, 0 }, lines.Select(l => (int)l["Point"]));
            // Every line is saved as a detail row with its points and MemberId 0.
            Assert.Equal(new[] { (6, 0), (2, 0), (0, 0) }, ConsumeDetails(com, "G1").Select(d => (d.ProPoints, d.MemberId)));
        }

        [Fact]
        public void GetOrderPoint1GivesCappedPointsAndRecordsTheMember()
        {
            string com = TestData.NewCompany();
            AddPointRule(com, 5, 10, 3, 0);
            AddPointRule(com, 0, 20, 1, 2);
            JArray lines = OrderLines();

            Assert.Equal(8, DALFactory<MemberPointRule>.Instance.GetOrderPoint1(com, "M1", 42, ref lines));

            Assert.Equal(new[] { 6, 2, 0 }, lines.Select(l => (int)l["Point"]));
            // Same points as the guest form, but each detail row records member 42, and its stored
            // price times count reproduces the line amount (25, 90, 3).
            Assert.Equal(new[] { (6, 42, 25m), (2, 42, 90m), (0, 42, 3m) }, ConsumeDetails(com, "M1").Select(d => (d.ProPoints, d.MemberId, d.ProPrice1 * d.ProCount)));
        }

        [Fact]
        public void GetOrderPointWithoutRulesRecordsEveryLineWithNoPoints()
        {
            string com = TestData.NewCompany();
            JArray guestLines = OrderLines();
            JArray memberLines = OrderLines();

            Assert.Equal(0, DALFactory<MemberPointRule>.Instance.GetOrderPoint(com, "G1", ref guestLines));
            Assert.Equal(0, DALFactory<MemberPointRule>.Instance.GetOrderPoint1(com, "M1", 42, ref memberLines));

            // With no rules both forms return 0 and add no Point key to any line, yet all three
            // lines of each order are still saved with 0 points, and the member form still records
            // member 42.
            Assert.All(guestLines.Concat(memberLines), l => Assert.Null(l["Point"]));
            Assert.Equal(new[] { 0, 0, 0 }, ConsumeDetails(com, "G1").Select(d => d.ProPoints));
            Assert.Equal(new[] { 42, 42, 42 }, ConsumeDetails(com, "M1").Select(d => d.MemberId));
        }

        [Fact]
        public void RightsBagBuyGivesTheBagItsServicesAndVouchersUnderOneUid()
        {
            string com = TestData.NewCompany();
            // Two services and two voucher entries, the second of which has Count 0.
            int proId = AddRightsBag(com, "[{\"ProId\":1,\"ProName\":\"Wash\",\"ProCount\":3},{\"ProId\":2,\"ProName\":\"Wax\",\"ProCount\":1}]",
                "[{\"Id\":7,\"FaceValue\":50,\"Count\":2},{\"Id\":8,\"FaceValue\":20,\"Count\":0}]");
            MemberInfo member = TestData.AddMember(com, "13500000001");
            DateTime before = DateTime.Now;

            DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, member.Id, 1, "ORD1", 3, "Shop3");

            string ofMember = Where(com) + " AND MemberId = " + member.Id;
            MemberUserRightsBagsInfo bag = DALFactory<MemberUserRightsBags>.Instance.List(ofMember).Single();
            // The 32-character BagUid is the one stamped on every right and voucher below.
            Assert.Equal(("Gold", "ORD1", 3, "Shop3", 32), (bag.BagName, bag.SourceOrder, bag.ShopId, bag.ShopName, bag.BagUid.Length));
            // Expiry is twelve months from the call, checked between times taken before and after
            // it with one second of slack on each side.
            Assert.InRange(bag.ExpireDate, before.AddMonths(12).AddSeconds(-1), DateTime.Now.AddMonths(12).AddSeconds(1));
            List<MemberUserRightsInfo> rights = DALFactory<MemberUserRights>.Instance.List(ofMember).OrderBy(r => r.ProId).ToList();
            // Each service becomes one right whose TotalCount and RestCount both equal its
            // ProCount and which expires on the bag's expiry date.
            Assert.Equal(new[] { ("Wash", 3, 3, bag.BagUid, bag.ExpireDate.Date), ("Wax", 1, 1, bag.BagUid, bag.ExpireDate.Date) },
                rights.Select(r => (r.ProName, r.TotalCount, r.RestCount, r.BagUid, r.ExpireDate.Date)));
            JArray vouchers = DALFactory<MemberUserVouchers>.Instance.List("VoucherId,VoucherName,VoucherNum,SendType,Status,BagUid", ofMember);
            Assert.Equal(2, vouchers.Count);
            // Entry 7 with Count 2 gives two vouchers and entry 8 with Count 0 gives none; the
            // name joins the bag name and the face value, SendType and Status are both 1, and
            // every column comes back as a string.
            Assert.All(vouchers, v => Assert.Equal(("7", "Gold-50元代金券", "2", "1", bag.BagUid), ((string)v["VoucherId"], (string)v["VoucherName"], (string)v["SendType"], (string)v["Status"], (string)v["BagUid"])));
            Assert.NotEqual((string)vouchers[0]["VoucherNum"], (string)vouchers[1]["VoucherNum"]);
        }

        [Fact]
        public void RightsBagBuyOfAnUnknownProductThrows()
        {
            string com = TestData.NewCompany();
            MemberInfo member = TestData.AddMember(com, "13500000001");

            // Product -1 matches no bag, so the call must throw, and no bag row may exist for the
            // member.
            Assert.ThrowsAny<Exception>(() => DALFactory<MemberUserRights>.Instance.RightsBagBuy(-1, member.Id, 1, "ORD1"));

            Assert.Equal(0, DALFactory<MemberUserRightsBags>.Instance.Count(" WHERE MemberId = " + member.Id));
        }

        [Fact]
        public void RightsBagBuyWithVoucherTextHoldingNoEntryRollsEverythingBack()
        {
            string com = TestData.NewCompany();
            // The voucher text "[ ]" is a JSON array with no entry; the buy must throw and leave
            // neither a bag nor any rights for the member.
            int proId = AddRightsBag(com, "[{\"ProId\":1,\"ProName\":\"Wash\",\"ProCount\":3}]", "[ ]");
            MemberInfo member = TestData.AddMember(com, "13500000001");

            Assert.ThrowsAny<Exception>(() => DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, member.Id, 1, "ORD1"));

            Assert.Equal(0, DALFactory<MemberUserRightsBags>.Instance.Count(Where(com) + " AND MemberId = " + member.Id));
            Assert.Equal(0, DALFactory<MemberUserRights>.Instance.Count(Where(com) + " AND MemberId = " + member.Id));
        }

        [Fact]
        public void MemberListByConditionPagesTheRuleMembers()
        {
            string com = TestData.NewCompany();
            // Three members: fresh (added now, no money), buyer (order money 50, added 10 days
            // ago) and old (added 40 days ago).
            MemberInfo fresh = TestData.AddMember(com, "13400000001");
            MemberInfo buyer = TestData.AddMember(com, "13400000002", m => { m.TotalOrderMoney = 50; m.DateAdded = DateTime.Now.AddDays(-10); });
            MemberInfo old = TestData.AddMember(com, "13400000003", m => m.DateAdded = DateTime.Now.AddDays(-40));
            MemberTag dal = DALFactory<MemberTag>.Instance;

            var all = new PageInfo { PageIndex = 1, PageSize = 2 };
            // Condition 1 covers all three; page 1 of size 2 gives the first two in order of
            // addition, and the PageInfo passed in gets TotalRows 3 and TotalPages 2 (3 over 2,
            // rounded up).
            Assert.Equal(new[] { fresh.Id, buyer.Id }, dal.MemberListByCondition(com, 1, all, 0).Select(m => m.Id));
            Assert.Equal((3, 2), (all.TotalRows, all.TotalPages));
            var noMoney = new PageInfo { PageIndex = 1, PageSize = 10 };
            // Condition 7 keeps the two members without order money, condition 8 keeps the two
            // added within the last 40 days, and condition 5 matches none.
            Assert.Equal(new[] { fresh.Id, old.Id }, dal.MemberListByCondition(com, 7, noMoney, 0).Select(m => m.Id));
            Assert.Equal((2, 1), (noMoney.TotalRows, noMoney.TotalPages));
            var recent = new PageInfo { PageIndex = 1, PageSize = 10 };
            Assert.Equal(new[] { fresh.Id, buyer.Id }, dal.MemberListByCondition(com, 8, recent, 0).Select(m => m.Id));
            Assert.Equal(2, recent.TotalRows);
            Assert.Empty(dal.MemberListByCondition(com, 5, new PageInfo { PageIndex = 1, PageSize = 10 }, 0));
        }

        [Fact]
        public void FansListByConditionGivesAllFansOrThoseWithoutPhone()
        {
            string com = TestData.NewCompany();
            // o1 has an empty phone and the earlier subscribe_time; o2 has a phone and the later
            // one.
            DALFactory<WxFans>.Instance.Insert("{\"CompanyCode\":\"" + com + "\",\"openid\":\"o1\",\"Phone\":\"\",\"subscribe_time\":\"1700000001\"}");
            DALFactory<WxFans>.Instance.Insert("{\"CompanyCode\":\"" + com + "\",\"openid\":\"o2\",\"Phone\":\"13900000002\",\"subscribe_time\":\"1700000002\"}");
            MemberTag dal = DALFactory<MemberTag>.Instance;

            var all = new PageInfo { PageIndex = 1, PageSize = 10 };
            // Condition 2 returns both fans with the later subscriber first, condition 3 returns
            // only the fan with an empty phone, and condition 1 returns neither.
            Assert.Equal(new[] { "o2", "o1" }, dal.FansListByCondition(com, 2, all).Select(f => f.openid));
            Assert.Equal((2, 1), (all.TotalRows, all.TotalPages));
            Assert.Equal("o1", dal.FansListByCondition(com, 3, new PageInfo { PageIndex = 1, PageSize = 10 }).Single().openid);
            Assert.Empty(dal.FansListByCondition(com, 1, new PageInfo { PageIndex = 1, PageSize = 10 }));
        }
    }
}
