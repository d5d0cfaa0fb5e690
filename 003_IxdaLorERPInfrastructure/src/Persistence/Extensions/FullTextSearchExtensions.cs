/*
 * Builds a full-text search condition string from user-entered words. Each non-blank word becomes
 * a quoted prefix term, and the terms are joined with OR or AND.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace IxdaLor.ERP.Infrastructure.Persistence.Extensions
{
    public static class FullTextSearchExtensions
    {
        /// <summary>
        /// anyWord chooses OR so any term matches, or AND so all terms must match.
        /// </summary>
        private static string BuildFullTextSearchQuery(string[] searchTerms, bool anyWord)
        {
            var logicalOperator = anyWord ? " OR " : " AND ";
            var queryBuilder = new System.Text.StringBuilder();

            for (int i = 0; i < searchTerms.Length; i++)
            {
                var term = searchTerms[i].Trim();
                // Add wildcard for partial matching
                if (!string.IsNullOrEmpty(term))
                {
                    // The operator is written only between terms, so skipped blank entries never
                    // leave a dangling AND or OR.
                    if (queryBuilder.Length > 0)
                        queryBuilder.Append(logicalOperator);
                    // For example, ["red ", "  ", "car"] with anyWord false becomes "red*" AND
                    // "car*" (each term in double quotes). An array with no non-blank entries
                    // yields an empty string.
                    queryBuilder.Append($"\"{term}*\"");
                }
            }

            return queryBuilder.ToString();
        }
    }
}
