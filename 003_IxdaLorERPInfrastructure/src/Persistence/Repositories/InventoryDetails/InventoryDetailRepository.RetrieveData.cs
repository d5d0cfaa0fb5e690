/*
 * Looks up inventory rows for one inventory by building a text command for one of three stored
 * procedures from a search name, then converts the rows. AnyWord chooses between a whole-phrase
 * search and a word-by-word search, and inclusive is passed to each procedure as 1 or 0. The query
 * runs through _useWrapper, and QueryProcToSalesItemCore shapes the rows into SalesModel results.
 */
using Azure;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.DTOs.DashBoard;
using IxdaLor.ERP.Application.DTOs.InventoryDetails;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Core.Constants.PermissionTables;
using IxdaLor.ERP.Core.Constants.Permissions;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Dtos.Common;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.Item.Filters;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemCatrgoryGroup;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemPriceList;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemPriceList.Filters;
using IxdaLor.ERP.Core.Models.ItemComponent.PackageToItems;
using IxdaLor.ERP.Core.Models.ItemComponent.PackageToItems.Filters;
using IxdaLor.ERP.Core.Models.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        async Task<IEnumerable<SalesModel>> RetrieveDataSqlServer(Guid inventoryId, CancellationToken cancellationToken, string name = null, bool inclusive = false, bool AnyWord = true)
        {

            string sql = null;
            if (AnyWord)
            {
                // Replace makes a single left-to-right pass, so two spaces become one but three
                // spaces become two.
                name = name?.Replace("  ", " ");
                // Single quotes are doubled because the value goes inside a quoted literal in the
                // command text, so O'Brien becomes O''Brien. A null name stays null, and
                // interpolation renders it as '' on the next line.
                var escapedName = name?.Replace("'", "''");
                sql = $"exec proInventoryAnyChar '{escapedName}', {(inclusive ? 1 : 0)}, '{inventoryId}'";
            }
            else
            {
                // Split name into words
                var words = name?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();

                // A null name or one made only of spaces gives no words, so proInventoryAnd is
                // called with an empty search string.
                if (words.Length == 0)
                {
                    // Empty case — fallback to empty string search
                    sql = $"exec proInventoryAnd '', {(inclusive ? 1 : 0)}, '{inventoryId}'";
                }
                else
                {
                    // Join the words as a pipe-delimited list
                    string sqlArray = "CAST(N'" + string.Join("|", words.
                        Select(w => w.Replace("'", "''"))) + "' AS VARCHAR(2000))";

                    // For the input "red box", the first argument is CAST(N'red|box' AS
                    // VARCHAR(2000)), each word's quotes having been doubled first.
                    sql = $"exec proInventoryAndWord {sqlArray}, {(inclusive ? 1 : 0)}, '{inventoryId}'";
                }
            }

            var data = await _useWrapper.QueryAsync<XElement2>(sql);
            // A null query result reaches QueryProcToSalesItemCore as null, because of the ?.
            // operator.
            var agg = QueryProcToSalesItemCore(inventoryId, false, data?.ToList());

            var result = agg;
            return result;
        }
    }
}
