// Stand-in for DevExpress.Data.Filtering (part of the commercial XPO suite, not served): parses the
// criteria language the project writes (Name = ?, And, Or, parentheses, Count(), True) and turns it
// into SQL with parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return new Parser(criteria, parameters ?? new object[0]).ParseAll();
        }

        public static CriteriaOperator And(CriteriaOperator left, CriteriaOperator right)
        {
            return new BinaryOperator("AND", left, right);
        }

        /// <summary>SQL for this criteria on the class's table; parameter values go to parameters.</summary>
        internal abstract string ToSql(XPClassInfo classInfo, Func<string, string> quote, List<object> parameters);

        private class BinaryOperator : CriteriaOperator
        {
            private readonly string _op;
            private readonly CriteriaOperator _left, _right;

            public BinaryOperator(string op, CriteriaOperator left, CriteriaOperator right)
            {
                _op = op;
                _left = left;
                _right = right;
            }

            internal override string ToSql(XPClassInfo classInfo, Func<string, string> quote, List<object> parameters)
            {
                if (_op == "=" && (IsNull(_left) || IsNull(_right)))
                    return (IsNull(_left) ? _right : _left).ToSql(classInfo, quote, parameters) + " IS NULL";
                return "(" + _left.ToSql(classInfo, quote, parameters) + " " + _op + " " + _right.ToSql(classInfo, quote, parameters) + ")";
            }

            private static bool IsNull(CriteriaOperator op)
            {
                return op is OperandValue && ((OperandValue)op).Value == null;
            }
        }

        private class OperandProperty : CriteriaOperator
        {
            private readonly string _name;
            public OperandProperty(string name) { _name = name; }

            internal override string ToSql(XPClassInfo classInfo, Func<string, string> quote, List<object> parameters)
            {
                return quote(classInfo.GetColumn(_name));
            }
        }

        private class OperandValue : CriteriaOperator
        {
            public OperandValue(object value) { Value = value; }
            public object Value { get; private set; }

            internal override string ToSql(XPClassInfo classInfo, Func<string, string> quote, List<object> parameters)
            {
                parameters.Add(Session.ToDbValue(Value));
                return "@p" + (parameters.Count - 1);
            }
        }

        private class SqlText : CriteriaOperator
        {
            private readonly string _sql;
            public SqlText(string sql) { _sql = sql; }

            internal override string ToSql(XPClassInfo classInfo, Func<string, string> quote, List<object> parameters)
            {
                return _sql;
            }
        }

        /// <summary>Recursive descent over: or := and (Or and)*; and := cmp (And cmp)*; cmp := primary (= primary)?</summary>
        private class Parser
        {
            private readonly List<string> _tokens;
            private readonly object[] _parameters;
            private int _pos, _nextParameter;

            public Parser(string text, object[] parameters)
            {
                // Only parentheses, =, ? and identifiers form tokens, and any other character
                // throws FormatException. DevExpress's parser also reads literals such as 'text'
                // and 5, bracketed names such as [Name], and operators such as <>, <, >, Not and
                // In.
                _tokens = Regex.Matches(text, @"\s*(\(|\)|=|\?|[A-Za-z_][A-Za-z0-9_.]*)\s*|\s*(\S)").Cast<Match>()
                    .Select(m => m.Groups[2].Success ? throw new FormatException("Unexpected '" + m.Groups[2].Value + "' in criteria " + text) : m.Groups[1].Value).ToList();
                _parameters = parameters;
            }

            public CriteriaOperator ParseAll()
            {
                CriteriaOperator result = ParseOr();
                if (_pos < _tokens.Count)
                    throw new FormatException("Unexpected '" + _tokens[_pos] + "' in criteria");
                if (_nextParameter != _parameters.Length)
                    throw new ArgumentException("The criteria has " + _nextParameter + " parameter(s) but " + _parameters.Length + " were given");
                return result;
            }

            private string Peek() { return _pos < _tokens.Count ? _tokens[_pos] : null; }

            private string Next()
            {
                if (_pos >= _tokens.Count)
                    throw new FormatException("Criteria ends too early");
                return _tokens[_pos++];
            }

            private bool Accept(string token)
            {
                if (!string.Equals(Peek(), token, StringComparison.OrdinalIgnoreCase))
                    return false;
                _pos++;
                return true;
            }

            private CriteriaOperator ParseOr()
            {
                CriteriaOperator left = ParseAnd();
                while (Accept("Or"))
                    left = new BinaryOperator("OR", left, ParseAnd());
                return left;
            }

            private CriteriaOperator ParseAnd()
            {
                CriteriaOperator left = ParseComparison();
                while (Accept("And"))
                    left = new BinaryOperator("AND", left, ParseComparison());
                return left;
            }

            private CriteriaOperator ParseComparison()
            {
                CriteriaOperator left = ParsePrimary();
                return Accept("=") ? new BinaryOperator("=", left, ParsePrimary()) : left;
            }

            private CriteriaOperator ParsePrimary()
            {
                string token = Next();
                if (token == "(")
                {
                    CriteriaOperator inner = ParseOr();
                    if (Next() != ")")
                        throw new FormatException("Missing ')' in criteria");
                    return inner;
                }
                if (token == "?")
                {
                    if (_nextParameter >= _parameters.Length)
                        throw new ArgumentException("Too few parameters for the criteria");
                    return new OperandValue(_parameters[_nextParameter++]);
                }
                if (string.Equals(token, "True", StringComparison.OrdinalIgnoreCase))
                    return new SqlText("(1=1)");
                if (string.Equals(token, "Count", StringComparison.OrdinalIgnoreCase) && Accept("("))
                {
                    if (Next() != ")")
                        throw new FormatException("Count() takes no arguments");
                    return new SqlText("COUNT(*)");
                }
                if (token == ")" || token == "=")
                    throw new FormatException("Unexpected '" + token + "' in criteria");
                return new OperandProperty(token);
            }
        }
    }
}
