/*
 * Tests the tag, tag-count, rights-package and point-exchange procedures through the DAL methods
 * that call them, against a fresh company code per test so rows from other tests never match. The
 * private helpers insert the rows the procedures read: shop memberships, fans and rights packages.
 * Member and company rows come from TestData. Each test builds its rows first, calls the procedure
 * one or more times, and then reads the tables back. Refusals show up either as a MyException or
 * as a non-empty out message, and the tests check that a refusal writes nothing.
 */
using System.Linq;
using CydeDex.DAL;
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    /// <summary>
    /// The built-in tag, tag count, rights package and point exchange procedures, through the DAL
    /// methods that call them.
    /// </summary>
    public class TagRightsProcedureTests
    {
        /// <summary>
        /// Links a member to a shop; money becomes that link's TotalOrderMoney, which the
        /// shop-level rules below use to tell consuming members from the rest.
        /// </summary>
        private static void AddToShop(string comCode, int memberId, int shopId, decimal money)
        {
            DALFactory<MemberInShopDetail>.Instance.Insert(new MemberInShopDetailInfo
            {
                DateAdded = DateTime.Now, LastConsumerDate = DateTime.Now, CompanyCode = comCode,
                MemberId = memberId, ShopId = shopId, ShopName = "门店" + shopId, TotalOrderMoney = money
            });
        }

        /// <summary>
        /// Adds a subscribed fan row (subscribe = 1) for the company, matched to members through
        /// openid.
        /// </summary>
        private static void AddFan(string comCode, string openId)
        {
            DALFactory<WxFans>.Instance.Insert(new WxFansInfo { DateAdded = DateTime.Now, CompanyCode = comCode, openid = openId, subscribe = 1 });
        }

        /// <summary>
        /// Inserts a package with one service (ProId 11, 3 uses) and the given vouchers; returns its ProId.
        /// </summary>
        private static int AddBag(string comCode, string vouchers = "[]")
        {
            // The ProId comes from a new Guid's hash, so packages added by different calls rarely
            // share an id.
            int proId = Math.Abs(Guid.NewGuid().GetHashCode());
            DALFactory<MemberRightsBag>.Instance.Insert(new MemberRightsBagInfo
            {
                DateAdded = DateTime.Now, CompanyCode = comCode, Name = "金卡", Price = 99, ProId = proId, ValidDate = 12,
                Services = "[{\"ProId\":11,\"ProCount\":3,\"ProName\":\"洗车\"}]", Vouchers = vouchers
            });
            // The returned ProId is what RightsBagBuy and RightsBagReturn take as their first
            // argument.
            return proId;
        }

        /// <summary>
        /// Builds the filter clause used by List, Count and FindByCondition to pick one member's
        /// rows within the test company.
        /// </summary>
        private static string Where(string comCode, int memberId)
        {
            return "where CompanyCode = '" + comCode + "' and MemberId = " + memberId;
        }

        [Fact]
        public void SystemTagInsertAddsTheBuiltInTagsOnce()
        {
            string comCode = TestData.NewCompany();

            // Called twice on purpose: the assertions below expect exactly one row per built-in
            // tag, so the second call must add nothing.
            DALFactory<MemberTag>.Instance.SystemTagInsert(comCode);
            DALFactory<MemberTag>.Instance.SystemTagInsert(comCode);

            var tags = DALFactory<MemberTag>.Instance.List("where CompanyCode = '" + comCode + "'");
            Assert.Equal(new[] { 1, 2, 3, 6, 7, 8 }, tags.Select(t => t.SystemType).OrderBy(t => t));
            Assert.All(tags, t => Assert.Equal(1, t.IsSystem));

            // Through BaseDAL's helper: true only when the procedure inserted rows.
            var other = new JObject { { "CompanyCode", TestData.NewCompany() } };
            // The first call on a new company inserts the tags and returns true; the repeat
            // inserts no rows and returns false.
            Assert.True(DALFactory<MemberTag>.Instance.ExecuteNonQuery(other, "proc_Mem_SystemMemberTagInsert"));
            Assert.False(DALFactory<MemberTag>.Instance.ExecuteNonQuery(other, "proc_Mem_SystemMemberTagInsert"));
        }

        [Fact]
        public void SysTagUserCountCountsTheCompanyOrTheShop()
        {
            string comCode = TestData.NewCompany();
            var a = TestData.AddMember(comCode, "131", m => m.BirthDay = DateTime.Now.AddYears(-30).ToString("yyyy-MM-dd"));
            TestData.AddMember(comCode, "132", m => { m.TotalOrderMoney = 50; m.DateAdded = DateTime.Now.AddMonths(-2); });
            AddFan(comCode, a.OpenId);
            AddFan(comCode, "other");
            AddToShop(comCode, a.Id, 5, 0);

            // Shop id 0 counts the whole company; a real shop id limits the counts to members
            // linked to that shop.
            JObject all = DALFactory<MemberTag>.Instance.GetSysTagUserCount(comCode, 0);
            JObject shop = DALFactory<MemberTag>.Instance.GetSysTagUserCount(comCode, 5);

            // Counts are read in property order. Company-wide there are two members and two fans,
            // one of them matching member a's openid; only a has the birthday and a shop link, and
            // only the other member has order money and an older join date.
            Assert.Equal("2 2 1 1 1", string.Join(" ", all.Properties().Select(p => (int)p.Value)));
            // Shop 5 holds member a alone, so none of the five counts can exceed 1.
            Assert.Equal("1 1 1 1 1", string.Join(" ", shop.Properties().Select(p => (int)p.Value)));
        }

        [Fact]
        public void MemberListByConditionInAShopFollowsTheRuleAndPages()
        {
            string comCode = TestData.NewCompany();
            var a = TestData.AddMember(comCode, "141");
            var b = TestData.AddMember(comCode, "142");
            var c = TestData.AddMember(comCode, "143");
            AddToShop(comCode, a.Id, 7, 0);
            AddToShop(comCode, b.Id, 7, 30);
            AddToShop(comCode, c.Id, 8, 0);

            // The second argument picks the rule and the last one the shop. Rule 7 in shop 7 keeps
            // only a, the member whose money in that shop is 0; b has 30.
            var noConsume = DALFactory<MemberTag>.Instance.MemberListByCondition(comCode, 7, new PageInfo { PageIndex = 1, PageSize = 10 }, 7);
            var page = new PageInfo { PageIndex = 2, PageSize = 1 };
            // Rule 1 in shop 7 matches a and b. With PageSize 1, page 2 holds the second of those
            // rows, and the method fills TotalRows and TotalPages on the PageInfo passed in.
            var all = DALFactory<MemberTag>.Instance.MemberListByCondition(comCode, 1, page, 7);

            Assert.Equal(new[] { a.Id }, noConsume.Select(m => m.Id));
            Assert.Equal("门店7", noConsume[0].ShopName);
            Assert.Equal(new[] { a.Id }, all.Select(m => m.Id));
            Assert.Equal(2, page.TotalRows);
            Assert.Equal(2, page.TotalPages);
        }

        [Fact]
        public void MemberListByConditionInAShopRefusesAnUnknownRule()
        {
            // Rule 4 is not one the method accepts, so it throws before any query result is used.
            Assert.Throws<MyException>(() => DALFactory<MemberTag>.Instance.MemberListByCondition(TestData.NewCompany(), 4, new PageInfo { PageIndex = 1, PageSize = 10 }, 7));
        }

        [Fact]
        public void TagUserCountInShopCountsTheTaggedMembersOfTheShop()
        {
            string comCode = TestData.NewCompany();
            int tagId = Convert.ToInt32(DALFactory<MemberTag>.Instance.InsertRetIdentity(new MemberTagsInfo { DateAdded = DateTime.Now, CompanyCode = comCode, Name = "老客" }));
            var a = TestData.AddMember(comCode, "151");
            var b = TestData.AddMember(comCode, "152");
            var c = TestData.AddMember(comCode, "153");
            foreach (var m in new[] { a, b })
            {
                DALFactory<MemberUserTags>.Instance.Insert(new MemberUserTagsInfo { DateAdded = DateTime.Now, CompanyCode = comCode, MemberId = m.Id, TagId = tagId });
            }
            AddToShop(comCode, a.Id, 3, 0);
            AddToShop(comCode, c.Id, 3, 0);

            // Tag holders are a and b; shop 3 holds a and c, so only a is counted.
            Assert.Equal(1, DALFactory<MemberUserTags>.Instance.GetTagUserCount_InShop(comCode, 3, tagId));
            // Shop id 0 drops the shop filter and counts both tag holders.
            Assert.Equal(2, DALFactory<MemberUserTags>.Instance.GetTagUserCount_InShop(comCode, 0, tagId));
            // A tag id that does not exist for the company throws instead of returning 0.
            Assert.Throws<MyException>(() => DALFactory<MemberUserTags>.Instance.GetTagUserCount_InShop(comCode, 3, tagId + 1000000));
        }

        [Fact]
        public void RightExchangeUsesTheServiceAndRefusesMoreThanIsLeft()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "161");
            DALFactory<MemberUserRights>.Instance.RightsBagBuy(AddBag(comCode), member.Id, 1, "O1");
            var rights = DALFactory<MemberUserRights>.Instance.FindByCondition(Where(comCode, member.Id));

            // The package grants service 11 three times. Using 2 succeeds and leaves an empty
            // message; the second call asks for 2 when only 1 is left.
            DALFactory<MemberUserRights>.Instance.RightExchange(member.Id, rights.BagId, 11, 2, rights.BagUid, "EX1", "", "备注", 1, "店员", 9, "门店9", comCode, out string ok);
            DALFactory<MemberUserRights>.Instance.RightExchange(member.Id, rights.BagId, 11, 2, rights.BagUid, "EX2", "", "备注", 1, "店员", 9, "门店9", comCode, out string tooMany);

            Assert.Equal("", ok);
            // A refusal comes back as a non-empty out message, not an exception.
            Assert.NotEqual("", tooMany);
            // RestCount 1 is 3 uses minus the 2 from EX1 alone, so the refused call changed
            // nothing.
            Assert.Equal(1, DALFactory<MemberUserRights>.Instance.FindByCondition(Where(comCode, member.Id)).RestCount);
            var uses = DALFactory<MemberRightsUseRecord>.Instance.List(Where(comCode, member.Id));
            // Only EX1 wrote a use record; EX2 wrote none.
            Assert.Equal("EX1 2 9", string.Join(";", uses.Select(u => u.ExchangeOrder + " " + u.ExchangeCount + " " + u.BranchId)));
        }

        [Fact]
        public void RightsBagReturnTakesBackTheCountedBagsOfThatOrder()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "171");
            // Each purchase of this package gives two vouchers from its one entry (Count 2).
            int proId = AddBag(comCode, "[{\"Id\":1,\"Count\":2,\"FaceValue\":50}]");
            // Three purchases, two under order O1 and one under O2: three bags, three rights rows
            // and six vouchers.
            foreach (string order in new[] { "O1", "O1", "O2" })
            {
                DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, member.Id, 1, order);
            }

            // Returns a count of 1 from order O1, so one O1 bag stays.
            DALFactory<MemberUserRights>.Instance.RightsBagReturn(proId, member.Id, 1, "O1");

            var bags = DALFactory<MemberUserRightsBags>.Instance.List(Where(comCode, member.Id));
            Assert.Equal(new[] { "O1", "O2" }, bags.Select(x => x.SourceOrder).OrderBy(x => x));
            Assert.Equal(2, DALFactory<MemberUserRights>.Instance.Count(Where(comCode, member.Id)));
            // Six vouchers minus the two from the returned bag leaves 4.
            Assert.Equal(4, DALFactory<MemberUserVouchers>.Instance.Count(Where(comCode, member.Id)));
            // An order with no bag for this package throws with the procedure's message.
            Assert.Equal("未找到该订单的礼包", Assert.Throws<MyException>(() => DALFactory<MemberUserRights>.Instance.RightsBagReturn(proId, member.Id, 1, "O9")).Message);
        }

        [Fact]
        public void GetUserRightsBagsRecordFiltersAndPages()
        {
            string comCode = TestData.NewCompany();
            var a = TestData.AddMember(comCode, "181");
            var b = TestData.AddMember(comCode, "182");
            int proId = AddBag(comCode);
            DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, a.Id, 1, "O1", 2, "门店2");
            DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, b.Id, 1, "O2", 2, "门店2");
            DALFactory<MemberUserRights>.Instance.RightsBagBuy(proId, a.Id, 2, "O3", 3, "门店3");

            // Shop 2 with phone filter 181 matches only member a's O1 purchase; b's O2 is excluded
            // by phone.
            JObject inShop = DALFactory<MemberUserRightsBags>.Instance.GetUserRightsBagsRecord(comCode, 2, JObject.FromObject(new { Phone = "181" }));
            // Shop 0 covers all shops, so a's O1 and O3 both match; PageSize 1 gives two pages.
            JObject paged = DALFactory<MemberUserRightsBags>.Instance.GetUserRightsBagsRecord(comCode, 0, JObject.FromObject(new { Phone = "181", PageSize = 1 }));

            Assert.Equal(1, (int)inShop["TotalRows"]);
            JToken row = inShop["Data"][0];
            // The row is joined with the package (name, price) and the member (real name).
            Assert.Equal("O1 金卡 会员181", row["SourceOrder"] + " " + row["BagName"] + " " + row["RealName"]);
            Assert.Equal(99m, (decimal)row["Price"]);
            Assert.Equal(2, (int)paged["TotalRows"]);
            Assert.Equal(2, (int)paged["TotalPages"]);
            // The first page holds O3, so O3 sorts ahead of O1.
            Assert.Equal("O3", (string)paged["Data"][0]["SourceOrder"]);
        }

        [Fact]
        public void MemberPointExchangeTakesThePointsOrRefusesWithoutWriting()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "191", m => m.Points = 100);

            DALFactory<MemberExchangeOrder>.Instance.MemberPointExchange("E1", 0, 30, "[]", "兑换", member.Id, 1, "门店1", 1, "店员", comCode, out string ok);
            // After E1 the member has 70 points, so a 100-point exchange is refused through a
            // non-empty message.
            DALFactory<MemberExchangeOrder>.Instance.MemberPointExchange("E2", 0, 100, "[]", "兑换", member.Id, 1, "门店1", 1, "店员", comCode, out string tooFew);

            Assert.Equal("", ok);
            Assert.NotEqual("", tooFew);
            // 100 minus E1's 30 gives 70; the refused E2 took nothing.
            Assert.Equal(70m, DALFactory<Member>.Instance.FindByPrimaryKey(member.Id.ToString()).Points);
            var orders = DALFactory<MemberExchangeOrder>.Instance.List(Where(comCode, member.Id));
            // Only E1 produced an exchange order row.
            Assert.Equal("E1 30", string.Join(";", orders.Select(o => o.OrderCode + " " + o.Points)));

            // BaseDAL's helper sends every value as text.
            var para = new Dictionary<string, string> { { "OrderCode", "E3" }, { "Points", "30" }, { "MemberId", member.Id.ToString() }, { "CompanyCode", comCode } };
            // The same procedure is called with text values for every parameter; it still succeeds
            // and reports an empty message.
            Assert.True(DALFactory<MemberExchangeOrder>.Instance.ExecuteNonQuery(para, "proc_Mem_PointExchange", out string textMsg));
            Assert.Equal("", textMsg);
            // 70 minus E3's 30 gives 40.
            Assert.Equal(40m, DALFactory<Member>.Instance.FindByPrimaryKey(member.Id.ToString()).Points);
        }
    }
}
