/*
 * Carries a user's id, company and branch with two int flags, and has no DateAdded.
 */
namespace CydeDex.Model
{
    /// <summary>
    /// 当前登录用户 (not a table)
    /// </summary>
    public class UserInfo : BaseModel
    {
        public int Id { get; set; }
        public string CompanyCode { get; set; }
        public int BranchId { get; set; }
        /// <summary>
        /// IsBranch and IsAdmin read 0 when unset.
        /// </summary>
        public int IsBranch { get; set; }
        public int IsAdmin { get; set; }
    }
}
