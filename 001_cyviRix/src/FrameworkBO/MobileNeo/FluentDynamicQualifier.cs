/*
 * Wraps one DynamicQualifier and forwards every builder call to it, returning this wrapper so
 * conditions, IN lists, LIKE patterns and nested groups can be chained in a single expression. All
 * state lives in the wrapped instance, and each call appends to it in call order. The Qualifier
 * property reads whatever has been built at the moment it is accessed. The wrapper tracks no
 * nesting itself, so each BeginOr, BeginAnd or BeginGroupCondition needs a matching End call from
 * the caller.
 */
using System;
using System.Collections;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace Neo.Core.Qualifiers
{
    public class FluentDynamicQualifier
    {
        /// <summary>
        /// The one builder that every method writes into; it is created in the constructor and
        /// never replaced, so Clear is forwarded to it rather than swapping in a new one.
        /// </summary>
        private readonly DynamicQualifier _dq;

        /// <summary>
        /// Reads the wrapped builder's current result on each access; the ObjectContextExtensions
        /// helpers read it once, after their single append.
        /// </summary>
        public Qualifier Qualifier
        {
            get { return _dq.Qualifer; }
        }

        /// <summary>
        /// Top-level conditions are joined with And unless a conjunctor is passed to the other
        /// constructor.
        /// </summary>
        public FluentDynamicQualifier()
            : this(DynamicQualifier.ConjunctorType.And)
        {

        }

        public FluentDynamicQualifier(DynamicQualifier.ConjunctorType conjunctorType)
        {
            _dq = new DynamicQualifier(conjunctorType);
        }

        public FluentDynamicQualifier AppendPredicate(string qualifier)
        {
            _dq.AppendPredicate(qualifier);
            return this;
        }

        public FluentDynamicQualifier AppendPredicate(string predicate, object parameter)
        {
            _dq.AppendPredicate(predicate, parameter);
            return this;
        }

        public FluentDynamicQualifier AppendCondition(string column, object parameter)
        {
            _dq.AppendCondition(column, parameter);
            return this;
        }

        public FluentDynamicQualifier AppendCondition(string column, DynamicQualifier.ComparisonType comparisonType, object parameter)
        {
            _dq.AppendCondition(column, comparisonType, parameter);
            return this;
        }

        public FluentDynamicQualifier AppendConditionLike(string column, object parameter, bool beginWildcard, bool endWildcard)
        {
            _dq.AppendConditionLike(column, parameter, beginWildcard, endWildcard);
            return this;
        }

        public FluentDynamicQualifier AppendConditionMultiLike(string column, object[] parms, bool beginWildcard, bool endWildcard)
        {
            _dq.AppendConditionMultiLike(column, parms, beginWildcard, endWildcard);
            return this;
        }

        /// <summary>
        /// With params, callers can list values inline, as in AppendNotInCondition("Col", a, b);
        /// when every argument is a Guid, the Guid overload below is picked as the more specific
        /// one.
        /// </summary>
        public FluentDynamicQualifier AppendNotInCondition(string column, params object[] parms)
        {
            _dq.AppendNotInCondition(column, parms);
            return this;
        }

        public FluentDynamicQualifier AppendNotInCondition(string column, params Guid[] parms)
        {
            _dq.AppendNotInCondition(column, parms);
            return this;
        }

        /// <summary>
        /// Accepts any IList; ObjectContextExtensions.GetObjects passes a List&lt;Guid&gt; (or a
        /// null typed as one), so it lands on this overload rather than the Guid[] one.
        /// </summary>
        public FluentDynamicQualifier AppendInCondition(string column, IList parms)
        {
            _dq.AppendInCondition(column, parms);
            return this;
        }

        public FluentDynamicQualifier AppendInCondition(string column, Guid[] parms)
        {
            _dq.AppendInCondition(column, parms);
            return this;
        }

        public FluentDynamicQualifier AppendMultipleOrCondition(string column, DynamicQualifier.ComparisonType comparisonType, IList parms)
        {
            _dq.AppendMultipleOrCondition(column, comparisonType, parms);
            return this;
        }

        public FluentDynamicQualifier AppendMultipleOrCondition(string column, Guid[] parms)
        {
            _dq.AppendMultipleOrCondition(column, parms);
            return this;
        }

        /// <summary>
        /// Opens a nested group whose members are joined by the given conjunctor until
        /// EndGroupCondition is called; BeginOr and BeginAnd are shorthands for the two conjunctor
        /// values.
        /// </summary>
        public FluentDynamicQualifier BeginGroupCondition(DynamicQualifier.ConjunctorType conjunctorType)
        {
            _dq.BeginGroupCondition(conjunctorType);
            return this;
        }


        public FluentDynamicQualifier BeginOr()
        {
            _dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            return this;
        }

        public FluentDynamicQualifier BeginAnd()
        {
            _dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
            return this;
        }

        /// <summary>
        /// EndOr and EndAnd both just call EndGroupCondition and do not check which kind of group
        /// was opened, so the names only help reading, e.g. BeginOr().AppendCondition(a,
        /// x).AppendCondition(b, y).EndOr().
        /// </summary>
        public FluentDynamicQualifier EndOr()
        {
            return EndGroupCondition();
        }

        public FluentDynamicQualifier EndAnd()
        {
            return EndGroupCondition();
        }

        public FluentDynamicQualifier EndGroupCondition()
        {
            _dq.EndGroupCondition();
            return this;
        }

        /// <summary>
        /// Forwards Clear to the same wrapped builder and returns this, so one instance can be
        /// reused for a new set of conditions.
        /// </summary>
        public FluentDynamicQualifier Clear()
        {
            _dq.Clear();
            return this;
        }
    }
}
