/*
 * Rewrites an expression tree so every parameter node becomes the one parameter given at
 * construction, through the base visitor's walk that Apply starts.
 */
using System.Linq.Expressions;

namespace ParameterReplacement
{
    class ParameterReplacer : ExpressionVisitor
    {
        ParameterExpression replacement;
        public ParameterExpression GetReplacement()
        {
            return replacement;
        }
        private void SetReplacement(ParameterExpression t)
        {
            replacement = t;
        }
        public ParameterReplacer(ParameterExpression t)
        {
            SetReplacement(t);
        }
        public Expression Apply(Expression t)
        {
            return Visit(t);
        }
        /// <summary>
        /// Any parameter, even a nested lambda's own, maps to the same replacement.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression t)
        {
            return GetReplacement();
        }
    }
}
