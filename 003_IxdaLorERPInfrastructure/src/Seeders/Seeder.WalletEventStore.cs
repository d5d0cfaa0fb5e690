using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
	/// <summary>
	/// Seeder class for initial database seeding operations.
	/// </summary>
	public partial class Seeder
	{
		/// <summary>
		/// Seeds StoredEvent entries for all wallets with Sequence = 0 that have no events in the store.
		/// Generates WalletCreated events with Sequence = 1 for domain event backfill.
		/// </summary>
		public static async Task SeedWalletEventStoreAsync(ERPDbContext context)
		{
			if (!await context.Wallets.AnyAsync(w => w.Sequence == 0))
				return;

			var wallets = await context.Wallets
				.Where(w => w.Sequence == 0)
				.ToListAsync();

			// Soft-deleted events count too (IgnoreQueryFilters), so a wallet whose stream exists
			// only in filtered rows is not given a second creation event.
			var existingWalletStreamIds = (await context.EventStore
				.IgnoreQueryFilters()
				.Where(e => e.AggregateType == "Wallet")
				.Select(e => e.AggregateId)
				.Distinct()
				.ToListAsync())
				.ToHashSet();

			var currencyCodes = await context.Currencies
				.Select(c => new { c.Id, c.Code })
				.ToDictionaryAsync(c => c.Id, c => c.Code);

			foreach (var wallet in wallets)
			{
				if (existingWalletStreamIds.Contains(wallet.Id))
					continue;

				var payload = wallet.ToCreatedDto();
				// A currency code already on the payload is kept; if the currency id has no match,
				// the code stays null.
				if (payload.CurrencyCode == null && currencyCodes.TryGetValue(wallet.CurrencyId, out var code))
				{
					payload.CurrencyCode = code;
				}

				var storedEvent = payload
				.ToStoredEvent(wallet.Id, 1, wallet.CreatedBy.ToString(), "default", null)
				.WithOutbox(payload.BuildTopic("default"));

				await context.EventStore.AddAsync(storedEvent);
				// Only wallets that get an event here move to sequence 1; wallets skipped because
				// a stream already exists keep sequence 0.
				wallet.SetSequence(1);
			}

			// One save at the end writes every event together with its wallet's new sequence.
			await context.SaveChangesAsync();
		}
	}
}
