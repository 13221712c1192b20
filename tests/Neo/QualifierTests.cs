/*
 * Tests the qualifier parser and evaluator on a single in-memory row. Eval supplies the row's
 * values by path and gives null for an unknown path; DynamicQualifier builds the same kind of
 * conditions step by step.
 */
using System;
using System.Collections.Generic;
using Neo.Core;
using Neo.Core.Qualifiers;
using Xunit;

namespace FrameworkBO.Tests.Neo
{
    public class QualifierTests
    {
        static readonly Guid Uid = Guid.NewGuid();

        static bool Eval(string format, Dictionary<string, object> row, params object[] args)
        {
            return Qualifier.Format(format, args).Evaluate(path => row.ContainsKey(path) ? row[path] : null);
        }

        static Dictionary<string, object> Row()
        {
            // Note holds DBNull.Value, which the NULL tests treat as null.
            return new Dictionary<string, object> { { "Name", "Smith" }, { "Age", 40 }, { "Inactive", false }, { "Uid", Uid }, { "Note", DBNull.Value } };
        }

        [Theory]
        [InlineData("Age = 40 AND Inactive = 0", true)]
        [InlineData("Age = 40 OR Name = 'x' AND Inactive = 1", true)]          // AND binds tighter than OR
        [InlineData("(Age = 41 OR Name = 'smith') AND Inactive = 0", true)]
        [InlineData("Age >= 40 and Age < 41 and Age <> 39", true)]
        [InlineData("Name LIKE 'Sm%' AND NOT Name LIKE '%x_'", true)]
        [InlineData("Name LIKE 'S_th'", false)]
        [InlineData("Age IN (1, 40, 3)", true)]
        [InlineData("Age NOT IN (1, 40)", false)]
        [InlineData("Note = NULL AND Name != null AND Note IS NULL AND Name IS NOT NULL", true)]
        [InlineData("Note = 'x' OR Note != 'x'", false)]                     // NULL never compares
        [InlineData("Inactive = FALSE", true)]
        public void ParsesAndEvaluates(string format, bool expected)
        {
            Assert.Equal(expected, Eval(format, Row()));
        }

        [Fact]
        public void ParametersAreValuesNotText()
        {
            Assert.True(Eval("Uid = {0} AND Name = {1} AND Age IN {2}", Row(), Uid, "Smith", new List<int> { 40 }));
            // A parameter is compared as a single value, so quote text inside it cannot change the
            // condition.
            Assert.False(Eval("Name = {0}", Row(), "x' OR '1'='1"));
            Assert.True(Eval("Note = {0}", Row(), new object[] { null }));
            // A Guid given as a string still equals the Guid value.
            Assert.True(Eval("Uid = {0}", Row(), Uid.ToString()));
        }

        [Fact]
        public void DynamicQualifierGroupsWithTheirConjunctor()
        {
            var dq = new DynamicQualifier();
            dq.AppendCondition("Inactive", false);
            dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            dq.AppendCondition("Age", DynamicQualifier.ComparisonType.GreaterThan, 50);
            dq.AppendConditionLike("Name", "mi", true, true);
            dq.EndGroupCondition();
            // Inactive is false, and the OR group holds because Smith contains mi; the later IN
            // condition is joined with AND, and it fails because Age 40 is neither 1 nor 2.
            Assert.True(dq.Qualifer.Evaluate(p => Row()[p]));
            dq.AppendInCondition("Age", new List<int> { 1, 2 });
            Assert.False(dq.Qualifer.Evaluate(p => Row()[p]));
        }

        [Fact]
        public void BadQualifierThrows()
        {
            Assert.Throws<NeoException>(() => Qualifier.Format("Age = = 1"));
        }
    }
}
