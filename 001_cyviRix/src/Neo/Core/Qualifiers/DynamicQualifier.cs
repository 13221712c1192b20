/*
 * Builds a qualifier format string and its parameter list through chained calls. It keeps a stack
 * of open groups, and the group on top decides whether the next piece is joined with AND or OR.
 * Every public append method funnels into the private Append, which writes the conjunctor only
 * once the current group already holds something. Values go through Parameter, which stores each
 * value and returns the next {n} placeholder. Groups are closed by EndGroupCondition, or closed on
 * the fly when QualifierFormat is read, so the builder can be read at any point, and Clear resets
 * it for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Neo.Core.Qualifiers
{
    /// <summary>
    /// Builds a qualifier format with {n} parameters piece by piece: conditions joined by the conjunctor of the
    /// innermost open group. <see cref="Qualifer"/> parses the result.
    /// </summary>
    public class DynamicQualifier
    {
        /// <summary>
        /// Several names share each value, so And, AND and Conjunctor are the same value and Append
        /// treats them alike; only Or and its aliases yield OR.
        /// </summary>
        public enum ConjunctorType
        {
            And,
            Or,
            AND = And,
            Conjunctor = And,
            OR = Or,
            Conjunctor_OR = Or
        }

        /// <summary>Comparison of a condition (the code spells the same few comparisons in several ways).</summary>
        public enum ComparisonType
        {
            Equal, EqualTo = Equal, Equals = Equal, EQUALS = Equal, EQUAL = Equal, EQ = Equal, equals = Equal, Equality = Equal, IsEqualTo = Equal,
            NotEqual, NOT_EQUAL = NotEqual, NotEquals = NotEqual, NotEqualTo = NotEqual, IsNotEqualTo = NotEqual, Inequality = NotEqual, NOT = NotEqual,
            GreaterThan, GREATER = GreaterThan,
            GreaterThanOrEqual, GreaterThanOrEqualTo = GreaterThanOrEqual, GreaterThanOrEquals = GreaterThanOrEqual, GreaterThanEqualTo = GreaterThanOrEqual, GE = GreaterThanOrEqual, GREATER_THAN_OR_EQUAL = GreaterThanOrEqual,
            LessThan, LESS = LessThan, LT = LessThan, LESS_THAN = LessThan,
            LessThanOrEqual, LessThanOrEqualTo = LessThanOrEqual, LessThanOrEquals = LessThanOrEqual, LessThanEquals = LessThanOrEqual, LesserThanEquals = LessThanOrEqual, LessThanEqualTo = LessThanOrEqual, LessOrEqual = LessThanOrEqual,
            Like, LIKE = Like, Approximately = Like,
            /// <summary>
            /// Null and IsNotNull take no parameter: AppendCondition writes them without a
            /// placeholder.
            /// </summary>
            Null, Empty = Null,
            IsNotNull
        }

        /// <summary>
        /// Format text without the closers of still-open groups; Length and the null check in
        /// Qualifer read it as it stands.
        /// </summary>
        readonly StringBuilder format = new StringBuilder();
        readonly List<object> parameters = new List<object>();
        /// <summary>
        /// The constructor pushes the bottom group and nothing ever pops it, so Peek always finds a
        /// group; nested groups sit above it.
        /// </summary>
        readonly Stack<Group> groups = new Stack<Group>();

        class Group
        {
            public ConjunctorType Conjunctor;
            /// <summary>
            /// True until something is appended into this group. It decides whether Append writes a
            /// conjunctor first, and whether closing the group must add 1 = 1 to avoid empty
            /// brackets.
            /// </summary>
            public bool Empty;
        }

        public DynamicQualifier() : this(ConjunctorType.And) { }

        public DynamicQualifier(ConjunctorType conjunctorType)
        {
            groups.Push(new Group { Conjunctor = conjunctorType, Empty = true });
        }

        /// <summary>
        /// Null while nothing has been appended, so an empty builder yields no condition; otherwise
        /// the format with its open groups closed is parsed with a copy of the parameters.
        /// </summary>
        public Qualifier Qualifer { get { return format.Length == 0 ? null : Qualifier.Format(QualifierFormat, parameters.ToArray()); } }
        public Qualifier Qualifier { get { return Qualifer; } }
        /// <summary>
        /// Stack enumeration runs innermost first, and Take(Count - 1) leaves out the bottom group,
        /// so one closer is added per open group. For example, BeginGroupCondition(Or),
        /// AppendCondition("a", 1) and AppendCondition("b", 2) give (a = {0} OR b = {1}, and this
        /// returns that text with ) appended.
        /// </summary>
        public string QualifierFormat { get { return format.ToString() + string.Concat(groups.Take(groups.Count - 1).Select(g => g.Empty ? "1 = 1)" : ")")); } }
        public object[] Parameters { get { return parameters.ToArray(); } }
        public int Length { get { return format.Length; } }

        public override string ToString() { return QualifierFormat; }

        public DynamicQualifier AppendPredicate(string predicate) { return Append(predicate); }
        /// <summary>
        /// Only the literal {0} in the predicate is renumbered to the new parameter's index, e.g.
        /// to {3} when three parameters already exist; any other placeholder is left as written.
        /// </summary>
        public DynamicQualifier AppendPredicate(string predicate, object parameter) { return Append(predicate.Replace("{0}", Parameter(parameter))); }
        public DynamicQualifier AppendCondition(string column, object parameter) { return AppendCondition(column, ComparisonType.Equal, parameter); }

        public DynamicQualifier AppendCondition(string column, ComparisonType comparisonType, object parameter)
        {
            // Null and IsNotNull ignore the parameter and add nothing to the list.
            switch (comparisonType)
            {
                case ComparisonType.Null: return Append(column + " = NULL");
                case ComparisonType.IsNotNull: return Append(column + " != NULL");
            }
            return Append(column + " " + Operator(comparisonType) + " " + Parameter(parameter));
        }

        public DynamicQualifier AppendConditionLike(string column, object parameter, bool beginWildcard = false, bool endWildcard = true)
        {
            // The wildcards are joined to the value's text, so with the defaults abc becomes abc%;
            // a null value becomes empty text.
            return Append(column + " LIKE " + Parameter((beginWildcard ? "%" : "") + parameter + (endWildcard ? "%" : "")));
        }

        /// <summary>
        /// A LIKE condition as the pharmacy searches write it. The store compares text without regard to case (as SQL Server's
        /// default collation does), so only a case-insensitive match can be asked for.
        /// </summary>
        public DynamicQualifier AppendConditionLike(string column, object parameter, bool caseSensitive, bool leadingWildcard, bool trailingWildcard = true)
        {
            if (caseSensitive)
                throw new NotSupportedException("AppendConditionLike: the store compares text without regard to case");
            return AppendConditionLike(column, parameter, leadingWildcard, trailingWildcard);
        }

        public DynamicQualifier AppendConditionMultiLike(string column, object[] parms, bool beginWildcard, bool endWildcard)
        {
            // Each value gets its own placeholder, and the alternatives are bracketed so the OR
            // stays together when the current group joins with AND.
            return Append("(" + string.Join(" OR ", parms.Select(p => column + " LIKE " + Parameter((beginWildcard ? "%" : "") + p + (endWildcard ? "%" : "")))) + ")");
        }

        /// <summary>
        /// The whole list becomes one parameter with one placeholder; its items are first copied
        /// into a new List&lt;object&gt;.
        /// </summary>
        public DynamicQualifier AppendInCondition(string column, IList parms) { return Append(column + " IN " + Parameter(parms.Cast<object>().ToList())); }
        /// <summary>
        /// The cast to IList selects the list overload instead of calling this one again.
        /// </summary>
        public DynamicQualifier AppendInCondition(string column, Guid[] parms) { return AppendInCondition(column, (IList)parms); }
        public DynamicQualifier AppendNotInCondition(string column, params object[] parms) { return Append(column + " NOT IN " + Parameter(parms.ToList())); }
        /// <summary>
        /// Boxing the Guids into an object[] selects the object overload instead of recursing.
        /// </summary>
        public DynamicQualifier AppendNotInCondition(string column, params Guid[] parms) { return AppendNotInCondition(column, parms.Cast<object>().ToArray()); }
        public DynamicQualifier AppendMultipleOrCondition(string column, params Guid[] parms) { return AppendMultipleOrCondition(column, ComparisonType.Equal, parms); }

        public DynamicQualifier AppendMultipleOrCondition(string column, ComparisonType comparisonType, IList parms)
        {
            return Append("(" + string.Join(" OR ", parms.Cast<object>().Select(p => column + " " + Operator(comparisonType) + " " + Parameter(p))) + ")");
        }

        public DynamicQualifier BeginGroupCondition(ConjunctorType conjunctorType = ConjunctorType.And)
        {
            // Append writes ( into the enclosing group, adding that group's conjunctor first when
            // needed, and marks it non-empty before the new group is pushed.
            Append("(");
            groups.Push(new Group { Conjunctor = conjunctorType, Empty = true });
            return this;
        }

        public DynamicQualifier EndGroupCondition()
        {
            // The bottom group is never closed, so surplus calls do nothing.
            if (groups.Count > 1)
                format.Append(groups.Pop().Empty ? "1 = 1)" : ")");
            return this;
        }

        public DynamicQualifier Clear()
        {
            format.Clear();
            parameters.Clear();
            // Keeps the bottom group and its conjunctor and resets only its Empty flag, so the
            // next Append writes no leading conjunctor.
            while (groups.Count > 1)
                groups.Pop();
            groups.Peek().Empty = true;
            return this;
        }

        DynamicQualifier Append(string text)
        {
            var group = groups.Peek();
            // E.g. in an And group, after AppendCondition("x", 5) a second condition is written as
            // x = {0} AND y = {1}.
            if (!group.Empty)
                format.Append(group.Conjunctor == ConjunctorType.Or ? " OR " : " AND ");
            format.Append(text);
            group.Empty = false;
            return this;
        }

        string Parameter(object value)
        {
            parameters.Add(value);
            // The index is the count after the Add minus one, so the first value becomes {0}.
            return "{" + (parameters.Count - 1) + "}";
        }

        static string Operator(ComparisonType comparisonType)
        {
            switch (comparisonType)
            {
                case ComparisonType.NotEqual: return "!=";
                case ComparisonType.GreaterThan: return ">";
                case ComparisonType.GreaterThanOrEqual: return ">=";
                case ComparisonType.LessThan: return "<";
                case ComparisonType.LessThanOrEqual: return "<=";
                case ComparisonType.Like: return "LIKE";
                // Equal and every value not listed here, including Null and IsNotNull if they are
                // passed in, map to =.
                default: return "=";
            }
        }
    }
}
