/*
 * Integration tests that seed rows directly into the PSIDB database, call DAL methods obtained
 * from DALFactory, and check the JSON or data sets they return. Each test starts from a fresh
 * company code from TestData.NewCompany, so rows left by earlier runs never match. Several tests
 * also seed rows under a second company to show that results stay scoped to the company asked for.
 * Rows go in through the reflection-based Insert helper. AddBag creates a rights bag and GiveBag
 * assigns it to a member; both chat tests build the same conversation through AddChats.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using CydeDex.DAL;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    /// <summary>
    /// Only static helpers and independent facts, with no shared fields, so the facts can run in
    /// any order.
    /// </summary>
    public class CouponChatSearchProcedureTests
    {
        /// <summary>
        /// Inserts one row (the object's properties are the columns) and returns its Id.
        /// </summary>
        private static int Insert(string table, object row)
        {
            // The same property array feeds both the column list and the parameter list, so each
            // column always lines up with its own parameter.
            var props = row.GetType().GetProperties();
            // Column names are bracketed so properties such as Key or Level still work as column
            // names. The trailing SELECT @@IDENTITY runs in the same batch and returns the new
            // row's identity. For new { CompanyCode, Name } on Member_Tag the text is INSERT INTO
            // dbo.Member_Tag ([CompanyCode],[Name]) VALUES (@CompanyCode,@Name)SELECT @@IDENTITY.
            string sql = string.Format("INSERT INTO dbo.{0} ({1}) VALUES ({2})SELECT @@IDENTITY", table,
                string.Join(",", props.Select(p => "[" + p.Name + "]")), string.Join(",", props.Select(p => "@" + p.Name)));
            // Values are passed as parameters, not spliced into the text, so Chinese text, JSON
            // and quotes need no escaping.
            SqlParameter[] paras = props.Select(p => new SqlParameter("@" + p.Name, p.GetValue(row))).ToArray();
            // @@IDENTITY comes back as a numeric value, so Convert.ToInt32 turns it into the int
            // Id that the tests compare with the JSON fields.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConfigurationManager.ConnectionStrings["PSIDB"].ConnectionString, CommandType.Text, sql, paras));
        }

        /// <summary>
        /// Creates a company rights bag holding the given discount-rule JSON and returns its Id.
        /// The name is only a fixed prefix plus the rules' length, so two bags can share a name.
        /// </summary>
        private static int AddBag(string comCode, string discountRules)
        {
            return Insert("Member_RightsBag", new { DateAdded = DateTime.Now, CompanyCode = comCode, Name = "礼包" + discountRules.Length, DiscountRules = discountRules });
        }

        /// <summary>
        /// Assigns a bag to a member. A past expireDate gives an expired holding, which the
        /// discount test relies on.
        /// </summary>
        private static void GiveBag(string comCode, int memberId, int bagId, DateTime expireDate)
        {
            Insert("Member_UserRightsBags", new { DateAdded = DateTime.Now, CompanyCode = comCode, BagId = bagId, MemberId = memberId, ExpireDate = expireDate });
        }

        [Fact]
        public void PaySettingIsTheCompanysOwn()
        {
            string comCode = TestData.NewCompany();
            Insert("WX_PaySetting", new { DateAdded = DateTime.Now, CompanyCode = comCode, AppId = "wxA", AppSecret = "secA", MchId = "mchA", Key = "keyA" });
            // A second company's setting with different values is seeded, so a lookup that ignored
            // the company code could return the wrong row.
            Insert("WX_PaySetting", new { DateAdded = DateTime.Now, CompanyCode = TestData.NewCompany(), AppId = "wxB", AppSecret = "secB", MchId = "mchB", Key = "keyB" });

            JObject setting = DALFactory<PaySetting>.Instance.GetPaySetting(comCode);

            // The compact JSON holds exactly these four fields in this order; DateAdded and
            // CompanyCode are not returned.
            Assert.Equal("{\"AppId\":\"wxA\",\"AppSecret\":\"secA\",\"MchId\":\"mchA\",\"Key\":\"keyA\"}", setting.ToString(Newtonsoft.Json.Formatting.None));
            // A company with no setting yields an empty JObject rather than null, since
            // Assert.Empty needs a non-null collection.
            Assert.Empty(DALFactory<PaySetting>.Instance.GetPaySetting(TestData.NewCompany()));
        }

        [Fact]
        public void SearchConditionGivesTheCompanysTagsBrandsLevelsAndBags()
        {
            string comCode = TestData.NewCompany();
            int tagId = Insert("Member_Tag", new { DateAdded = DateTime.Now, CompanyCode = comCode, Name = "常客" });
            // The duplicate Nike and the empty brand check that Brands comes back distinct,
            // without blanks, and sorted, which gives exactly Adidas then Nike.
            foreach (string brand in new[] { "Nike", "Adidas", "Nike", "" })
            {
                Insert("Member_ConsumeDetail", new { DateAdded = DateTime.Now, CompanyCode = comCode, Brand = brand, MemberId = 1 });
            }
            // Puma belongs only to another company and must not show up. MemberId 1 shows that
            // these rows need no real member.
            Insert("Member_ConsumeDetail", new { DateAdded = DateTime.Now, CompanyCode = TestData.NewCompany(), Brand = "Puma", MemberId = 1 });
            int levelId = Insert("Member_Level", new { DateAdded = DateTime.Now, CompanyCode = comCode, Name = "金卡", Level = 2 });
            // A bag with an empty rule list is still listed under RightsBags.
            int bagId = AddBag(comCode, "[]");

            JObject result = DALFactory<MsgSend>.Instance.SearchCondition(comCode);

            Assert.Equal(tagId.ToString(), (string)result["Tags"].Single()["Id"]);
            Assert.Equal("常客", (string)result["Tags"].Single()["Name"]);
            Assert.Equal(new[] { "Adidas", "Nike" }, result["Brands"].Select(b => (string)b));
            Assert.Equal(levelId.ToString(), (string)result["Levels"].Single()["Id"]);
            Assert.Equal(bagId.ToString(), (string)result["RightsBags"].Single()["Id"]);
        }

        [Fact]
        public void MemberSearchAppliesTheFiltersAndPages()
        {
            string comCode = TestData.NewCompany();
            var m1 = TestData.AddMember(comCode, "13900000001", m =>
            {
                // m1 meets every filter of byEverything. It joined 10 days ago, inside JoinDays 5
                // to 20. Its birthday becomes 512 as month*100+day, inside 501 to 531. Its 2
                // orders fall inside 1 to 3, and it has level 5, shop 8 and KF 9.
                m.DateAdded = DateTime.Now.AddDays(-10); m.Gender = 1; m.TotalOrderMoney = 100; m.TotalOrderCount = 2; m.LevelId = 5;
                m.ShopId = 8; m.KFId = 9; m.BirthDay = "1990-05-12"; m.ShopName = "一店"; m.UserNameAdded = "导购甲";
            });
            // m2 fails byMoney on gender, and m3 fails on money (300 is over 200), so byMoney
            // keeps only m1.
            TestData.AddMember(comCode, "13900000002", m => { m.DateAdded = DateTime.Now.AddDays(-2); m.Gender = 2; m.TotalOrderMoney = 10; });
            TestData.AddMember(comCode, "13900000003", m => { m.DateAdded = DateTime.Now.AddDays(-1); m.Gender = 1; m.TotalOrderMoney = 300; m.LevelId = 6; });
            // Tag 41 matches one entry of the list "40,41", so a member needs only one of the
            // listed tags.
            Insert("Member_UserTags", new { DateAdded = DateTime.Now, CompanyCode = comCode, MemberId = m1.Id, TagId = 41 });
            Insert("Member_ConsumeDetail", new { DateAdded = DateTime.Now, CompanyCode = comCode, Brand = "Nike", MemberId = m1.Id });
            // The order falls at 15:00 on the range's end day, so the end bound must cover that
            // whole day.
            Insert("Member_ConsumeHistory", new { DateAdded = DateTime.Now, CompanyCode = comCode, MemberId = m1.Id, OrderDate = new DateTime(2024, 3, 5, 15, 0, 0) });
            GiveBag(comCode, m1.Id, 77, DateTime.Now.AddDays(30));
            // subscribe_time is stored as Unix seconds in a string. Begin and end are the same
            // day, and the noon subscription must still match.
            string subscribed = new DateTimeOffset(new DateTime(2024, 2, 1, 12, 0, 0)).ToUnixTimeSeconds().ToString();
            Insert("WX_Fans", new { DateAdded = DateTime.Now, CompanyCode = comCode, openid = m1.OpenId, subscribe = 1, subscribe_time = subscribed });

            // Three members with PageSize 2 give 2 pages, with one row on page 2. That row is m1,
            // the earliest added, so results run newest first.
            JObject all = DALFactory<MsgSend>.Instance.MemberSearch(comCode, JObject.Parse("{\"PageIndex\":2,\"PageSize\":2}"));
            JObject byMoney = DALFactory<MsgSend>.Instance.MemberSearch(comCode, JObject.Parse("{\"Gender\":1,\"MoneyBegin\":50,\"MoneyEnd\":200}"));
            JObject byEverything = DALFactory<MsgSend>.Instance.MemberSearch(comCode, JObject.Parse(@"{""Tags"":""40,41"",""Favors"":""Nike"",""Levels"":""5"",
                ""TelPhones"":""13900000001,13900000003"",""JoinDaysBegin"":5,""JoinDaysEnd"":20,""BranchId"":8,""SalerId"":9,""BirthdayBegin"":501,""BirthdayEnd"":531,""BagIds"":""77"",
                ""OrderCountBegin"":1,""OrderCountEnd"":3,""LastConsumerDateBegin"":""2024-03-01"",""LastConsumerDateEnd"":""2024-03-05"",
                ""SubscribeDateBegin"":""2024-02-01"",""SubscribeDateEnd"":""2024-02-01""}"));

            Assert.Equal(3, (int)all["TotalRows"]);
            Assert.Equal(2, (int)all["TotalPages"]);
            // Single also proves page 2 holds exactly one row.
            Assert.Equal("13900000001", (string)all["Data"].Single()["Phone"]);
            Assert.Equal("13900000001", (string)byMoney["Data"].Single()["Phone"]);
            JToken found = byEverything["Data"].Single();
            Assert.Equal(1, (int)byEverything["TotalRows"]);
            Assert.Equal(m1.OpenId, (string)found["OpenId"]);
            Assert.Equal("一店", (string)found["ShopName"]);
            Assert.Equal("导购甲", (string)found["UserNameAdded"]);
        }

        [Fact]
        public void CouponsAreTheCardsHeldUnderTheMembersOpenId()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "13900000011");
            // Money is stored in cents: LeastCost 10000 and ReduceCost 1500 come back as 100 and
            // 15. A UseLimit array of {Id} objects becomes RootCateId [5,6].
            Insert("WX_Card", new { DateAdded = DateTime.Now, CompanyCode = comCode, CardId = comCode + "c1", CardType = "CASH", Type = 1, Title = "满100减15",
                LeastCost = 10000, ReduceCost = 1500, UseLimit = "[{\"Id\":5},{\"Id\":6}]", StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31) });
            // A plain UseLimit number such as "7" becomes a one-element RootCateId.
            Insert("WX_Card", new { DateAdded = DateTime.Now, CompanyCode = comCode, CardId = comCode + "c2", CardType = "GENERAL_COUPON", Type = 2, Title = "减5元",
                LeastCost = 0, ReduceCost = 500, UseLimit = "7", StartDate = new DateTime(2024, 2, 1), EndDate = new DateTime(2024, 6, 30) });
            // c1 is held a minute earlier than c2, so ordering by the holding's DateAdded, newest
            // first, puts c2 at index 0. WX_FansCard has no company column, so card ids carry the
            // company code to stay unique per test.
            Insert("WX_FansCard", new { DateAdded = DateTime.Now.AddMinutes(-1), CardId = comCode + "c1", UserCardCode = "u1", OpenId = member.OpenId });
            Insert("WX_FansCard", new { DateAdded = DateTime.Now, CardId = comCode + "c2", UserCardCode = "u2", OpenId = member.OpenId });
            // Another open id holds c1, and that holding must not be counted, which is why the
            // count stays 2.
            Insert("WX_FansCard", new { DateAdded = DateTime.Now, CardId = comCode + "c1", UserCardCode = "u3", OpenId = "someone-else" });

            JArray coupons = DALFactory<WXCards>.Instance.GetCoupon(comCode, member.Id);
            JArray byOpenId = DALFactory<WXCards>.Instance.GetCouponByOpenId(comCode, member.OpenId);

            Assert.Equal(2, coupons.Count);
            Assert.Equal("减5元", (string)coupons[0]["Title"]);
            Assert.Equal(comCode + "c2", (string)coupons[0]["CardId"]);
            Assert.Equal("u2", (string)coupons[0]["UserCardCode"]);
            // Start and end dates come back as date-only strings.
            Assert.Equal(("2024-02-01", "2024-06-30"), ((string)coupons[0]["StartDate"], (string)coupons[0]["EndDate"]));
            Assert.Equal(2, (int)coupons[0]["Type"]);
            Assert.Equal(7, (int)coupons[0]["RootCateId"].Single());
            Assert.Equal(5m, (decimal)coupons[0]["ReduceCost"]);
            Assert.Equal(15m, (decimal)coupons[1]["ReduceCost"]);
            Assert.Equal(100m, (decimal)coupons[1]["LeastCost"]);
            Assert.Equal(new[] { 5, 6 }, coupons[1]["RootCateId"].Select(c => (int)c));
            // GetCouponByOpenId keeps the same newest-first order. Its ExpireDate is the card's
            // EndDate, and its ReduceCost is also converted from cents.
            Assert.Equal(new[] { "u2", "u1" }, byOpenId.Select(c => (string)c["UserCardCode"]));
            Assert.Equal("2024-12-31", (string)byOpenId[1]["ExpireDate"]);
            Assert.Equal("CASH", (string)byOpenId[1]["CardType"]);
            Assert.Equal(15m, (decimal)byOpenId[1]["ReduceCost"]);
        }

        [Fact]
        public void DiscountsComeFromTheMembersUnexpiredBags()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "13900000021");
            var other = TestData.AddMember(comCode, "13900000022");
            // Two unexpired bags both cover category 1, at 9 and 8.5. The result keeps 8.5, the
            // lowest discount per category.
            GiveBag(comCode, member.Id, AddBag(comCode, "[{\"CateId\":1,\"Discount\":9},{\"CateId\":2,\"Discount\":8}]"), DateTime.Now.AddDays(30));
            GiveBag(comCode, member.Id, AddBag(comCode, "[{\"CateId\":1,\"Discount\":8.5}]"), DateTime.Now.AddDays(30));
            // This bag has expired, so its 5 for category 2 is ignored and category 2 stays at 8
            // from the first bag.
            GiveBag(comCode, member.Id, AddBag(comCode, "[{\"CateId\":2,\"Discount\":5}]"), DateTime.Now.AddDays(-1));
            // Another member's bag must not leak in, so category 3 is absent and the count is 2.
            GiveBag(comCode, other.Id, AddBag(comCode, "[{\"CateId\":3,\"Discount\":7}]"), DateTime.Now.AddDays(30));

            JArray discounts = DALFactory<WXCards>.Instance.GetDiscount(comCode, member.Id);

            Assert.Equal(2, discounts.Count);
            Assert.Equal(8.5m, (decimal)discounts.Single(d => (int)d["CateId"] == 1)["Discount"]);
            Assert.Equal(8m, (decimal)discounts.Single(d => (int)d["CateId"] == 2)["Discount"]);
        }

        [Fact]
        public void CouponsAndDiscountsOfAMemberNotInTheCompanyThrow()
        {
            var member = TestData.AddMember(TestData.NewCompany(), "13900000031");
            string comCode = TestData.NewCompany();

            // The member exists, but under another company, so both lookups are company-scoped and
            // throw MyException carrying the same message.
            Assert.Equal("会员不存在", Assert.Throws<MyException>(() => DALFactory<WXCards>.Instance.GetCoupon(comCode, member.Id)).Message);
            Assert.Equal("会员不存在", Assert.Throws<MyException>(() => DALFactory<WXCards>.Instance.GetDiscount(comCode, member.Id)).Message);
        }

        [Fact]
        public void StoredProcedureHelpersHandBackTheRowsOrTheMessage()
        {
            string comCode = TestData.NewCompany();
            var member = TestData.AddMember(comCode, "13900000041");
            GiveBag(comCode, member.Id, AddBag(comCode, "[{\"CateId\":1,\"Discount\":9}]"), DateTime.Now.AddDays(30));
            var dal = DALFactory<WXCards>.Instance;
            const string sp = "proc_Mem_GetDiscountByMemberId";
            JObject good = new JObject { { "CompanyCode", comCode }, { "MemberId", member.Id } };
            // Adding 100000 gives an Id far above any member created here, so the procedure finds
            // no member.
            JObject bad = new JObject { { "CompanyCode", comCode }, { "MemberId", member.Id + 100000 } };
            var badDict = new Dictionary<string, string> { { "CompanyCode", comCode }, { "MemberId", (member.Id + 100000).ToString() } };

            Assert.Single(dal.ExecuteDataset(good, sp).Tables[0].Rows);
            // For a failing call every ExecuteDataset overload returns null; the out overloads
            // also hand back the procedure's message.
            Assert.Null(dal.ExecuteDataset(bad, sp));
            Assert.Null(dal.ExecuteDataset(bad, sp, out string errormsg));
            Assert.Null(dal.ExecuteDataset(badDict, sp, out string iErrorMsg));
            // ExecuteNonQuery returns false both for the failing dictionary call and for the good
            // JObject call.
            Assert.False(dal.ExecuteNonQuery(badDict, sp, out string nonQueryMsg));
            Assert.False(dal.ExecuteNonQuery(good, sp));
            // All three out messages carry the same text that GetCoupon and GetDiscount throw
            // with.
            Assert.Equal(new[] { "会员不存在", "会员不存在", "会员不存在" }, new[] { errormsg, iErrorMsg, nonQueryMsg });
        }

        /// <summary>
        /// Agent "3" chats with members m1 (4 messages, one in April 2024) and m2; agent "7" with m1.
        /// </summary>
        private static (int, int) AddChats(string comCode)
        {
            // Only m1 gets an avatar, which GetChatedMembers returns as AvatarUrl.
            var m1 = TestData.AddMember(comCode, "13900000051", m => m.AvatarUrl = "a1.png");
            // m2 has an empty RealName and a NickName, and its Real field comes back as the
            // NickName.
            var m2 = TestData.AddMember(comCode, "13900000052", m => { m.RealName = ""; m.NickName = "小二"; });
            string id1 = m1.Id.ToString(), id2 = m2.Id.ToString();
            // Fields are fromUserId, FromId, toUserId, ToId, date and text. The member side uses a
            // user name with the member Id; the agent side uses its number for both.
            var msgs = new[]
            {
                ("m1", id1, "3", "3", new DateTime(2024, 3, 1, 9, 0, 0), "你好"),
                ("3", "3", "m1", id1, new DateTime(2024, 3, 2, 9, 0, 0), "您好"),
                ("m1", id1, "3", "3", new DateTime(2024, 3, 31, 9, 0, 0), "谢谢"),
                ("m1", id1, "3", "3", new DateTime(2024, 4, 1, 9, 0, 0), "再见"),
                ("m2", id2, "3", "3", new DateTime(2024, 3, 3, 9, 0, 0), "在吗"),
                ("7", "7", "m1", id1, new DateTime(2024, 3, 4, 9, 0, 0), "回访")
            };
            foreach (var (from, fromId, to, toId, date, text) in msgs)
            {
                // content holds JSON of the form {"content": text}. msgTimestamp is the Unix
                // milliseconds of the same local time stored in DateAdded.
                Insert("Member_ImMsgRecord", new { DateAdded = date, CompanyCode = comCode, fromUserId = from, toUserId = to, FromId = fromId, ToId = toId,
                    objectName = "RC:TxtMsg", content = new JObject { { "content", text } }.ToString(), msgTimestamp = new DateTimeOffset(date).ToUnixTimeMilliseconds() });
            }
            return (m1.Id, m2.Id);
        }

        [Fact]
        public void ImMsgRecordPagesTheChatOfAMemberAndAnAgentInTheDates()
        {
            string comCode = TestData.NewCompany();
            AddChats(comCode);

            // Of m1's four messages with agent 3, the one after the range is dropped, leaving 3
            // rows: 2 pages of 2. Agent 7's message to m1 is also excluded.
            JObject page = DALFactory<ImMsgRecord>.Instance.GetIMMsgRecord(comCode, JObject.Parse(
                "{\"memUser\":\"m1\",\"kfUser\":\"3\",\"startDate\":\"2024-03-01\",\"endDate\":\"2024-03-31\",\"pageIndex\":1,\"pageSize\":2}"));

            Assert.Equal(3, (int)page["TotalRows"]);
            Assert.Equal(2, (int)page["TotalPages"]);
            // Page 1 holds the newest two messages, the end-day message before agent 3's reply.
            // The text is unwrapped from the stored JSON, so the range end includes its own day.
            Assert.Equal(new[] { "谢谢", "您好" }, page["Data"].Select(d => (string)d["content"]));
            Assert.Equal("3", (string)page["Data"][1]["fromUserId"]);
            // msgTimestamp comes back as a string of the stored milliseconds.
            Assert.Equal(new DateTimeOffset(new DateTime(2024, 3, 2, 9, 0, 0)).ToUnixTimeMilliseconds().ToString(), (string)page["Data"][1]["msgTimestamp"]);
        }

        [Fact]
        public void ChatedMembersAreCountedAndListedPerAgent()
        {
            string comCode = TestData.NewCompany();
            var (m1, m2) = AddChats(comCode);

            // Results follow the requested agent order. Agent 9, with no chats, is still listed
            // with a count of "0", and every value is a string.
            JArray counts = DALFactory<ImMsgRecord>.Instance.GetChatedMemberCount(comCode, new[] { 3, 7, 9 });
            JObject members = DALFactory<ImMsgRecord>.Instance.GetChatedMembers(comCode, JObject.Parse("{\"kfUser\":\"3\"}"));

            Assert.Equal("[{\"KFId\":\"3\",\"MemberCount\":\"2\"},{\"KFId\":\"7\",\"MemberCount\":\"1\"},{\"KFId\":\"9\",\"MemberCount\":\"0\"}]",
                counts.ToString(Newtonsoft.Json.Formatting.None));
            // Agent 3's members are m1 then m2, each with its user name as MemberUser.
            Assert.Equal(new[] { m1.ToString(), m2.ToString() }, members["Data"].Select(d => (string)d["Id"]));
            Assert.Equal(new[] { "m1", "m2" }, members["Data"].Select(d => (string)d["MemberUser"]));
            Assert.Equal(new[] { "会员13900000051", "小二" }, members["Data"].Select(d => (string)d["Real"]));
            Assert.Equal("a1.png", (string)members["Data"][0]["AvatarUrl"]);
        }
    }
}
