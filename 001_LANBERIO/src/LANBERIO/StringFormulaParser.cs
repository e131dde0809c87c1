/*
 * Evaluates a formula that may mix strings and numbers: values assigned through the indexer
 * replace matching names in the formula text, and the result is computed by FormulaParser's shared
 * DataTable in the column chosen for string or decimal results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace LANBERIO {
    public sealed partial class StringFormulaParser {
        #region "构造和析构"
        private StringBuilder m_sb;
        /// <summary>
        /// Values by name; Variables lists only these assigned names, not the names found in the
        /// formula.
        /// </summary>
        private SortedList<string, object> m_map;
        private void Initial() {
            this.m_sb = new StringBuilder();
            this.m_map = new SortedList<string, object>();
        }
        private static Regex m_regex = null;
        public StringFormulaParser(string strFormula)
        {
            Initial();
            this.m_sb.Append(strFormula);
        }
        public StringFormulaParser() {
            Initial();
        }
        #endregion

        #region "属性接口"
        public List<string> Variables {
            get {
                return new List<string>(m_map.Keys);
            }
        }

        public object this[string strVar]
        {
            set
            {
                m_map[strVar] = value;
            }
        }

        public string Formula
        {
            get { return m_sb.ToString(); }
        }
        #endregion

        /// <summary>
        /// 用赋值的变量替换公式中的同名名称（字符串加引号），引号内的文本和其它名称保持不变
        /// </summary>
        private object Calculate(bool bString)
        {
            if (m_regex == null) {
                // The alternatives are tried left to right: a quoted literal with '' escapes, a
                // token starting with a digit, or a name; whole literals and numbers are matched,
                // so names inside them are never replaced.
                m_regex = new Regex(@"'(?:[^']|'')*'|\d[\w.]*|[^\W\d]\w*");
            }
            string strExpression = m_regex.Replace(this.Formula, delegate(Match m) {
                object value;
                if (!this.m_map.TryGetValue(m.Value, out value)) {
                    return m.Value;
                }
                string str = value as string;
                // Example: with name set to "O'Neil", name+'x' becomes 'O''Neil'+'x'; a decimal
                // 1.5 is written as 1.5 whatever the current culture.
                return str != null ? "'" + str.Replace("'", "''") + "'" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            });
            FormulaParser.SetColumnExpression(strExpression, bString);
            return FormulaParser.GetValue(bString);
        }

        public string CalculateString()
        {
            // The cast needs a string result, just as CalculateDecimal needs a decimal one.
            return (string)Calculate(true);
        }

        public Decimal CalculateDecimal()
        {
            return (Decimal)Calculate(false);
        }
    }
}
