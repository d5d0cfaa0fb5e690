/*
 * Extension methods that run a paged query in two database round trips. The first counts every row
 * matching the query, and the second fetches one page with Skip and Take. Both results go into a
 * page model, optionally with a projection applied on the server.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Extensions
{
    public static class PaginationExtensions
    {
        /// <summary>
        /// Filters and ordering must already be on the query, because both the count and the page
        /// are taken from it as it stands.
        /// </summary>
        public static async Task<PaginationModel<T>> ToPaginatedAsync<T>(this IQueryable<T> query, IPagination filter, CancellationToken cancellationToken = default)
        {
            var totalRecords = await query.CountAsync(cancellationToken);
            // Pages are 1-based. For CurrentPage 3 and PageSize 20, skip is 40 and the page holds
            // rows 41 to 60, while Total is the full count.
            var skip = (filter.CurrentPage - 1) * filter.PageSize;

            var list = await query
                .Skip(skip)
                .Take(filter.PageSize)
                .ToListAsync(cancellationToken);

            return new PaginationModel<T>
            {
                Data = list,
                Total = totalRecords,
                CurrentPage = filter.CurrentPage,
                PageSize = filter.PageSize
            };
        }


        /// <summary>
        /// The projection overload counts the source rows and shapes only the fetched page into
        /// TResult.
        /// </summary>
        public static async Task<PaginationModel<TResult>> ToPaginatedAsync<TSource, TResult>(
                this IQueryable<TSource> query,
                IPagination filter,
                System.Linq.Expressions.Expression<Func<TSource, TResult>> projection,
                CancellationToken cancellationToken = default)
        {
            var totalRecords = await query.CountAsync(cancellationToken);
            var skip = (filter.CurrentPage - 1) * filter.PageSize;

            // Select comes after Skip and Take, so the projection is translated into the same SQL
            // and only the page's rows are projected.
            var list = await query
                .Skip(skip)
                .Take(filter.PageSize)
                .Select(projection)
                .ToListAsync(cancellationToken);

            return new PaginationModel<TResult>
            {
                Data = list,
                Total = totalRecords,
                CurrentPage = filter.CurrentPage,
                PageSize = filter.PageSize
            };
        }
        /// <summary>
        /// This variant takes page number and size directly and returns a PagedList instead of a
        /// PaginationModel.
        /// </summary>
        public static async Task<PagedList<T>> ToPagedListAsync<T>(
            this IQueryable<T> query,
            int pageNumber,
            int pageSize,
            CancellationToken cancellationToken = default)
        {
            // Same 1-based arithmetic: page 2 with size 10 skips 10 rows.
            var skip = (pageNumber - 1) * pageSize;

            var totalRecords = await query.CountAsync(cancellationToken);
            var list = await query.Skip(skip).Take(pageSize).ToListAsync(cancellationToken);

            return new PagedList<T>(list, pageNumber, pageSize, totalRecords);
        }

    }
}
