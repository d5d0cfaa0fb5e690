/*
 * For each Wallet aggregate whose event chain stops at sequence number 1, the seeder adds one
 * event per account detail row that references it. The events are numbered after the genesis
 * event, sorted by date and then number, and given an outbox topic. The wallet's sequence is then
 * updated. Each wallet is saved on its own, and the change tracker is cleared before the next one.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Dtos.Send.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Interfaces.Services.Exports;
using IxdaLor.ERP.Application.Requests.Accounting.BonodAccount;
using IxdaLor.ERP.Application.Requests.Accounting.BonodAccount.BalanceSheet;
using IxdaLor.ERP.Application.Requests.Configurations;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Configurations;
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Entities.Permissions;
using IxdaLor.ERP.Core.Enums.Accounting;
using IxdaLor.ERP.Core.Enums.Accounting.BalanceSheet;
using IxdaLor.ERP.Core.Enums.Products.V1;
using IxdaLor.ERP.Infrastructure.Migrations;
using IxdaLor.ERP.Infrastructure.Services.Exports;
using System;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        private static async Task BackfillPayloadsIfNeeded(ERPDbContext context)
        {
            // Wallet aggregates whose event chain is a single Genesis event
            var genesisOnly = (await context.EventStore
                .IgnoreQueryFilters()
                .Where(e => e.AggregateType == "Wallet")
                .GroupBy(e => e.AggregateId)
                .Where(g => g.Max(e => e.SequenceNumber) == 1)
                .Select(g => g.Key)
                .ToListAsync())
                .ToHashSet();

            if (genesisOnly.Count == 0)
                return;

            // Wallets referenced by migrated operational rows
            var walletIds = (await context.AccountDetails
                .IgnoreQueryFilters()
                .Where(ad => ad.WalletId != null)
                .Select(ad => ad.WalletId!.Value)
                .Distinct()
                .ToListAsync())
                .Where(id => genesisOnly.Contains(id))
                .ToList();

            if (walletIds.Count == 0)
                return;

            // Saves any pending tracked changes first, because the ChangeTracker.Clear calls in
            // the loop would discard them.
            await context.SaveChangesAsync();

            foreach (var walletId in walletIds)
            {
                // The wallet is loaded with tracking, so SetSequence below is persisted by the
                // later SaveChangesAsync.
                var wallet = await context.Wallets
                    .FirstOrDefaultAsync(w => w.Id == walletId);

                if (wallet is null)
                    continue;

                var details = await context.AccountDetails
                    .IgnoreQueryFilters()
                    .AsNoTracking()
                    .Where(ad => ad.WalletId == walletId)
                    .OrderBy(ad => ad.Date)
                    .ThenBy(ad => ad.Number)
                    .ToListAsync();

                if (details.Count == 0)
                {
                    context.ChangeTracker.Clear();
                    continue;
                }

                // Starts at the genesis number, so three detail rows become events 2, 3 and 4, and
                // the wallet's sequence is set to 4.
                long seq = 1;
                foreach (var ad in details)
                {
                    var txDto = ad.ToTransactionCreatedDto(walletId, wallet.CurrencyId);
                    var stored = txDto
                        .ToStoredEvent(walletId, ++seq, (ad.UserId ?? Guid.Empty).ToString())
                        .WithOutbox(txDto.BuildTopic());

                    await context.EventStore.AddAsync(stored);
                }

                wallet.SetSequence(seq);
                await context.SaveChangesAsync();

                context.ChangeTracker.Clear();
            }
        }
    }
}
