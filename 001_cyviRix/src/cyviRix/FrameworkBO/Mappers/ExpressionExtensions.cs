/*
 * Composes two expression lambdas into one by putting the first lambda's body where the second
 * lambda's parameter appears.
 */
using System;
using System.Linq.Expressions;

namespace cyviRix.FrameworkBO.Mappers
{
    public static class ExpressionExtensions
    {
        public static Expression<Func<TFrom, TTo>> Chain<TFrom, TMiddle, TTo>(this Expression<Func<TFrom, TMiddle>> first,
                                                                              Expression<Func<TMiddle, TTo>> second)
        {
            // Example: first x => x.Code and second s => s.Length give x => x.Code.Length, and the
            // first lambda's parameter becomes the result's parameter.
            var newBody = new SwapVisitor(second.Parameters[0], first.Body).Visit(second.Body);
            return Expression.Lambda<Func<TFrom, TTo>>(newBody, first.Parameters);
        }

        class SwapVisitor : ExpressionVisitor
        {
            private readonly Expression _from, _to;
            public SwapVisitor(Expression from, Expression to)
            {
                _from = from;
                _to = to;
            }
            /// <summary>
            /// Nodes are compared by reference, so only that exact parameter object is swapped.
            /// </summary>
            public override Expression Visit(Expression node) => node == _from ? _to : base.Visit(node);
        }
    }
}
