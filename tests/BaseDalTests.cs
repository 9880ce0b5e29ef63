/*
 * Runs the BaseDAL operations of the DAL classes against a live database, always reaching them
 * through the DALFactory<T>.Instance singletons. Each test takes a company code from
 * TestData.NewCompany and limits its rows and conditions to it through Where. The exact counts
 * asserted rely on that code having no rows yet. Between them the tests fix how each overload
 * behaves: JSON-string and model forms of insert and update, deletes by condition, field lists,
 * ordering and paging, neighbour lookup, grouping, and transactions shared by two DALs. The
 * reflection test then writes a filled row through every DAL found in the DAL assembly and
 * compares what is read back; the three views are checked through rows added to their base tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CydeDex.DAL;
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;
using MemberInfo = CydeDex.Model.MemberInfo;

namespace CydeDex.Tests
{
    public class BaseDalTests
    {
        /// <summary>
        /// The condition carries its own WHERE keyword and a leading space. Every DAL call below is
        /// handed conditions in this form, and tests append AND clauses or ORDER BY to it.
        /// </summary>
        private static string Where(string comCode)
        {
            return " WHERE CompanyCode = '" + comCode + "'";
        }

        /// <summary>
        /// InsertRetIdentity gives the new identity as an object, which Convert.ToInt32 turns into
        /// the id later passed to FindByPrimaryKey, Delete or GetNextAndPre as a string or int.
        /// </summary>
        private static int AddLevel(string comCode, string name, int level, decimal reachMoney)
        {
            var info = new MemberLevelInfo { CompanyCode = comCode, Name = name, Level = level, ReachMoney = reachMoney, DateAdded = DateTime.Now, Remark = "" };
            return Convert.ToInt32(DALFactory<MemberLevel>.Instance.InsertRetIdentity(info));
        }

        [Fact]
        public void InsertFormsAddRowsThatFindReadsBack()
        {
            string com = TestData.NewCompany();
            MemberLevel dal = DALFactory<MemberLevel>.Instance;
            // Instance must hand back the same object on every call.
            Assert.Same(dal, DALFactory<MemberLevel>.Instance);

            // The JSON form takes DateAdded as text; the assert below reads it back as the
            // DateTime 2024-01-02 03:04:05.
            int silver = Convert.ToInt32(dal.InsertRetIdentity("{\"CompanyCode\":\"" + com + "\",\"Name\":\"Silver\",\"Level\":1,\"ReachMoney\":100,\"DateAdded\":\"2024-01-02 03:04:05\"}"));
            int gold = Convert.ToInt32(dal.InsertRetIdentity(new MemberLevelInfo { CompanyCode = com, Name = "Gold", Level = 2, ReachMoney = 500, DateAdded = DateTime.Now }));
            // Bronze gives neither ReachMoney nor DateAdded, so the JSON form must accept a subset
            // of the columns.
            Assert.True(dal.Insert("{\"CompanyCode\":\"" + com + "\",\"Name\":\"Bronze\",\"Level\":0}"));
            Assert.True(dal.Insert(new MemberLevelInfo { CompanyCode = com, Name = "Platinum", Level = 3, ReachMoney = 900, DateAdded = DateTime.Now }));

            MemberLevelInfo first = dal.FindByPrimaryKey(silver.ToString());
            Assert.Equal(("Silver", 1, 100m, new DateTime(2024, 1, 2, 3, 4, 5)), (first.Name, first.Level, first.ReachMoney, first.DateAdded));
            Assert.Equal("Gold", dal.FindByPrimaryKey(gold.ToString()).Name);
            // Four rows match. With only a condition the row found is Platinum, the last inserted,
            // while true as the third argument gives Silver, the first. The default order
            // therefore runs newest first and the flag reverses it.
            Assert.Equal("Platinum", dal.FindByCondition(Where(com)).Name);
            Assert.Equal("Silver", dal.FindByCondition(Where(com), null, true).Name);
        }

        [Fact]
        public void UpdateFormsChangeTheChosenRows()
        {
            string com = TestData.NewCompany();
            Member dal = DALFactory<Member>.Instance;
            MemberInfo member = TestData.AddMember(com, "13800000001", m => { m.TotalOrderMoney = 10; m.TotalOrderCount = 1; });
            TestData.AddMember(com, "13800000002");

            // The JSON carries the key Id plus only the column to change, so just RealName is
            // updated.
            Assert.True(dal.Update(new JObject { { "Id", member.Id }, { "RealName", "Renamed" } }.ToString()));
            Assert.Equal("Renamed", dal.FindByPrimaryKey(member.Id.ToString()).RealName);
            // Without Id the JSON form cannot pick a row and must throw MyException rather than
            // update anything.
            Assert.Throws<MyException>(() => dal.Update("{\"RealName\":\"x\",\"Remark\":\"y\"}"));

            MemberInfo found = dal.FindByPrimaryKey(member.Id.ToString());
            found.Remark = "by model";
            // The model form writes the row back whole, keyed by the model's Id.
            Assert.True(dal.Update(found));
            Assert.Equal("by model", dal.FindByPrimaryKey(member.Id.ToString()).Remark);

            // UpdateByCondition returns the number of rows changed: both members of this company.
            Assert.Equal(2, dal.UpdateByCondition("{\"LevelName\":\"VIP\"}", Where(com)));
            // UpdateFieldAddValue adds to the stored values instead of replacing them. With the
            // member's starting totals this gives 10 + 12.5 = 22.5 and 1 + 2 = 3, as asserted
            // below.
            Assert.Equal(1, dal.UpdateFieldAddValue("{\"TotalOrderMoney\":12.5,\"TotalOrderCount\":2}", " WHERE Id = " + member.Id));
            MemberInfo after = dal.FindByPrimaryKey(member.Id.ToString());
            Assert.Equal(("VIP", 22.5m, 3), (after.LevelName, after.TotalOrderMoney, after.TotalOrderCount));
        }

        [Fact]
        public void DeleteByKeyAndByConditionButNotWithAnEmptyCondition()
        {
            string com = TestData.NewCompany();
            MemberLevel dal = DALFactory<MemberLevel>.Instance;
            int first = AddLevel(com, "A", 1, 0);
            AddLevel(com, "B", 1, 0);
            AddLevel(com, "C", 2, 0);

            Assert.True(dal.Delete(first.ToString()));
            Assert.Null(dal.FindByPrimaryKey(first.ToString()));
            // An empty, blank or null condition must delete nothing and return 0 rather than clear
            // the table. The count of 2 that follows (B and C) confirms no row went.
            Assert.All(new[] { "", " ", null }, condition => Assert.Equal(0, dal.DeleteByCondition(condition)));
            Assert.Equal(2, dal.Count(Where(com)));
            // A was deleted above, so Level = 1 now matches only B.
            Assert.Equal(1, dal.DeleteByCondition(Where(com) + " AND Level = 1"));
            Assert.Equal("C", dal.List(Where(com)).Single().Name);
        }

        [Fact]
        public void ListFormsGiveTheRowsFieldsOrderAndPages()
        {
            string com = TestData.NewCompany();
            MemberUserTags dal = DALFactory<MemberUserTags>.Instance;
            // TagIds go in as 1, 3, 2, so insertion order and TagId order differ and the asserts
            // below can tell them apart.
            foreach (var (tagId, name) in new[] { (1, "a"), (3, "c"), (2, "b") })
                dal.Insert(new MemberUserTagsInfo { CompanyCode = com, MemberId = 7, TagId = tagId, TagName = name, TagColor = "red", DateAdded = DateTime.Now });

            // List() has no condition and returns rows of every company, hence the filter on this
            // test's code.
            Assert.Equal(3, dal.List().Count(t => t.CompanyCode == com));
            Assert.Equal(new[] { "a", "c", "b" }, dal.List(Where(com)).Select(t => t.TagName));
            // Sorting on TagId with 1 as the last argument gives c, b, a, i.e. descending. Only Id
            // and TagName are selected, so MemberId is not read and keeps its default 0.
            List<MemberUserTagsInfo> sorted = dal.List("Id,TagName", Where(com), "TagId", 1);
            Assert.Equal(new[] { "c", "b", "a" }, sorted.Select(t => t.TagName));
            Assert.All(sorted, t => Assert.Equal(0, t.MemberId));
            // The fields-and-condition overload without an order yields JSON objects rather than
            // models. They are joined into strings and sorted because the assert does not fix
            // their order.
            Assert.Equal(new[] { "1a", "2b", "3c" }, dal.List("TagId,TagName", Where(com)).Select(j => (string)j["TagId"] + (string)j["TagName"]).OrderBy(s => s));

            // Three rows at two per page: page 2 holds only the third row in insertion order, b.
            // List fills TotalRows = 3 and TotalPages = ceil(3 / 2) = 2 on the PageInfo passed in.
            var page = new PageInfo { PageIndex = 2, PageSize = 2 };
            Assert.Equal("b", dal.List(Where(com), page).Single().TagName);
            Assert.Equal((3, 2), (page.TotalRows, page.TotalPages));
        }

        [Fact]
        public void GetNextAndPreGivesTheNeighboursIds()
        {
            string com = TestData.NewCompany();
            // P0 sits before P1, so the test can check that the previous id is the nearest one and
            // not merely some lower id.
            AddLevel(com, "P0", 1, 0);
            int pre = AddLevel(com, "P1", 1, 0);
            int mid = AddLevel(com, "M", 1, 0);
            int next = AddLevel(com, "N", 1, 0);
            var sc = new SearchCondition();
            sc.AddCondition("CompanyCode", com, OperateType.Equal);

            // The result lists the previous row, then the next. For MemberLevel the Code field is
            // the Id as text.
            JArray result = DALFactory<MemberLevel>.Instance.GetNextAndPre(mid, sc);

            Assert.Equal(new[] { pre, next }, result.Select(j => (int)j["Id"]));
            Assert.Equal(new[] { pre.ToString(), next.ToString() }, result.Select(j => (string)j["Code"]));

            // Order is keyed by OrderCode: Code is that key.
            Order orders = DALFactory<Order>.Instance;
            // The orders are inserted from JSON holding only CompanyCode and OrderCode, so the
            // search condition on CompanyCode applies to them as well.
            int[] ids = new[] { "A1", "A2", "A3" }.Select(code => Convert.ToInt32(orders.InsertRetIdentity(new JObject { ["CompanyCode"] = com, ["OrderCode"] = code }.ToString()))).ToArray();
            Assert.Equal(new[] { ids[0] + " A1", ids[2] + " A3" }, orders.GetNextAndPre(ids[1], sc).Select(j => j["Id"] + " " + j["Code"]));
        }

        [Fact]
        public void GroupCountExistAndScalarSummariseTheRows()
        {
            string com = TestData.NewCompany();
            MemberLevel dal = DALFactory<MemberLevel>.Instance;
            AddLevel(com, "A", 1, 100);
            AddLevel(com, "B", 1, 200);
            AddLevel(com, "C", 2, 500);

            // Level 1 sums ReachMoney to 100 + 200 = 300. The value is read through its text and
            // parsed with the invariant culture, so the current culture's decimal separator cannot
            // change it.
            JArray sums = dal.GroupList("Level", new List<GroupInfo> { new GroupInfo { GType = GroupType.sum, FiledName = "ReachMoney" } }, Where(com));
            Assert.Equal(300m, decimal.Parse((string)sums.Single(j => (string)j["Level"] == "1")["ReachMoney"], CultureInfo.InvariantCulture));
            // FileAliasName names the count column Cnt in the result; level 1 counts its 2 rows.
            JArray counts = dal.GroupAliasList("Level", new List<GroupInfo> { new GroupInfo { GType = GroupType.count, FiledName = "Id", FileAliasName = "Cnt" } }, Where(com));
            Assert.Equal("2", (string)counts.Single(j => (string)j["Level"] == "1")["Cnt"]);

            Assert.Equal(3, dal.Count(Where(com)));
            Assert.True(dal.Exist(Where(com) + " AND Level = 2"));
            Assert.False(dal.Exist(Where(com) + " AND Level = 9"));
            // Scalar takes Name from the first row matched, and the appended ORDER BY makes that
            // C, whose 500 is the highest ReachMoney.
            Assert.Equal("C", dal.Scalar(Where(com) + " ORDER BY ReachMoney DESC", "Name"));
        }

        [Fact]
        public void TransactionAcrossTwoDalsCommitsBothRows()
        {
            string com = TestData.NewCompany();
            var tran = DALFactory<Member>.Instance.CreateTransaction();
            // The connection is taken before Commit so the finally block can still dispose it. For
            // ADO.NET transactions such as SqlTransaction, Connection is null once the transaction
            // has ended.
            var connection = tran.Connection;
            try
            {
                DALFactory<Member>.Instance.Insert(new MemberInfo { CompanyCode = com, Phone = "1", DateAdded = DateTime.Now }, tran);
                DALFactory<MemberLevel>.Instance.Insert(new MemberLevelInfo { CompanyCode = com, Name = "L", DateAdded = DateTime.Now }, tran);
                // Count given the transaction sees the uncommitted row inside it.
                Assert.Equal(1, DALFactory<Member>.Instance.Count(Where(com), tran));
                tran.Commit();
            }
            finally
            {
                connection.Dispose();
            }

            // After the commit both rows are visible through fresh connections, so the two DALs
            // really wrote through one transaction.
            Assert.Equal(1, DALFactory<Member>.Instance.Count(Where(com)));
            Assert.Equal(1, DALFactory<MemberLevel>.Instance.Count(Where(com)));
        }

        [Fact]
        public void RolledBackTransactionLeavesNothing()
        {
            string com = TestData.NewCompany();
            var tran = DALFactory<Member>.Instance.CreateTransaction();
            var connection = tran.Connection;
            try
            {
                DALFactory<Member>.Instance.Insert(new MemberInfo { CompanyCode = com, Phone = "1", DateAdded = DateTime.Now }, tran);
                DALFactory<MemberLevel>.Instance.Insert(new MemberLevelInfo { CompanyCode = com, Name = "L", DateAdded = DateTime.Now }, tran);
                // Rolling back the shared transaction must undo the inserts of both DALs, as the
                // two zero counts below check.
                tran.Rollback();
            }
            finally
            {
                connection.Dispose();
            }

            Assert.Equal(0, DALFactory<Member>.Instance.Count(Where(com)));
            Assert.Equal(0, DALFactory<MemberLevel>.Instance.Count(Where(com)));
        }

        [Fact]
        public void BulkCopyInsertsTheDataTableRows()
        {
            string com = TestData.NewCompany();
            // The columns are named like the table's own and only three are given; the rows are
            // sorted by name before comparing, since their order is not asserted.
            var table = new DataTable();
            table.Columns.Add("CompanyCode", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ReachMoney", typeof(decimal));
            table.Rows.Add(com, "A", 10m);
            table.Rows.Add(com, "B", 20.5m);

            DALFactory<MemberLevel>.Instance.SqlBulkCopyByDatatable(table);

            Assert.Equal(new[] { ("A", 10m), ("B", 20.5m) }, DALFactory<MemberLevel>.Instance.List(Where(com)).Select(l => (l.Name, l.ReachMoney)).OrderBy(t => t.Name));
        }

        /// <summary>
        /// PaySetting names no table; Member_StateChangeLog has no column but Id, so no row can be inserted through it.
        /// </summary>
        private static readonly Type[] NoRowToMap = { typeof(PaySetting), typeof(MemberStateChangeLog) };

        /// <summary>
        /// Model properties the DAL's mapper does not read: they are only written (by RightsBagBuy and MemberLevelAuto).
        /// </summary>
        private static readonly string[] Unmapped = { "MemberUserVouchersInfo.ExpireDate", "MemberUserVouchersInfo.BagUid", "MemberUpdateHistoryInfo.UserIdAdded", "MemberUpdateHistoryInfo.UserNameAdded" };

        /// <summary>
        /// View DALs are left out of the round trip. The second half of
        /// EveryDalMapperReadsBackARowOfItsTable instead fills the tables behind them and reads
        /// each view once.
        /// </summary>
        private static readonly string[] Views = { "VMemberUserRightsBags", "VMemberUserVouchers", "vMemberExchangeOrder" };

        [Fact]
        public void EveryDalMapperReadsBackARowOfItsTable()
        {
            var failures = new List<string>();
            // RoundTrip is private, static and generic, so it is fetched by reflection and closed
            // over each DAL and its model with MakeGenericMethod.
            MethodInfo roundTrip = typeof(BaseDalTests).GetMethod(nameof(RoundTrip), BindingFlags.NonPublic | BindingFlags.Static);
            // Only classes whose direct base is BaseDAL<T> are found, and T is taken as the model.
            // A class deriving through another class would be skipped.
            IEnumerable<Type> dals = typeof(Member).Assembly.GetTypes()
                .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(BaseDAL<>))
                .Except(NoRowToMap).Where(t => !Views.Contains(t.Name));
            foreach (Type dal in dals)
            {
                try
                {
                    // RoundTrip is not an iterator, so its Insert and FindByCondition run inside
                    // Invoke and only the comparison runs when AddRange enumerates. A thrown
                    // exception arrives wrapped in TargetInvocationException; its inner message is
                    // recorded so one failing DAL does not hide the rest.
                    failures.AddRange((IEnumerable<string>)roundTrip.MakeGenericMethod(dal, dal.BaseType.GetGenericArguments()[0]).Invoke(null, null));
                }
                catch (TargetInvocationException ex)
                {
                    failures.Add(dal.Name + ": " + ex.InnerException.Message);
                }
            }
            // All mismatches are reported together in one message, one per line.
            Assert.True(failures.Count == 0, string.Join("\n", failures));

            string com = TestData.NewCompany();
            string where = Where(com);
            // These three member fields reach vMemberExchangeOrder, where ShopName is read back as
            // BranchName and VipCardNum as VIPCardNum.
            MemberInfo member = TestData.AddMember(com, "13900000001", m => { m.VipCardNum = "V1"; m.LevelName = "Gold"; m.ShopName = "East"; });
            int bagId = Convert.ToInt32(DALFactory<MemberRightsBag>.Instance.InsertRetIdentity(new MemberRightsBagInfo { CompanyCode = com, Name = "Bag", Price = 99.5m, DateAdded = DateTime.Now }));
            DALFactory<MemberUserRightsBags>.Instance.Insert(new MemberUserRightsBagsInfo { CompanyCode = com, BagId = bagId, MemberId = member.Id, BagUid = "u1", DateAdded = DateTime.Now, ExpireDate = DateTime.Now });
            int voucherId = Convert.ToInt32(DALFactory<MemberVouchers>.Instance.InsertRetIdentity(new MemberVouchersInfo { CompanyCode = com, Name = "V", FaceValue = 50, DateAdded = DateTime.Now }));
            DALFactory<MemberUserVouchers>.Instance.Insert(new MemberUserVouchersInfo { CompanyCode = com, MemberId = member.Id, VoucherId = voucherId, VoucherName = "V-50", DateAdded = DateTime.Now, ExpireDate = DateTime.Now });
            DALFactory<MemberExchangeOrder>.Instance.Insert(new MemberExchangeOrderInfo { CompanyCode = com, MemberId = member.Id, OrderCode = "E1", Points = 30, DateAdded = DateTime.Now });

            VMemberUserRightsBagsInfo bag = DALFactory<VMemberUserRightsBags>.Instance.FindByCondition(where);
            // The bag view joins the member's RealName and the bag's Price of 99.5 to the user's
            // bag row by BagId and MemberId.
            Assert.Equal((member.RealName, 99.5m, "u1"), (bag.RealName, bag.Price, bag.BagUid));
            VMemberUserVouchersInfo voucher = DALFactory<VMemberUserVouchers>.Instance.FindByCondition(where);
            // FaceValue 50 comes from the voucher found through VoucherId, VoucherName from the
            // user's voucher row.
            Assert.Equal(("V-50", 50), (voucher.VoucherName, voucher.FaceValue));
            vMemberExchangeOrderInfo exchange = DALFactory<vMemberExchangeOrder>.Instance.FindByCondition(where);
            Assert.Equal(("V1", "Gold", "East", 30), (exchange.VIPCardNum, exchange.LevelName, exchange.BranchName, exchange.Points));
        }

        /// <summary>
        /// Inserts a row with a distinct non-default value in every property through TDal.Insert(T),
        /// finds it by its first text property and lists the properties read back wrong.
        /// </summary>
        private static IEnumerable<string> RoundTrip<TDal, TModel>() where TDal : BaseDAL<TModel> where TModel : BaseModel, new()
        {
            // The tag makes each text value unique to this run, so the lookup by the first text
            // property matches only the row just inserted.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            PropertyInfo[] properties = typeof(TModel).GetProperties().Where(p => p.Name != "Id").ToArray();
            var row = new TModel();
            for (int i = 0; i < properties.Length; i++)
            {
                // Nullable properties are unwrapped so that, for example, an int? gets the same
                // kind of value as an int.
                Type type = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                // The index i keeps values distinct across properties. For i = 2, for example, an
                // int gets 900013, a decimal 13.25 and a date 2023-04-07 06:07:08. Any type other
                // than string, int, long or decimal is given a DateTime.
                object value = type == typeof(string) ? properties[i].Name + "-" + tag
                    : type == typeof(int) ? 900011 + i
                    : type == typeof(long) ? 10000000011L + i
                    : type == typeof(decimal) ? 11.25m + i
                    : (object)new DateTime(2023, 4, 5, 6, 7, 8).AddDays(i);
                properties[i].SetValue(row, value);
            }
            TDal dal = DALFactory<TDal>.Instance;
            dal.Insert(row);

            // First throws when the model has no text property, and that surfaces through Invoke
            // as a failure for the DAL.
            PropertyInfo key = properties.First(p => p.PropertyType == typeof(string));
            TModel read = dal.FindByCondition(" WHERE " + key.Name + " = '" + key.GetValue(row) + "'");
            if (read == null)
                return new[] { typeof(TDal).Name + ": row not found" };
            // Equals compares the boxed values, so decimals with different scales such as 11.25
            // and 11.2500 still count as equal. Properties listed in Unmapped are not compared.
            return properties
                .Where(p => !Unmapped.Contains(typeof(TModel).Name + "." + p.Name) && !Equals(p.GetValue(row), p.GetValue(read)))
                .Select(p => typeof(TDal).Name + "." + p.Name + ": wrote " + p.GetValue(row) + ", read " + p.GetValue(read));
        }
    }
}
