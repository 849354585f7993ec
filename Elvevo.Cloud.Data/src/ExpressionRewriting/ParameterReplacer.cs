/*
 * Rewrites an expression tree so that every parameter node in it becomes the one parameter passed
 * to the constructor.
 */
using System.Linq.Expressions;


namespace ExpressionRewriting
{
    internal class ParameterReplacer : ExpressionVisitor
    {
        private ParameterExpression replacement;
        public ParameterExpression GetReplacement() => replacement;
        private void SetReplacement(ParameterExpression t) => replacement = t;
        public ParameterReplacer(ParameterExpression t)
        {
            SetReplacement(t);
        }
        public Expression Rewrite(Expression t)
        {
            return Visit(t);
        }
        /// <summary>
        /// Every parameter node is swapped for the same instance, whatever its name or type.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression t)
        {
            return GetReplacement();
        }
    }
}
