/*
 * Parses SQL-like filter text into a tree of qualifier nodes and evaluates it in memory, one row
 * at a time. Format tokenizes the text, substitutes {n} parameters by position and hands the
 * tokens to a recursive-descent parser. Evaluation never reads data itself: it asks a callback for
 * each path's value, and EvaluateWithObject supplies ObjectContext.PathValue as that callback.
 * Comparisons follow SQL NULL rules and a case-insensitive string ordering, and ToString renders a
 * tree back into SQL-like text with quoted literals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Neo.Core
{
    /// <summary>
    /// A parsed qualifier: <c>Qualifier.Format("PatientUid = {0} AND (Inactive = 0 OR Name LIKE 'A%')", uid)</c>.
    /// Knows AND, OR, NOT, parentheses, = == != &lt;&gt; &lt; &lt;= &gt; &gt;=, LIKE, IN (...), IS [NOT] NULL, = NULL,
    /// TRUE/FALSE, 'strings', numbers, {n} parameters (a list parameter after IN gives its items) and another column; a dotted
    /// path (Visit.Patient.PersonUid) follows to-one relations. Strings compare case-insensitively, as on SQL Server.
    /// </summary>
    public abstract class Qualifier
    {
        public static Qualifier Format(string format, params object[] parameters)
        {
            // A bare property name with one value is the short form of "Name = {0}" (FindFirst("PersonUid", uid)).
            if (format != null && (parameters == null || parameters.Length == 1) && BarePath.IsMatch(format))
                format += " = {0}";
            // Null parameters become a one-null array, so an added {0} reads as NULL and
            // Format("Name", null) means Name = NULL.
            return new Parser(format, parameters ?? new object[] { null }).Parse();
        }

        /// <summary>
        /// A name or dotted path with optional surrounding spaces; any operator or inner space
        /// fails, so "A = 1" is parsed as written.
        /// </summary>
        static readonly Regex BarePath = new Regex(@"^\s*[A-Za-z_][A-Za-z0-9_.]*\s*$");

        /// <summary>Evaluates against one row; <paramref name="valueOfPath"/> gives a column's (or a dotted path's) value.</summary>
        public abstract bool Evaluate(Func<string, object> valueOfPath);

        public bool EvaluateWithObject(IEntityObject entity)
        {
            return Evaluate(path => ObjectContext.PathValue(entity, path));
        }

        /// <summary>The column paths this qualifier reads.</summary>
        public abstract IEnumerable<string> Paths { get; }

        /// <summary>The value when this qualifier is just "<paramref name="keyColumn"/> = value", else null.</summary>
        public object PrimaryKeyValue(string keyColumn)
        {
            // Only a top-level Comparison can match; a key test inside AND or OR yields null.
            var comparison = this as Comparison;
            return comparison != null && comparison.Op == "=" && string.Equals(comparison.Path, keyColumn, StringComparison.OrdinalIgnoreCase) ? comparison.Value : null;
        }

        /// <summary>
        /// With no parts, And evaluates to true and Or to false.
        /// </summary>
        public static Qualifier And(params Qualifier[] parts) { return new Junction(true, parts); }
        public static Qualifier Or(params Qualifier[] parts) { return new Junction(false, parts); }

        static string Literal(object value)
        {
            // Strings, Guids and DateTimes are quoted with embedded quotes doubled, so O'Brien
            // becomes 'O''Brien'; bools become 1 or 0.
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is string || value is Guid || value is DateTime)
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            if (value is bool)
                return (bool)value ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>SQL Server's comparison of a column value with a literal: strings case-insensitively.</summary>
        internal static int CompareSql(object a, object b)
        {
            // Enums compare by their underlying numbers.
            if (a is Enum) a = Convert.ChangeType(a, Enum.GetUnderlyingType(a.GetType()));
            if (b is Enum) b = Convert.ChangeType(b, Enum.GetUnderlyingType(b.GetType()));
            // && binds tighter than ||: a string on the left always compares as text, while a
            // string on the right compares as text unless the left is a Guid, DateTime, bool or
            // number, which fall to the later branches. "abc" against "ABC" gives 0.
            if (a is string || b is string && !(a is Guid || a is DateTime || a is bool || IsNumber(a)))
                return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            // Numbers compare as decimals, so int 1 equals decimal 1.0.
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            // A bool literal counts as 1 or 0, so a column value of 1 equals TRUE.
            if (IsNumber(a) && b is bool)
                return Convert.ToDecimal(a).CompareTo((bool)b ? 1m : 0m);
            return PropertyComparer.CompareValues(a, b, true);
        }

        static bool IsNumber(object value)
        {
            // Unsigned types and sbyte are not counted, so they fall through to PropertyComparer.
            return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float;
        }

        class Junction : Qualifier
        {
            readonly bool isAnd;
            readonly Qualifier[] parts;
            public Junction(bool isAnd, Qualifier[] parts) { this.isAnd = isAnd; this.parts = parts; }
            /// <summary>
            /// All and Any stop at the first deciding part, so later parts may not be evaluated.
            /// </summary>
            public override bool Evaluate(Func<string, object> valueOfPath) { return isAnd ? parts.All(p => p.Evaluate(valueOfPath)) : parts.Any(p => p.Evaluate(valueOfPath)); }
            public override IEnumerable<string> Paths { get { return parts.SelectMany(p => p.Paths); } }
            /// <summary>
            /// Always parenthesized, so the rendered text keeps its grouping when nested or
            /// re-parsed.
            /// </summary>
            public override string ToString() { return "(" + string.Join(isAnd ? " AND " : " OR ", parts.Select(p => p.ToString())) + ")"; }
        }

        class Not : Qualifier
        {
            readonly Qualifier inner;
            public Not(Qualifier inner) { this.inner = inner; }
            public override bool Evaluate(Func<string, object> valueOfPath) { return !inner.Evaluate(valueOfPath); }
            public override IEnumerable<string> Paths { get { return inner.Paths; } }
            public override string ToString() { return "NOT " + inner; }
        }

        class Constant : Qualifier
        {
            readonly bool value;
            public Constant(bool value) { this.value = value; }
            public override bool Evaluate(Func<string, object> valueOfPath) { return value; }
            public override IEnumerable<string> Paths { get { return new string[0]; } }
            /// <summary>
            /// Renders as a constant predicate that re-parses to the same constant.
            /// </summary>
            public override string ToString() { return value ? "1 = 1" : "1 = 0"; }
        }

        class Comparison : Qualifier
        {
            readonly string path, op;
            readonly object value;
            public Comparison(string path, string op, object value) { this.path = path; this.op = op; this.value = value; }
            public string Path { get { return path; } }
            public string Op { get { return op; } }
            public object Value { get { return value; } }
            public override IEnumerable<string> Paths { get { return new[] { path }; } }
            /// <summary>
            /// An IS NULL test renders as "Path = NULL", which parses back to the same comparison.
            /// </summary>
            public override string ToString() { return path + " " + op + " " + (op.EndsWith("LIKE") ? Literal(value) : op.EndsWith("IN") ? "(" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Literal)) + ")" : Literal(value)); }

            public override bool Evaluate(Func<string, object> valueOfPath)
            {
                var actual = valueOfPath(path);
                switch (op)
                {
                    // Against NULL, = means IS NULL and != means IS NOT NULL; otherwise a null
                    // column value never matches.
                    case "=": return IsNull(value) ? IsNull(actual) : !IsNull(actual) && CompareSql(actual, value) == 0;
                    case "!=": return IsNull(value) ? !IsNull(actual) : !IsNull(actual) && CompareSql(actual, value) != 0;
                    // Null items in the list are skipped, so IN (NULL) matches nothing and NOT IN
                    // (1, NULL) is true for 2.
                    case "IN": return !IsNull(actual) && ((IEnumerable)value).Cast<object>().Any(v => !IsNull(v) && CompareSql(actual, v) == 0);
                    case "NOT IN": return !IsNull(actual) && !((IEnumerable)value).Cast<object>().Any(v => !IsNull(v) && CompareSql(actual, v) == 0);
                    // Both sides are turned into invariant-culture text before matching, so
                    // numbers and dates match by their text.
                    case "LIKE": return !IsNull(actual) && !IsNull(value) && Like(Convert.ToString(actual, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture));
                    case "NOT LIKE": return !IsNull(actual) && !IsNull(value) && !Like(Convert.ToString(actual, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                // Ordering comparisons with a null on either side are false.
                if (IsNull(actual) || IsNull(value))
                    return false;
                int c = CompareSql(actual, value);
                switch (op)
                {
                    case "<": return c < 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    // The default is >=, the only operator left after Operator's normalization.
                    default: return c >= 0;
                }
            }

            static bool Like(string text, string pattern)
            {
                // Translates the LIKE pattern into an anchored regex: % becomes .*, _ becomes ., a
                // [set] becomes a character class with a leading ^ kept as negation, and other
                // characters are escaped. 'A%' becomes ^A.*$; Regex.Escape leaves '-' alone, so
                // [a-c] stays a range.
                var regex = new StringBuilder("^");
                for (int i = 0; i < pattern.Length; i++)
                {
                    char ch = pattern[i];
                    if (ch == '%') regex.Append(".*");
                    else if (ch == '_') regex.Append('.');
                    else if (ch == '[')
                    {
                        int end = pattern.IndexOf(']', i);
                        // A [ with no closing ] is taken literally.
                        if (end < 0) { regex.Append(@"\["); continue; }
                        var set = pattern.Substring(i + 1, end - i - 1);
                        regex.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                        i = end;
                    }
                    else regex.Append(Regex.Escape(ch.ToString()));
                }
                // IgnoreCase keeps the case-insensitive string rule, and Singleline lets % and _
                // match newlines.
                return Regex.IsMatch(text, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
        }

        /// <summary>One column compared with another (Provider.PersonUid = UserPRM.PersonUid); NULL on either side matches nothing, as in SQL.</summary>
        class ColumnComparison : Qualifier
        {
            readonly string path, op, other;
            public ColumnComparison(string path, string op, string other) { this.path = path; this.op = op; this.other = other; }
            public override IEnumerable<string> Paths { get { return new[] { path, other }; } }
            public override string ToString() { return path + " " + op + " " + other; }

            public override bool Evaluate(Func<string, object> valueOfPath)
            {
                var value = valueOfPath(other);
                // The other column is read first; a null there fails the test, else a plain
                // Comparison with that value decides, using the same rules as against a literal.
                return !IsNull(value) && new Comparison(path, op, value).Evaluate(valueOfPath);
            }
        }

        /// <summary>Recursive-descent parser: or := and (OR and)*; and := unary (AND unary)*; unary := NOT unary | ( or ) | predicate.</summary>
        class Parser
        {
            /// <summary>
            /// Groups: p is a {n} parameter, s a quoted string with '' escapes, n a number that is
            /// not followed by a word character or dot (so 12abc is not a number), o an operator or
            /// punctuation with two-character operators tried first so &lt;= isn't read as &lt;, w
            /// a word that may hold dots and brackets, so [Visit].[Patient] is one token.
            /// </summary>
            static readonly Regex TokenRegex = new Regex(@"\s*(?:(?<p>\{\d+\})|(?<s>'(?:[^']|'')*')|(?<n>-?\d+(?:\.\d+)?(?![\w.]))|(?<o><=|>=|<>|!=|==|=|<|>|\(|\)|,)|(?<w>[A-Za-z_@\[][\w.\]\[]*))", RegexOptions.Compiled);
            readonly List<KeyValuePair<char, string>> tokens = new List<KeyValuePair<char, string>>();
            readonly object[] parameters;
            readonly string format;
            int pos;

            public Parser(string format, object[] parameters)
            {
                this.format = format;
                this.parameters = parameters;
                int at = 0;
                while (at < format.Length)
                {
                    var m = TokenRegex.Match(format, at);
                    // Each token must start exactly where the previous one ended; trailing
                    // whitespace ends the scan, and any other unreadable text throws with its
                    // offset.
                    if (!m.Success || m.Index != at)
                    {
                        if (format.Substring(at).Trim().Length == 0) break;
                        throw Error("unexpected text at " + at);
                    }
                    // The token kind is the first group that matched, stored as its one-letter
                    // name.
                    var kind = new[] { "p", "s", "n", "o", "w" }.First(g => m.Groups[g].Success);
                    tokens.Add(new KeyValuePair<char, string>(kind[0], m.Groups[kind].Value));
                    at = m.Index + m.Length;
                }
            }

            NeoException Error(string what) { return new NeoException("Cannot parse qualifier \"" + format + "\": " + what); }
            string Peek { get { return pos < tokens.Count ? tokens[pos].Value : null; } }
            /// <summary>
            /// Keywords match case-insensitively and only on word tokens, so a quoted 'OR' is never
            /// a keyword.
            /// </summary>
            bool IsWord(string word) { return pos < tokens.Count && tokens[pos].Key == 'w' && string.Equals(tokens[pos].Value, word, StringComparison.OrdinalIgnoreCase); }
            KeyValuePair<char, string> Next() { if (pos >= tokens.Count) throw Error("unexpected end"); return tokens[pos++]; }
            void Expect(string text) { if (Next().Value != text) throw Error("expected " + text); }

            public Qualifier Parse()
            {
                // Empty or whitespace-only text matches every row.
                if (tokens.Count == 0)
                    return new Constant(true);
                var result = ParseOr();
                // Leftover tokens are an error, e.g. the trailing B in "A = 1 B".
                if (pos != tokens.Count)
                    throw Error("unexpected " + Peek);
                return result;
            }

            Qualifier ParseOr()
            {
                var parts = new List<Qualifier> { ParseAnd() };
                while (IsWord("OR")) { pos++; parts.Add(ParseAnd()); }
                // AND is parsed below OR, so it binds tighter: "A = 1 OR B = 2 AND C = 3" becomes
                // A OR (B AND C).
                return parts.Count == 1 ? parts[0] : new Junction(false, parts.ToArray());
            }

            Qualifier ParseAnd()
            {
                var parts = new List<Qualifier> { ParseUnary() };
                while (IsWord("AND")) { pos++; parts.Add(ParseUnary()); }
                return parts.Count == 1 ? parts[0] : new Junction(true, parts.ToArray());
            }

            Qualifier ParseUnary()
            {
                if (IsWord("NOT")) { pos++; return new Not(ParseUnary()); }
                if (Peek == "(") { pos++; var inner = ParseOr(); Expect(")"); return inner; }
                var first = Next();
                if (first.Key != 'w')
                {
                    // a constant predicate such as 1 = 1 or 1 = 0
                    var left = Value(first);
                    var cmp = Operator();
                    var right = Value(Next());
                    return new Constant(new Comparison("x", cmp, right).Evaluate(p => left));
                }
                // Outer brackets are trimmed and inner ].[ joins become dots, so [Visit].[Patient]
                // reads as Visit.Patient.
                string path = first.Value.Trim('[', ']').Replace("].[", ".");
                if (IsWord("IS"))
                {
                    pos++;
                    bool negate = IsWord("NOT");
                    if (negate) pos++;
                    if (!IsWord("NULL")) throw Error("expected NULL");
                    pos++;
                    // IS NULL becomes = NULL and IS NOT NULL becomes != NULL, which Comparison
                    // treats as null tests.
                    return new Comparison(path, negate ? "!=" : "=", null);
                }
                bool not = IsWord("NOT");
                if (not) pos++;
                if (IsWord("LIKE")) { pos++; return new Comparison(path, not ? "NOT LIKE" : "LIKE", Value(Next())); }
                if (IsWord("IN")) { pos++; return new Comparison(path, not ? "NOT IN" : "IN", List()); }
                if (not) throw Error("expected LIKE or IN after NOT");
                var op = Operator();
                var operand = Next();
                // A bare word other than NULL, TRUE or FALSE names another column, so "A = B"
                // compares two columns.
                if (operand.Key == 'w' && !new[] { "NULL", "TRUE", "FALSE" }.Contains(operand.Value, StringComparer.OrdinalIgnoreCase))
                    return new ColumnComparison(path, op, operand.Value.Trim('[', ']').Replace("].[", "."));
                return new Comparison(path, op, Value(operand));
            }

            string Operator()
            {
                var op = Next().Value;
                switch (op)
                {
                    // == and <> are normalized, so Comparison only handles =, !=, <, <=, > and >=.
                    case "=": case "==": return "=";
                    case "!=": case "<>": return "!=";
                    case "<": case "<=": case ">": case ">=": return op;
                }
                throw Error("expected an operator, found " + op);
            }

            IEnumerable List()
            {
                // Without parentheses only a single value follows, e.g. IN {0}: a list parameter
                // gives its items, while a string stays one item.
                if (Peek != "(")
                {
                    var single = Value(Next());
                    return single is IEnumerable && !(single is string) ? ((IEnumerable)single).Cast<object>().ToList() : new List<object> { single };
                }
                pos++;
                var values = new List<object>();
                while (Peek != ")")
                {
                    var value = Value(Next());
                    // List parameters inside the parentheses are flattened into the list, while a
                    // byte array stays one value. The commas between items are optional.
                    if (value is IEnumerable && !(value is string) && !(value is byte[])) values.AddRange(((IEnumerable)value).Cast<object>());
                    else values.Add(value);
                    if (Peek == ",") pos++;
                }
                pos++;
                return values;
            }

            object Value(KeyValuePair<char, string> token)
            {
                switch (token.Key)
                {
                    case 'p':
                        // Parameters are taken by zero-based index; an index past the array
                        // throws.
                        int index = int.Parse(token.Value.Trim('{', '}'));
                        if (index >= parameters.Length) throw Error("no parameter " + token.Value);
                        return parameters[index];
                    // The quotes are removed and doubled quotes inside are restored to single
                    // ones.
                    case 's': return token.Value.Substring(1, token.Value.Length - 2).Replace("''", "'");
                    // Number literals are always decimal, so they compare with integer or decimal
                    // columns through CompareSql's decimal path.
                    case 'n': return decimal.Parse(token.Value, CultureInfo.InvariantCulture);
                }
                // Any other word in a value position, such as a column name inside an IN list, is
                // an error.
                if (string.Equals(token.Value, "NULL", StringComparison.OrdinalIgnoreCase)) return null;
                if (string.Equals(token.Value, "TRUE", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(token.Value, "FALSE", StringComparison.OrdinalIgnoreCase)) return false;
                throw Error("unexpected " + token.Value);
            }
        }
    }
}
