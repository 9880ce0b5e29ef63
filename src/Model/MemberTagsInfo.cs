/*
 * Defines a member tag with name, color and display weight, and records whether it is a system tag
 * or is auto-assigned through AutoCondition and AutoValue.
 */
using System;

namespace CydeDex.Model
{
    /// <summary>
    /// 会员标签 (Member_Tag)
    /// </summary>
    public class MemberTagsInfo : BaseModel
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// The Is* flags are ints, not bools, and default to 0.
        /// </summary>
        public int IsAuto { get; set; }
        /// <summary>
        /// AutoValue is a decimal, so thresholds with fractions fit.
        /// </summary>
        public decimal AutoValue { get; set; }
        public int IsShowApp { get; set; }
        public int AutoCondition { get; set; }
        public int IsSystem { get; set; }
        public int SystemType { get; set; }
        public int Weight { get; set; }
        public string corp_tag_id { get; set; }
    }
}
