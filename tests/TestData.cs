using CydeDex.DAL;
using CydeDex.Model;

namespace CydeDex.Tests
{
    /// <summary>
    /// Rows that many tests need, each test under its own company code.
    /// </summary>
    internal static class TestData
    {
        internal static string NewCompany()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// Inserts a member through the library and returns it with its new Id.
        /// </summary>
        internal static MemberInfo AddMember(string comCode, string phone, Action<MemberInfo> set = null)
        {
            var member = new MemberInfo
            {
                CompanyCode = comCode, Phone = phone, RealName = "会员" + phone, NickName = "nick" + phone,
                OpenId = "open" + phone, DateAdded = DateTime.Now, BirthDay = "", Tags = "", LevelName = "",
                Status = 1
            };
            set?.Invoke(member);
            member.Id = Convert.ToInt32(DALFactory<Member>.Instance.InsertRetIdentity(member));
            return member;
        }
    }
}
