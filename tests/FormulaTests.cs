/*
 * Drives FormulaParser through a subclass that reads variable values from a dictionary and exposes
 * the protected Calculate overload, checking full-width normalising, variable lists, decimal
 * results, IIF and comparisons, error messages, simple expressions and StringFormulaParser.
 */
using System.Collections.Generic;
using LANBERIO;
using Xunit;

public class FormulaTests
{
    class ValueParser : FormulaParser
    {
        public readonly Dictionary<string, decimal> Values = new Dictionary<string, decimal>();
        public ValueParser(string strFormula) : base(strFormula) { }
        /// <summary>
        /// A name missing from Values makes the dictionary throw KeyNotFoundException.
        /// </summary>
        protected override decimal GetVariantValue(string strVariant) => Values[strVariant];
        public decimal CalculateWith(SortedList<string, decimal> mv) => Calculate(mv);
    }

    [Fact]
    public void ParseNormalisesFullWidthAndCalculatesInDecimal()
    {
        var p = new ValueParser("a＊(b+c) ／ 3");
        p.Values["a"] = 1; p.Values["b"] = 0.5m; p.Values["c"] = 0.5m;
        Assert.True(p.Parse(), p.ErrorMsg);
        Assert.Equal("a*(b+c)/3", p.Formula);
        Assert.Equal(new List<string> { "a", "b", "c" }, p.Variables);
        Assert.True(p.Contains("b"));
        Assert.False(p.Contains("d"));
        // 1*(0.5+0.5)/3 gives one third to 28 places, a decimal rather than double result.
        Assert.Equal(0.3333333333333333333333333333m, p.Calculate());
        // Replacement rewrites the literal 3 as 3.0 in the returned text.
        Assert.Equal("x*(b+c)/3.0", p.GetReplaceText(new SortedList<string, string> { { "a", "x" } }));
    }

    [Fact]
    public void ComparisonsAndIifAreHandedToTheExpressionEngine()
    {
        var p = new ValueParser("IIF(a！＝b,a-b,0)");
        p.Values["a"] = 7; p.Values["b"] = 4;
        Assert.True(p.Parse(), p.ErrorMsg);
        Assert.Equal("IIF(a<>b,a-b,0)", p.Formula);
        Assert.Equal(new List<string> { "a", "b" }, p.Variables);
        Assert.Equal(3m, p.Calculate());
    }

    [Fact]
    public void ParseReportsErrors()
    {
        var p = new ValueParser("a+[b]");
        Assert.False(p.Parse());
        Assert.Equal("公式中有非法字符:[", p.ErrorMsg);
        var e = new ValueParser("");
        Assert.False(e.Parse());
        Assert.Equal("公式为空", e.ErrorMsg);
        // Parse succeeds without any values, since nothing is calculated.
        var z = new FormulaParser("a/b");
        Assert.True(z.Parse(), z.ErrorMsg);

        var m = new ValueParser("a+b");
        m.Values["a"] = 1; m.Values["b"] = 2;
        Assert.True(m.Parse());
        // The explicit list is used instead of Values, so b is missing and the message names it.
        var ex = Assert.Throws<System.Exception>(() => m.CalculateWith(new SortedList<string, decimal> { { "a", 1 } }));
        Assert.Equal("找不到变量：b", ex.Message);
    }

    [Fact]
    public void SimpleExpressionUsesName2FormulaThenValues()
    {
        var p = new ValueParser("a*b+2.50");
        p.Values["a"] = 3; p.Values["b"] = 4;
        p.CreateSimpleExpression = true;
        p.Name2Formula["a"] = "(x+y)";
        Assert.True(p.Parse(), p.ErrorMsg);
        // a becomes its Name2Formula text, b its value 4, and 2.50 is written as 2.5; Result still
        // uses a's value: 3*4+2.5 = 14.5.
        Assert.Equal("(x+y)*4+2.5", p.SimpleExpression);
        Assert.Equal(14.5m, p.Result);
    }

    [Fact]
    public void StringFormulaParserReplacesOnlyAssignedNames()
    {
        var p = new StringFormulaParser("'name: ' + name + IIF(Len(name) > 3, ' long', '')");
        // The apostrophe in the value survives, and Len("O'Brien") is 7, above 3, so " long" is
        // added.
        p["name"] = "O'Brien";
        Assert.Equal("name: O'Brien long", p.CalculateString());

        var d = new StringFormulaParser("price * qty");
        d["price"] = 2.5m;
        d["qty"] = 3;
        Assert.Equal(7.5m, d.CalculateDecimal());
    }
}
