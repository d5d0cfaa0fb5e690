// Part of the SQL Server stand-in (see StandIn.cs), beside SqlServerTranslations: a projection that
// skips rows and then takes an object, source.Skip(n).Select(x => new T { A = a(x), B = b(x) })
// .FirstOrDefault() (the catalogue sync's second packaging unit, AsItem.CatalogSyncModel), needs SQL
// Server's APPLY, which SQLite has not. Before EF Core translates a query, it is rewritten as
// source.Skip(n).Any() ? new T { A = source.Skip(n).Select(x => a(x)).FirstOrDefault(), B = ... } : null,
// each member a single-value subquery, which gives the same object or null.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace SqlServerStandIn;

internal sealed class SkippedObjectSubqueries : ExpressionVisitor, IQueryExpressionInterceptor
{
    // One instance for every context: EF Core builds its services again for each new query interceptor.
    public static readonly SkippedObjectSubqueries Instance = new();

    public Expression QueryCompilationStarting(Expression queryExpression, QueryExpressionEventData eventData) => Visit(queryExpression);

    protected override Expression VisitMethodCall(MethodCallExpression node)
    {
        if (node.Method.DeclaringType == typeof(Enumerable) && node.Method.Name == nameof(Enumerable.FirstOrDefault) && node.Arguments.Count == 1
            && node.Arguments[0] is MethodCallExpression { Method.Name: nameof(Enumerable.Select) } select
            && select.Arguments[0] is MethodCallExpression { Method.Name: nameof(Enumerable.Skip) } skip
            && select.Arguments[1] is LambdaExpression { Parameters.Count: 1, Body: MemberInitExpression init } selector
            && init.Bindings.All(b => b is MemberAssignment))
        {
            var source = Visit(skip);
            var element = selector.Parameters[0].Type;
            Expression Single(Expression value) => Expression.Call(typeof(Enumerable), nameof(Enumerable.FirstOrDefault), [value.Type],
                Expression.Call(typeof(Enumerable), nameof(Enumerable.Select), [element, value.Type], source, Expression.Lambda(value, selector.Parameters)));
            return Expression.Condition(Expression.Call(typeof(Enumerable), nameof(Enumerable.Any), [element], source),
                init.Update(init.NewExpression, init.Bindings.Cast<MemberAssignment>().Select(b => b.Update(Single(Visit(b.Expression))))),
                Expression.Constant(null, node.Type));
        }
        return base.VisitMethodCall(node);
    }
}
