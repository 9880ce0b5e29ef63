/*
 * Turns a Gregorian DateTime into lunar year, month and day text by reading one shared
 * ChineseLunisolarCalendar and indexing the fixed name tables.
 */
using System;
using System.Globalization;

namespace CydeDex.utility
{
    /// <summary>
    /// 农历日期
    /// </summary>
    public static class ChineseDate
    {
        private static readonly ChineseLunisolarCalendar _calendar = new ChineseLunisolarCalendar();
        private const string Stems = "甲乙丙丁戊己庚辛壬癸";
        private const string Branches = "子丑寅卯辰巳午未申酉戌亥";
        private static readonly string[] Months = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" };
        private static readonly string[] Days =
        {
            "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
            "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
            "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十"
        };

        /// <summary>
        /// 农历日期文本，如“丙午年十月廿四”；超出农历历法范围（1901-2100）返回 ""
        /// </summary>
        public static string GetChineseDateTime(DateTime date)
        {
            // The calendar's Get methods throw outside this range, so the check must come first.
            if (date < _calendar.MinSupportedDateTime || date > _calendar.MaxSupportedDateTime)
                return "";
            int year = _calendar.GetYear(date);
            int month = _calendar.GetMonth(date);
            int day = _calendar.GetDayOfMonth(date);
            int sexagenary = _calendar.GetSexagenaryYear(date);
            // GetMonth 在闰年里把闰月也计数：闰月序号为 leapMonth，其后各月序号加一
            int leapMonth = _calendar.GetLeapMonth(year);
            string leap = "";
            // Example: GetLeapMonth returning 5 means the leap month follows month four, so month
            // 5 prints as 闰 plus 四, month 6 prints as 五, and months 1–4 are unchanged.
            if (leapMonth > 0 && month >= leapMonth)
            {
                if (month == leapMonth)
                    leap = "闰";
                month--;
            }
            // Stem and branch numbers are 1-based (1–10, 1–12), hence minus one; a lunar month
            // never exceeds 30 days, the length of Days.
            return Stems[_calendar.GetCelestialStem(sexagenary) - 1].ToString()
                + Branches[_calendar.GetTerrestrialBranch(sexagenary) - 1] + "年"
                + leap + Months[month - 1] + "月" + Days[day - 1];
        }
    }
}
