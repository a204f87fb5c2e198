/*
 * A recursive-descent parser evaluates the formula while it reads it, with one method per
 * precedence level. Addition and subtraction are lowest, then multiplication, division and
 * remainder, then signs, then power, then numbers, names, calls and parentheses. The parser holds
 * only the text and a read position; Peek skips whitespace and Accept consumes one expected
 * character. A name followed by '(' calls a System.Math method found by reflection; any other name
 * is looked up as a variable. Syntax errors, unknown names and trailing text all raise
 * FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Jalrivia.Shared.Utilities
{
    /// <summary>
    /// Evaluates an arithmetic formula such as "100 * level ^ 1.5 + floor(traits / 2)": numbers,
    /// variables, + - * / % ^ (power, right-associative), unary minus, parentheses, and calls to
    /// System.Math functions by name in any case (floor, ceiling, round, sqrt, abs, min, max, pow,
    /// log...).
    /// </summary>
    public static class ExpressionEvaluator
    {
        public static double Calculate(string formula, Dictionary<string, object> variables)
        {
            var parser = new Parser(formula, variables);
            double value = parser.Expression();
            // Rejects leftover text: "1 2" parses 1 and then fails at '2'.
            parser.Expect('\0');
            return value;
        }

        private class Parser
        {
            private readonly string text;
            private readonly Dictionary<string, object> variables;
            private int pos;

            public Parser(string text, Dictionary<string, object> variables)
            {
                this.text = text;
                // With null variables, every name fails as an unknown variable instead of causing
                // a null dereference.
                this.variables = variables ?? new Dictionary<string, object>();
            }

            // expression := term (('+' | '-') term)*
            public double Expression()
            {
                double value = Term();
                while (true)
                {
                    // The loop folds to the left, so "8 - 3 - 2" gives 3.
                    if (Accept('+')) value += Term();
                    else if (Accept('-')) value -= Term();
                    else return value;
                }
            }

            // term := unary (('*' | '/' | '%') unary)*
            private double Term()
            {
                // Operands come from Unary, so ^ binds tighter than these operators. Division by
                // zero gives an infinity or NaN, not an exception, and % keeps the dividend's
                // sign: "-7 % 3" gives -1.
                double value = Unary();
                while (true)
                {
                    if (Accept('*')) value *= Unary();
                    else if (Accept('/')) value /= Unary();
                    else if (Accept('%')) value %= Unary();
                    else return value;
                }
            }

            // unary := '-' unary | '+' unary | power
            private double Unary()
            {
                // The operand is read through Power, so a sign binds looser than ^: "-2 ^ 2" is
                // -(2 ^ 2) = -4.
                if (Accept('-')) return -Unary();
                if (Accept('+')) return Unary();
                return Power();
            }

            // power := primary ('^' unary)?
            private double Power()
            {
                double value = Primary();
                // The exponent is read by Unary, which re-enters Power, so ^ is right-associative
                // and accepts a sign: "2 ^ 3 ^ 2" is 2 ^ 9 = 512, and "2 ^ -1" is 0.5.
                return Accept('^') ? Math.Pow(value, Unary()) : value;
            }

            private double Primary()
            {
                if (Accept('('))
                {
                    double value = Expression();
                    Expect(')');
                    return value;
                }

                char c = Peek();
                int start = pos;
                // Only digits and dots are scanned, so there is no exponent notation, and "1.2.3"
                // passes the scan but makes double.Parse throw FormatException.
                if (char.IsDigit(c) || c == '.')
                {
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                    return double.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
                }
                if (char.IsLetter(c) || c == '_')
                {
                    while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) pos++;
                    string name = text.Substring(start, pos - start);
                    // A name directly followed by '(' is always a call, so "a(b)" is never read as
                    // a times b.
                    return Accept('(') ? Call(name) : Variable(name);
                }
                // Also reached at the end of the text, where c is '\0', as in "1 +".
                throw new FormatException(string.Format("Unexpected '{0}' at {1} in \"{2}\"", c, pos, text));
            }

            private double Variable(string name)
            {
                object value;
                if (!variables.TryGetValue(name, out value))
                {
                    throw new FormatException(string.Format("Unknown variable '{0}' in \"{1}\"", name, text));
                }
                // Uses the dictionary's own key comparer for the lookup. Numbers, numeric strings
                // and bools convert to double, and a null value gives 0.
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            private double Call(string name)
            {
                var args = new List<object>();
                if (!Accept(')'))
                {
                    // Each argument is a full expression, so "max(a, b + 1)" works.
                    do { args.Add(Expression()); } while (Accept(','));
                    Expect(')');
                }
                // Only methods that return double and take exactly that many double parameters
                // qualify. For example, "log(8, 2)" reaches Math.Log(double, double) and gives 3,
                // while "sign(x)" fails because Math.Sign returns int. Math.PI and Math.E are
                // fields, so "pi" is treated as a variable, and a call with no arguments always
                // fails.
                var method = typeof(Math).GetMethods().FirstOrDefault(m =>
                    string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) &&
                    m.ReturnType == typeof(double) &&
                    m.GetParameters().Length == args.Count &&
                    m.GetParameters().All(p => p.ParameterType == typeof(double)));
                if (method == null)
                {
                    throw new FormatException(string.Format("Unknown function {0}/{1} in \"{2}\"", name, args.Count, text));
                }
                return (double)method.Invoke(null, args.ToArray());
            }

            private char Peek()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
                // '\0' stands for the end of the text.
                return pos < text.Length ? text[pos] : '\0';
            }

            private bool Accept(char c)
            {
                // Refusing '\0' means the end is never consumed; Expect checks for the end
                // separately.
                if (Peek() != c || c == '\0') return false;
                pos++;
                return true;
            }

            public void Expect(char c)
            {
                // With '\0' only the end is checked, and nothing is consumed.
                if (c == '\0' ? Peek() != '\0' : !Accept(c))
                {
                    throw new FormatException(string.Format("Expected '{0}' at {1} in \"{2}\"", c == '\0' ? "end" : c.ToString(), pos, text));
                }
            }
        }
    }
}
