// Stand-in for Belveza.Parsers.Expressions (the maker's expression library, not served).
// {Name} and [Name] read the ExpressionDictionary; an expression that is a single reference returns
// the value itself, any other expression is its text with the references' values put in.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Belveza.Parsers.Expressions
{
    /// <summary>
    /// Named values an expression can refer to; names are case-insensitive.
    /// </summary>
    public class ExpressionDictionary : Dictionary<string, object>
    {
        public ExpressionDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public class ExpressionParser
    {
        private static readonly Regex Reference = new Regex(@"\{([^{}]+)\}|\[([^\[\]]+)\]");

        public object Eval(string expression, ExpressionDictionary dic)
        {
            if (string.IsNullOrEmpty(expression))
                return expression;

            Match single = Reference.Match(expression);
            if (single.Success && single.Length == expression.Length)
                return Lookup(single, dic);

            return Reference.Replace(expression, m => Convert.ToString(Lookup(m, dic)));
        }

        private static object Lookup(Match reference, ExpressionDictionary dic)
        {
            string name = reference.Groups[1].Success ? reference.Groups[1].Value : reference.Groups[2].Value;
            object value;
            if (dic == null || !dic.TryGetValue(name.Trim(), out value))
                throw new KeyNotFoundException("Unknown expression field '" + name + "'");
            return value;
        }
    }
}
