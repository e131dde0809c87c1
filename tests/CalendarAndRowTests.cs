/*
 * Checks ChineseCalendar's Gregorian and lunar names for fixed dates, including a leap month and
 * the days around the lunar new year, and checks that DataRowDataEquals shows one field while
 * comparing and converting by another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LANBERIO;
using Xunit;

public class CalendarAndRowTests
{
    [Fact]
    public void ChineseCalendarGivesGregorianAndLunarNames()
    {
        var c = new ChineseCalendar(new DateTime(1965, 11, 14));
        Assert.Equal("星期日", c.Week);
        Assert.Equal("一九六五年", c.Year);
        Assert.Equal("冬月", c.Month);
        Assert.Equal("十四日", c.Day);
        Assert.Equal("一九六五年冬月十四日", c.Date);
        Assert.Equal("1965年11月14日", c.ShortDate);
        Assert.Equal("农历一九六五年十月廿二", c.LunarDate);
    }

    [Fact]
    public void LeapMonthAndRoundDays()
    {
        var c = new ChineseCalendar(new DateTime(2023, 4, 1));
        Assert.Equal("闰二月", c.LunarMonth);
        Assert.Equal("农历二〇二三年闰二月十一", c.LunarDate);
        c.DateTime = new DateTime(2023, 5, 19);   // 四月初一 after the leap month
        Assert.Equal("四月", c.LunarMonth);
        Assert.Equal("初一", c.LunarDay);
        c.DateTime = new DateTime(2023, 5, 28);
        Assert.Equal("初十", c.LunarDay);
        Assert.Equal("二十八日", c.Day);
        // 22 January 2023 opens 正月, while two days earlier still falls in 腊月 of the lunar year
        // before.
        c.DateTime = new DateTime(2023, 1, 22);
        Assert.Equal("正月", c.LunarMonth);
        c.DateTime = new DateTime(2023, 1, 20);
        Assert.Equal("腊月", c.LunarMonth);
        Assert.Equal("廿九", c.LunarDay);
        Assert.Equal("二十日", c.Day);
    }

    [Fact]
    public void DataRowDataShowsAndMatchesByValue()
    {
        var dt = new DataTable();
        dt.Columns.Add("ID", typeof(int));
        dt.Columns.Add("Name", typeof(string));
        DataRow dr = dt.Rows.Add(5, "five");
        // The asserts below show ToString reading the constructor's field (Name) while Equals and
        // the conversions use ValueField (ID) as an Int32.
        var item = new DataRowDataEquals(dr, "Name") { ValueField = "ID", TypeCode = TypeCode.Int32 };
        Assert.Equal("five", item.ToString());
        Assert.True(item.Equals(5));
        Assert.False(item.Equals(6));
        // A DataRowData over the ID column of the same row counts as equal.
        Assert.True(item.Equals(new DataRowData(dr, "ID")));
        // The expected index 2 shows that neither "x" nor 4 is taken as equal to item.
        Assert.Equal(2, new List<object> { "x", 4, item }.IndexOf(item));
        Assert.Equal(5L, Convert.ToInt64(item));
        Assert.Equal("5", Convert.ChangeType(item, typeof(string)));
    }
}
