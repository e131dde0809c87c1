using System;
using System.Text;

namespace LANBERIO
{
    /// <summary>
    /// 农历——头脑机灵的学者编制日历过程中使用的方法称为农历，为了更精准的计算日月等天体的运行，明时正度“取天体的最高点位置周期性变化规律来作为计算的依据。历法离不开回归年和朔望月。地球围绕太阳运行运行一周的时间称之回归年，现代天文学家测得地球绕太阳公转的一个回归年的平均时间是365天5时48分47秒。而月球绕着地球一周的时间称之为月球运行的一周的时间称之为恒星年，假如月亮的东边有一颗恒星，月亮绕着地球转了一周的时间又在东边的恒星旁边再次看到该恒星为一个年，天文学家利用了现代的科技测得结果：月亮绕着地球运行一周的时间平均为 27 
    /// 天 7 小时 43 分 11 秒 5 ， 该 时 间 称 之 为 恒 星 年 。 人 们 在 研 究 发 现 由 于 地 球   
    /// 和 月 亮 的 时 刻 都 在 围 绕 着 太 阳 进 行 公 转 ， 在 公 转 的 过 程 中 月 亮 、 地 球 、   
    /// 太 阳 有 可 能 处 在 不 同 的 三 角 形 位 置 上 。 月 亮 在 这 个 过 程 中 转 动 的 位 置 并 不   
    /// 是 超 出 360°角 ， 这 就 造 成 了 新 月 到 满 月 再 到 下 一 个 新 月 的 时 间 要 比 一 个 恒   
    /// 星 年 还 要 久 ， 测 得 新 月 回 到 新 月 再 到 下 一 个 新 月 的 平 均 时 间 为  29.53059 
    /// 天 。 为 了 照 顾 两 个 不 同 的 周 期 现 象 就 有 了 闰 月 来 填 补 天 数 的 不 足 。  
    /// 农 历 的 特 点 是 1 年 中 大 月 为 30 天 ， 小 月 为 29 天 ； 1 年 从 大 年 初 一  
    /// 开 始 到 大 年 三 十 结 束 ； 一 年 中 12 个 月 进 行 轮 回 。 
    /// </summary>
    public partial class ChineseCalendar
    {
        public ChineseCalendar()
        {
            this.m_dt = DateTime.Now;
        }
        public ChineseCalendar(DateTime dt)
        {
            m_dt = dt;
        }
        System.DateTime m_dt;
        /// <summary>
        /// Setting this later changes every value below, because each property reads m_dt when it
        /// is called.
        /// </summary>
        public System.DateTime DateTime
        {
            get { return m_dt; }
            set { m_dt = value; }
        }
        /// <summary>
        /// Shared by all instances, so every lunar value comes from the .NET
        /// ChineseLunisolarCalendar.
        /// </summary>
        private static System.Globalization.ChineseLunisolarCalendar m_calendar = new System.Globalization.ChineseLunisolarCalendar();
        /// <summary>
        /// 返回传入公历时间的星期简称，
        /// 如：日
        /// </summary>
        public string ShortWeek
        {
            get
            {
                char[] wn = { '日', '一', '二', '三', '四', '五', '六' };
                // DayOfWeek counts from Sunday as 0, which matches the order of this table.
                return new string(wn[(int)m_dt.DayOfWeek], 1);
            }
        }
        /// <summary>
        /// 返回传入公历时间的星期中文名称，
        /// 如：星期日
        /// </summary>
        public string Week
        {
            get
            {
                return "星期" + this.ShortWeek;
            }
        }
        /// <summary>
        /// 返回传入公历时间的年汉字表示
        /// 如：二〇一二年
        /// </summary>
        public string Year
        {
            get
            {
                char[] nn = { '〇', '一', '二', '三', '四', '五', '六', '七', '八', '九' };
                int year = this.m_dt.Year, remainder, quotient;
                StringBuilder ret = new StringBuilder();
                // The loop always runs at least once, so a one-digit year still gives one
                // character. Digits are taken from the lowest up and inserted at the front. For
                // example, 2012 becomes 二〇一二 and then 年 is added.
                do
                {
                    quotient = year / 10;
                    remainder = year - 10 * quotient;
                    ret.Insert(0, new string(nn[remainder], 1));
                    year = quotient;
                } while (year > 0);
                ret.Append("年");
                return ret.ToString();
            }
        }
        /// <summary>
        /// 返回传入公历时间的月汉字表示
        /// 如：一月
        /// </summary>
        public string Month
        {
            get
            {
                // This only looks up the Gregorian month number, so it never shows a leap prefix.
                return new string(ChineseCalendarNumberConvert.UIntToChineseMonth(this.m_dt.Month), 1) + "月";
            }
        }
        /// <summary>
        /// 返回传入公历时间的日汉字表示
        /// 如：十一日
        /// </summary>
        public string Day
        {
            get
            {
                string[] tens = { "", "十", "二十", "三十" };
                int day = this.m_dt.Day;
                return tens[day / 10] + (day % 10 == 0 ? "" : new string(ChineseCalendarNumberConvert.UIntToChineseMonth(day % 10), 1)) + "日";
            }
        }
        /// <summary>
        /// 返回传入公历时间的日期汉字表示（年、月、日）
        /// </summary>
        public string Date
        {
            get
            {
                return Year + Month + Day;
            }
        }
        /// <summary>
        /// 返回传入公历时间的日期简称形式
        /// 如：2012年3月1日
        /// </summary>
        public string ShortDate
        {
            get
            {
                return string.Format("{0}年{1}月{2}日", m_dt.Year, m_dt.Month, m_dt.Day);
            }
        }
        /// <summary>
        /// 返回传入的公历月份对应的农历月份
        /// 如对1月份返回字符串显示“冬月”；
        /// 对闰月返回字符串显示“闰七月”。
        /// </summary>
        public string LunarMonth
        {
            get
            {
                // Within a year that has a leap month, GetMonth counts the leap month as its own
                // slot, giving 1 to 13. The loop below turns that slot back into the month's name
                // number.
                int cMonth = m_calendar.GetMonth(this.m_dt);
                int cYear = m_calendar.GetYear(this.m_dt);
                int leap = 0;
                // Only the first leap slot from 3 up to the current slot is used. If one is found,
                // every later slot moves down by one.
                for (int i = 3; i <= cMonth; i++)
                {
                    if (m_calendar.IsLeapMonth(cYear, i))
                    {
                        leap = i;
                        cMonth--;
                        break;
                    }
                }
                string monthName = new string(ChineseCalendarNumberConvert.LunarToChineseMonth(cMonth));

                string leapName;
                // The prefix is added only when the date falls in the leap slot itself. For
                // example, with the leap slot at 7, slot 7 becomes 6 and leap is 6 + 1, so it
                // shows 闰六月. Slot 9 becomes 8, which is not the leap, so it shows 八月.
                if (leap == cMonth + 1)
                {
                    leapName = "闰";
                }
                else
                {
                    leapName = "";
                }
                return leapName + monthName + "月";
            }
        }
        /// <summary>
        /// 返回农历年
        /// 如：农历一九六五年
        /// </summary>
        public string LunarYear
        {
            get
            {
                StringBuilder ret = new StringBuilder("农历");
                foreach (char ch in m_calendar.GetYear(this.m_dt).ToString())
                {
                    ret.Append("〇一二三四五六七八九"[ch - '0']);
                }
                return ret.Append('年').ToString();
            }
        }
        /// <summary>
        /// 返回农历日
        /// 如：初一、十一、廿二、三十
        /// </summary>
        public string LunarDay
        {
            get
            {
                string[] tens = { "初", "十", "廿", "三" };
                int day = m_calendar.GetDayOfMonth(this.m_dt);
                if (day % 10 == 0)
                {
                    return day == 10 ? "初十" : (day == 20 ? "二十" : "三十");
                }
                return tens[day / 10] + new string(ChineseCalendarNumberConvert.UIntToChineseMonth(day % 10), 1);
            }
        }
        /// <summary>
        /// 返回传入公历阳历对应的农历日期
        /// 如：农历一九六五年十月廿二 
        /// </summary>
        public string LunarDate
        {
            get
            {
                return LunarYear + LunarMonth + LunarDay;
            }
        }
    }

    /// <summary>
    /// 数字到月份汉字的转换
    /// </summary>
    public static class ChineseCalendarNumberConvert
    {
        /// <summary>
        /// 1到12：一…十、冬、腊
        /// </summary>
        public static char UIntToChineseMonth(int n)
        {
            return "〇一二三四五六七八九十冬腊"[n];
        }
        /// <summary>
        /// 农历月名：正、二…十、冬、腊
        /// </summary>
        public static char[] LunarToChineseMonth(int n)
        {
            return new char[] { n == 1 ? '正' : UIntToChineseMonth(n) };
        }
    }
}
