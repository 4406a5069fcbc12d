/*
 * Checks the boolean expression parser: nested and/or evaluated against an object's properties, %@
 * substitution and nil, a bare |, which zeros are falsy, and SQL that binds literals as
 * parameters.
 */
using System.Collections.Generic;
using EvriDor.DataModel.Expression;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    public class ExpressionTests
    {
        /// <summary>
        /// The property types cover int, nullable long, string and bool, so each kind of comparison
        /// is exercised.
        /// </summary>
        public class Row
        {
            public int FullActive { get; set; }
            public int Disposed { get; set; }
            public long? AtFjId { get; set; }
            public string Name { get; set; }
            public bool IsEditable { get; set; }
        }

        [Fact]
        public void NestedAndEvaluatesAgainstAnObject()
        {
            var expr = BooleanOperatorExpression.Parse("((IsEditable == true) and (Name != nil))");

            Assert.Equal(true, expr.EvaluateWithObject(new Row { IsEditable = true, Name = "a" }));
            Assert.Equal(false, expr.EvaluateWithObject(new Row { IsEditable = true }));
            Assert.Equal(false, expr.EvaluateWithObject(new Row { IsEditable = false, Name = "a" }));
        }

        [Fact]
        public void SubstitutionAndNilAreHonoured()
        {
            // %@ is replaced by the next argument, here 7L, and nil matches a null property.
            var expr = BooleanOperatorExpression.Parse("((AtFjId == %@) or (AtFjId == nil))", new object[] { 7L });

            Assert.Equal(true, expr.EvaluateWithObject(new Row { AtFjId = 7 }));
            Assert.Equal(true, expr.EvaluateWithObject(new Row { AtFjId = null }));
            Assert.Equal(false, expr.EvaluateWithObject(new Row { AtFjId = 8 }));
        }

        [Fact]
        public void SinglePipeWithoutSpaceKeepsTheNextOperand()
        {
            // A single | with no spaces around it must act as or and must not swallow the group
            // after it.
            var expr = BooleanOperatorExpression.Parse("(IsEditable == true)|(Name != nil)");

            Assert.Equal(true, expr.EvaluateWithObject(new Row { Name = "a" }));
            Assert.Equal(false, expr.EvaluateWithObject(new Row()));
        }

        [Fact]
        public void DecimalAndDoubleZeroAreFalsy()
        {
            Assert.False(Expression.IsTruthy(0m));
            Assert.False(Expression.IsTruthy(0.0));
            Assert.True(Expression.IsTruthy(0.5m));
        }

        [Fact]
        public void QueryBindsValuesInsteadOfInliningThem()
        {
            // The doubled quote escapes a quote inside the literal, so 'x'' or 1=1' is a single
            // value; it and the 0 must go into the bindings as @var parameters.
            var expr = BooleanOperatorExpression.Parse("(Name == 'x'' or 1=1') and (Disposed == 0)");
            var bindings = new List<object>();

            string sql = expr.BuildQuery(bindings);

            Assert.DoesNotContain("1=1", sql);
            Assert.Contains("@var0", sql);
            Assert.Equal(2, bindings.Count);
        }
    }
}
