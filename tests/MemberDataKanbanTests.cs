/*
 * Calls MemberDataKanban for company KANBAN with no seeded rows and checks that it returns the
 * fixed sample figures, including a chain comparison of 0.3113.
 */
using CydeDex.DAL;
using CydeDex.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    public class MemberDataKanbanTests
    {
        [Fact]
        public void KanbanGivesTheSampleFiguresWithoutADatabase()
        {
            JObject kanban = DALFactory<Member>.Instance.MemberDataKanban(new UserInfo { CompanyCode = "KANBAN" }, 0);

            Assert.Equal(1, (int)kanban["NewMemberCount"]);
            Assert.Equal(0.3113m, (decimal)kanban["MemberChainComparison"]);
            Assert.Equal("示例专卖店", (string)kanban["CouponOverview"]["Coupon"][0]["Name"]);
        }
    }
}
