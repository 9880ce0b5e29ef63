/*
 * Pairs a CardId with a user card code and has no CompanyCode.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 粉丝卡券 (WX_FansCard)
    /// </summary>
    public class WXCardsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CardId { get; set; }
        public string UserCardCode { get; set; }
    }
}
