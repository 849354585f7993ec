using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;
using MongoDB.Bson;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Diagnostics;


namespace ExpressionRewriting
{
    /// <summary>
    /// Rewrites an expression so every ParameterExpression in it becomes the single stored
    /// replacement, letting separately written lambdas share one parameter before they are
    /// combined.
    /// </summary>
    internal class ParameterReplacer : ExpressionVisitor
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ParameterExpression replacement;
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public ParameterExpression GetReplacement() => replacement;
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        private void SetReplacement(ParameterExpression t) => replacement = t;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParameterReplacer(ParameterExpression t)
        {
            SetReplacement(t);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expression Rewrite(Expression t)
        {
            // Returns a new tree; the input expression is left unchanged.
            return Visit(t);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Expression VisitParameter(ParameterExpression t)
        {
            // Ignores which parameter was visited, so distinct parameters, including nested lambda
            // ones, all collapse into the replacement.
            return GetReplacement();
        }
    }
}
