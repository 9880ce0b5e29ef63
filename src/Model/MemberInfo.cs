/*
 * The member record used by the example program: identity and contact details, points, balance,
 * level, tags, shop and KF assignment, and order totals. The example sets only CompanyCode, Phone,
 * RealName, Status, DateAdded, TotalOrderMoney and TotalOrderCount, and every other property keeps
 * its default.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员 (Member)
    /// </summary>
    public class MemberInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string AvatarUrl { get; set; }
        public string RealName { get; set; }
        public int Gender { get; set; }
        public string NickName { get; set; }
        public string OpenId { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// BirthDay is a string, not a DateTime, and Age is a separate int, so nothing here keeps
        /// them consistent.
        /// </summary>
        public string BirthDay { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Points and ServicePoints are decimals, unlike the int points on the per-shop and history
        /// records.
        /// </summary>
        public decimal Points { get; set; }
        public int ShopId { get; set; }
        public string ShopName { get; set; }
        public string Remark { get; set; }
        public int Age { get; set; }
        public decimal TotalOrderMoney { get; set; }
        public int TotalOrderCount { get; set; }
        public int UserIdAdded { get; set; }
        public string UserNameAdded { get; set; }
        public int LevelId { get; set; }
        public string LevelName { get; set; }
        /// <summary>
        /// Tags is one string, held apart from any MemberUserTagsInfo objects.
        /// </summary>
        public string Tags { get; set; }
        public decimal Balance { get; set; }
        public string VipCardNum { get; set; }
        public int Source { get; set; }
        public int KFId { get; set; }
        public string KFName { get; set; }
        public decimal ServicePoints { get; set; }
        public string corp_user_id { get; set; }
        public string IDCard { get; set; }
    }
}
