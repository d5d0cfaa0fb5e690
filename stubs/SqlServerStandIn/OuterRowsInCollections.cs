// Part of the SQL Server stand-in (see StandIn.cs), beside SkippedObjectSubqueries: a projection of a
// row's collection navigation that reads the row itself, r.Lines.Select(d => new T { A = r.A, B = f(r, d) })
// (the sales return opened for edit, RecoveredSaleRepository.GetRecoveredSalesWithDetailsAsync), needs
// SQL Server's APPLY, which SQLite has not. Before EF Core translates a query, the row is reached in the
// lambda from the element through the navigation back, r.Lines.Select(d => new T { A = d.Row.A,
// B = f(d.Row, d) }): every element of r.Lines has d.Row == r, which gives the same result.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;

namespace SqlServerStandIn;

internal sealed class OuterRowsInCollections : IQueryExpressionInterceptor
{
    // One instance for every context: EF Core builds its services again for each new query interceptor.
    public static readonly OuterRowsInCollections Instance = new();

    public Expression QueryCompilationStarting(Expression queryExpression, QueryExpressionEventData eventData)
        => new Rewrite(eventData.Context!.Model).Visit(queryExpression);

    private sealed class Rewrite(IModel model) : ExpressionVisitor
    {
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (node.Method.DeclaringType == typeof(Enumerable) && node.Method.Name == nameof(Enumerable.Select) && node.Arguments.Count == 2
                && node.Arguments[0] is MemberExpression { Expression: ParameterExpression row } collection
                && node.Arguments[1] is LambdaExpression { Parameters.Count: 1 } selector
                && model.FindEntityType(row.Type)?.FindNavigation(collection.Member.Name)?.Inverse?.PropertyInfo is { } back)
            {
                var body = ReplacingExpressionVisitor.Replace(row, Expression.Property(selector.Parameters[0], back), selector.Body);
                if (body != selector.Body)
                    return node.Update(null, [collection, Visit(Expression.Lambda(selector.Type, body, selector.Parameters))]);
            }
            return base.VisitMethodCall(node);
        }
    }
}
