/*
 * Evaluates numeric formulas by splitting them into symbols, substituting variable values and
 * handing the resulting text to the DataTable column expression engine through one static
 * single-row table that every instance shares. Setting Formula normalizes the text and clears
 * earlier symbols, Parse tokenizes it and does a trial evaluation, and Calculate fills each
 * variable from GetVariantValue before evaluating. Because the table is static, each Calculate
 * overwrites the expression written by any earlier call, and Result and RealExpression report
 * whatever was written last. StringFormulaParser uses the same table through SetColumnExpression
 * and GetValue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace LANBERIO
{
    public partial class FormulaParser : IDisposable
    {
        private sealed partial class Symbol {
            /// <summary>
            /// m_strName is the text emitted into the expression; for a constant it is the
            /// Decimal2String form of m_dValue.
            /// </summary>
            public TypeEnum m_eType;
            public string m_strName;
            public decimal m_dValue;

            public Symbol(decimal dValue)
            {
                // Example: 5 becomes "5.0" and 2.50 stays "2.50"; this name, not the value, is
                // what the engine text uses.
                this.m_strName = Decimal2String(dValue);
                this.m_eType = TypeEnum.Value;
                this.m_dValue = dValue;
            }
            public Symbol(string strName,TypeEnum eType){
                this.m_strName=strName;
                this.m_eType=eType;
                this.m_dValue=0;
            }
            /// <summary>
            /// 常数在表达式中的写法：固定格式且总带小数点，使表达式按decimal计算
            /// </summary>
            public static string Decimal2String(decimal dValue)
            {
                string str = dValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                return str.IndexOf('.') < 0 ? str + ".0" : str;
            }
        }
        /// <summary>
        /// Token kinds produced by Parse; only Variable entries take substituted values, and Value
        /// entries are formatted differently in the simple text.
        /// </summary>
        private enum TypeEnum {
            Variable,//变量
            Value,//常数
            Operator,//操作符，如+-*/
            Function,//函数，如if
            Bracket,//括号对
        }

        #region "使用DataTable直接实现变量的替换和运算"
        static private DataTable m_dt;//保存计算结果的表，共有2个字段，通过替换列的Expression来实现计算
        static FormulaParser() {
            m_dt = new DataTable();
            // Column "0" is typed decimal and column "1" gets the default string type; Module1
            // chooses the column from bString, while RealExpression reads column 0.
            m_dt.Columns.Add("0", typeof(decimal));
            m_dt.Columns.Add("1");
            // A single row must exist for GetValue to read a computed value from.
            m_dt.Rows.Add(m_dt.NewRow());
            m_astrFunctionArray = new List<string>();
            // IIF is the only built-in function name; CheckLast compares upper-cased text against
            // this list.
            m_astrFunctionArray.Add("IIF");
        }
        #endregion

        #region "DataTable转换为s函数接口"
        internal static void SetColumnExpression(string value, bool bString) {
            // Assigning Expression makes the engine parse the text at once, so a syntax error
            // surfaces as an exception from this assignment.
            m_dt.Columns[Module1.GetFormulaParserColumnIndex(bString)].Expression = value;
        }
        internal static object GetValue(bool bString) {
            return m_dt.Rows[Module1.GetFormulaParserValueIndex()][Module1.GetFormulaParserColumnIndex(bString)];
        }
        static decimal Value {
            get {
                // The computed cell is unboxed, so the selected column must hold a decimal.
                return (decimal)GetValue(false);
            }
        }
        static string ColumnExpression {
            set {
                SetColumnExpression(value, false);
            }
        }
        #endregion

        #region "内建函数支持"
        private static List<string> m_astrFunctionArray;
        static private List<string> FunctionArray {
            get {
                return m_astrFunctionArray;
            }
        }
        #endregion

        #region "构造和析构"
        private List<Symbol> m_asArray;
        private string m_strFormula;
        private string m_strErrorMsg;
        /// <summary>
        /// The constructor only normalizes and stores the formula; Parse must run before Variables,
        /// Contains or Calculate see any symbols.
        /// </summary>
        public FormulaParser(string strFormula)
        {
            Initial();
            Formula = strFormula;
        }
        public FormulaParser()
        {
            Initial();
        }
        protected virtual void Dispose(bool disposing) {
		}
        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
        void Initial()
        {
            m_asArray=new List<Symbol>();
            m_strFormula = null;
            m_strErrorMsg = null;
            m_bCreateSimpleExpression = false;
            m_strSimpleExpression = null;
            _mapName2Formula = new SortedList<string, string>();
        }

        #endregion

        #region "属性接口"
        public string ErrorMsg {
            get {
                return m_strErrorMsg;
            }
        }
        public string Formula
        {
            get { return m_strFormula; }
            set
            {
                //转换数方便的格式为数据库能识别的格式
                if (!System.Object.ReferenceEquals(this.m_strFormula,value)&&string.Compare(this.m_strFormula,value)!=0)
                {
                    if(value!=null){
                        StringBuilder sb=new StringBuilder(value);
                        // Spaces and line breaks are removed and full-width signs become ASCII,
                        // then equality and inequality are rewritten for the engine: "x != y"
                        // gives "x<>y", "a == b" gives "a=b"; because "！" becomes "!" first, a
                        // full-width "！＝" also ends as "<>".
                        sb.Replace(" ","")
                                        .Replace("\r","")
                                        .Replace("\n","")
                                        .Replace("／","/")
                                        .Replace("＊","*")
                                        .Replace("＞",">")
                                        .Replace("＜","<")
                                        .Replace("！","!")
                                        .Replace("＝＝","=")
                                        .Replace("＝","=")
                                        .Replace("==","=")
                                        .Replace("!=","<>")
                                        .Replace("％","%").Replace("%%", "%");
                        value = sb.ToString();
                    }

                    // A second comparison runs after normalization, because text differing only in
                    // spaces or full-width characters can normalize to the current formula, and
                    // then the parsed symbols are kept.
                    if (!System.Object.ReferenceEquals(this.m_strFormula, value)&&string.Compare(this.m_strFormula, value) != 0)
                    {
                        this.m_strFormula = value;
                        // After clearing, Variables is empty until Parse runs again;
                        // SimpleExpression is not cleared here.
                        this.m_asArray.Clear();
                        this.m_strErrorMsg = null;
                        this._mapName2Formula.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 取得原始公式中包含的所有变量存储到列表中
        /// </summary>
        /// <returns></returns>
        public List<string> Variables {
            get {
                // Distinct variable names in order of first appearance; for example "a+b*a" gives
                // a, b.
                List<string> ar = new List<string>();
                for (int i = 0; i < this.m_asArray.Count; i++)
                {
                    Symbol s = this.m_asArray[i];
                    if (s.m_eType == TypeEnum.Variable && !ar.Contains(s.m_strName))
                    {
                        ar.Add(s.m_strName);
                    }
                }
                return ar;
            }
        }

        /// <summary>
        /// 判断变量包含访问
        /// </summary>
        /// <param name="strVariant">判断的变量名</param>
        /// <returns></returns>
        public bool Contains(string strVariant)
        {
            for (int i = 0; i < this.m_asArray.Count; i++)
            {
                Symbol symbol=this.m_asArray[i];
                // string.Compare without options is case-sensitive, so "A" and "a" are different
                // variables.
                if (symbol.m_eType == TypeEnum.Variable && string.Compare(symbol.m_strName, strVariant) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rebuilds the formula from symbols, replacing variables found in map with their text;
        /// other symbols use their stored names, so constants come out in Decimal2String form, e.g.
        /// "a*2" with a mapped to "x" gives "x*2.0".
        /// </summary>
        public string GetReplaceText(SortedList<string, string> map)
        {
            string str;//变量
            StringBuilder sb = new StringBuilder();
            foreach (Symbol s in this.m_asArray)
            {
                if (s.m_eType == TypeEnum.Variable)
                {
                    if (map.TryGetValue(s.m_strName, out str))
                    {
                        sb.Append(str);
                        continue;
                    }
                }
                sb.Append(s.m_strName);
            }
            return sb.ToString();
        }
        protected void Throw(string strMsg)
        {
            throw new System.Exception(strMsg);
        }

        /// <summary>
        /// With bSimpleText false this builds the engine text, where variable values and constants
        /// both carry a decimal point; with true it builds display text, where a Name2Formula entry
        /// wins over a value and numbers use "G0". Example "a*2" with a=3: engine text "3.0*2.0",
        /// simple text "3*2". A variable found in neither map throws, which Parse turns into
        /// ErrorMsg.
        /// </summary>
        private string GetRealString(SortedList<string, decimal> mv, bool bSimpleText)
        {
            StringBuilder sb = new StringBuilder();
            Symbol s;
            for (int i = 0; i < this.m_asArray.Count; i++)
            {
                s = this.m_asArray[i];
                switch (s.m_eType)
                {
                    case TypeEnum.Variable://变量类型
                        if (bSimpleText && this._mapName2Formula.ContainsKey(s.m_strName))
                        {
                            sb.Append(this._mapName2Formula[s.m_strName]);
                        }
                        else if (mv != null && mv.ContainsKey(s.m_strName))
                        {
                            if (bSimpleText)
                            {
                                sb.Append(mv[s.m_strName].ToString("G0"));//不用科学表示法
                            }
                            else
                            {
                                sb.Append(Symbol.Decimal2String(mv[s.m_strName]));
                            }

                        }
                        else
                        {
                            throw new System.Exception("找不到变量：" + s.m_strName);
                        }
                        break;
                    case TypeEnum.Value:
                        if (bSimpleText)
                        {
                            sb.Append(s.m_dValue.ToString("G0"));
                        }
                        else
                        {
                            sb.Append(s.m_strName);//常数和操作符使用原字符来完成*除分等表达式的处理，不用自己做计算，这样尽可能保持和程序语言（C#）的计算一致
                        }
                        break;
                    case TypeEnum.Operator:
                    case TypeEnum.Function:
                    case TypeEnum.Bracket:
                        sb.Append(s.m_strName);//常数和操作符使用原字符来完成*除分等表达式的处理，不用自己做计算，这样尽可能保持和程序语言（C#）的计算一致
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 表达式引擎不按数字、名称、操作符或括号理解的字符
        /// </summary>
        private static readonly char[] m_aChars = { '[', ']', '\'', '"', '#', '{', '}', '\\', ';', ':', '?', '&', '|', '^', '~', '$', '@', '`' };
        private char[] Chars {
            get {
                return m_aChars;
            }
        }

        /// <summary>
        /// 提交暂存的文本：数字为常数，FunctionArray中的为函数，其它为变量
        /// </summary>
        private void CheckLast(ref string strVariant)
        {
            // Empty pending text means two separators in a row, such as ")*"; nothing is added.
            if (strVariant.Length == 0) {
                return;
            }
            decimal dValue;
            // Only digits and a decimal point are accepted, so "12.5" becomes a constant while
            // "1e3" or "1,000" becomes a variable name.
            if (decimal.TryParse(strVariant, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out dValue)) {
                this.m_asArray.Add(new Symbol(dValue));
            } else if (FunctionArray.Contains(strVariant.ToUpperInvariant())) {
                this.m_asArray.Add(new Symbol(strVariant, TypeEnum.Function));
            } else {
                this.m_asArray.Add(new Symbol(strVariant, TypeEnum.Variable));
            }
            strVariant = "";
        }

        private int GetCharIndex(char ch)
        {
            // Parse switches on this category: 1 for a bracket, 2 for an operator, anything else
            // for a character of a name or number.
            return Module1.GetFormulaCharCategory(ch);
        }

        #region "公式分解和赋值"
        public bool Parse()
        {
            try {
                //新方案使用Data.DataColumn中的Expression实现计算
                #region "格式化数据"
                if (m_strFormula == null || m_strFormula.Length == 0) {
                    this.Throw("公式为空");
                }
                {
                    // The whole formula is rejected at the first disallowed character, and only
                    // that one character is reported.
                    int index = this.m_strFormula.IndexOfAny(this.Chars);
                    if (index != -1) {
                        string s= m_strFormula.Substring(index, 1);
                        this.Throw("公式中有非法字符:" + s);
                    }
                }
                #endregion
                // Clearing before tokenizing keeps a repeated Parse from appending symbols twice.
                this.m_asArray.Clear();
                #region "分析公式中的字符，分离变量"
                string strVariant="";
                for (int i=0;i<this.m_strFormula.Length;i++) {
                    // Characters outside categories 1 and 2 collect in strVariant; each bracket or
                    // operator first commits the pending text through CheckLast and then becomes
                    // its own one-character symbol.
                    switch(GetCharIndex(this.m_strFormula[i])){
                    default:
                        string s =m_strFormula.Substring(i, 1);
                        strVariant += s;//更新变量表
                        break;
                    case 1:
                        {
                            this.CheckLast(ref strVariant);
                            //处理括号
                            this.m_asArray.Add(new Symbol(this.m_strFormula.Substring(i, 1), TypeEnum.Bracket));
                        }
                        break;
                    case 2:
                        {
                            //提交变量
                            this.CheckLast(ref strVariant);
                            this.m_asArray.Add(new Symbol(this.m_strFormula.Substring(i, 1),TypeEnum.Operator));
                        }
                        break;
                    }
                }
                #endregion
                // Commits the text after the last separator, such as a trailing name or number.
                this.CheckLast(ref strVariant);
                // A trial evaluation checks the syntax through the DataTable expression engine,
                // with values taken from GetVariantValue; a division by a zero value is no syntax error.
                try {
                    this.Calculate();
                } catch (DivideByZeroException) {
                }
            } catch (Exception e) {
                // Any failure, including unknown variables and engine errors from the trial run,
                // becomes ErrorMsg and a false result; symbols already built stay in the list.
                this.m_strErrorMsg = e.Message;
                return false;
            }
            return true;
        }
        protected decimal Calculate(SortedList<string, decimal> mv) {
            // The column expression is written first; SimpleExpression is rebuilt only when
            // CreateSimpleExpression is set, and otherwise keeps its last value.
            SetColumnExpression(this.GetRealString(mv, false), false);
            if (this.m_bCreateSimpleExpression) {
                m_strSimpleExpression = this.GetRealString(mv, true);
            }
            return Value;
        }
        #endregion
        public decimal Calculate()
        {
            List<string>variables=this.Variables;
            SortedList<string, decimal> map=new SortedList<string, decimal>();
            for (int i = 0; i < variables.Count;i++) {
                string s = variables[i];
                // GetVariantValue is called once for each distinct variable.
                map[s] = GetVariantValue(s);
            }
            return Calculate(map);
        }
        /// <summary>
        /// 保存最后一次计算的结果
        /// </summary>
        public decimal Result
        {
            // Reads the shared cell again, so after another instance has calculated, the value
            // returned is that instance's result.
            get { return Value; }
        }
        /// <summary>
        /// 得到完整的表达式
        /// </summary>
        public string RealExpression
        {
            // Reads column 0 directly, while Calculate writes to the column that
            // Module1.GetFormulaParserColumnIndex(false) returns.
            get { return m_dt.Columns[0].Expression; }
        }
        private string m_strSimpleExpression = null;
        /// <summary>
        /// 得到简化的表达式
        /// </summary>
        public string SimpleExpression { 
            get { return m_strSimpleExpression; }
            set { m_strSimpleExpression = value; }
        }
        private bool m_bCreateSimpleExpression = false;
        /// <summary>
        /// 计算结果时，同时生成简化表达式
        /// </summary>
        public bool CreateSimpleExpression { 
            get{return m_bCreateSimpleExpression;}
            set{m_bCreateSimpleExpression=value;}
        }
        /// <summary>
        /// Keyed by variable name and cleared whenever Formula changes.
        /// </summary>
        private SortedList<string, string> _mapName2Formula;
        /// <summary>
        ///用于保存变量对应的表达式，生成简化表达式时优先使用表达式代替变量
        /// </summary>
        public SortedList<string, string> Name2Formula { get { return _mapName2Formula; } }
        #endregion
        protected virtual decimal GetVariantValue(string strVariant)
        {
            // The base returns 0 for every variable, so Parse's trial run and Calculate on a plain
            // FormulaParser use zeros; an override supplies the real values.
            return 0;
        }
    }
}
