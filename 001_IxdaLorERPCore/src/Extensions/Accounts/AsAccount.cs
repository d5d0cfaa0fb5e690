/*
 * Builds LINQ expression trees that turn Account entities into smaller read models and filter
 * accounts by type. Because they are expressions rather than delegates, a query provider can
 * translate them, while ToCustomModel compiles one to use on a single in-memory account. Balances
 * are always the sum of Debtor minus Creditor over the account's detail rows. Every type filter
 * also requires IsActive.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Accounts
{
	public static class AsAccount
	{
		public static Expression<Func<Account, CustomerAccountModel>> CustomerModel
		{
			get
			{
				// The null checks matter when this runs in memory. An account with no customer
				// gets Guid.Empty ids, a null sale type and price level 1.
				return account => new CustomerAccountModel()
				{
					AccountId = account.Id,
					MarketerId = account.Customer != null && account.Customer.Marketer != null ? account.Customer.Marketer.Id : Guid.Empty,
					MarketId = account.Customer != null && account.Customer.Market != null ? account.Customer.Market.Id : Guid.Empty,
					Name = account.Name,
					Type = account.Type,
					DefaultSaleType = account.Customer != null ? account.Customer.DefaultSaleType : null,
					PriceLevel = account.Customer != null ? account.Customer.PriceLevel : (byte)1,
				};
			}
		}

		public static CustomerAccountModel ToCustomModel(this Account account)
		{
			// Compiles the projection again on each call and runs it against this one account.
			return CustomerModel.Compile()(account);
		}


		public static Expression<Func<Account, CustomModel>> CustomModel
		{
			get
			{
				// Two detail rows, 100/30 and 0/50, give a Balance of 70 − 50 = 20.
				return account => new CustomModel()
				{
					Id = account.Id,
					Name = account.Name,
					Type = account.Type,
					Number = account.Number,
					Balance = account.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor),
				};
			}
		}

		public static Expression<Func<Account, KeyValuePair>> KeyVal
		{
			get
			{
				return account => new()
				{
					Key = account.Id,
					Value = account.Name,
				};
			}
		}

		public static Expression<Func<Account, OutputModel>> OutputModel
		{
			get
			{
				// Splits the net balance by its sign. A net of 20 gives Debtor 20 and Creditor 0,
				// while a net of −40 gives Debtor 0 and Creditor 40. A net of zero lands in Debtor
				// as 0.
				return account => new()
				{
					Id = account.Id,
					Number = account.Number,
					Name = account.Name,
					Debtor = account.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor) >= 0 ? account.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor) : 0.000M,
					Creditor = account.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor) < 0 ? Math.Abs(account.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor)) : 0.000M,
					Type = account.Type,
				};
			}
		}
		/// <summary>
		/// Builds the same shape with zero balances and never reads AccountDetails.
		/// </summary>
		public static OutputModel ToNewOutputModel(this Account account)
		{
			return new()
			{
				Id = account.Id,
				Name = account.Name,
				Number = account.Number,
				Debtor = 0.000M,
				Creditor = 0.000M,
				Type = account.Type,
			};
		}

		public static Expression<Func<Account, bool>> GetActiveAccounts
		{
			get
			{
				return account => account.IsActive;
			}
		}

		public static Expression<Func<Account, bool>> GetPaymentAndTreasuryAccounts
		{
			get
			{
				// The parentheses keep the OR together, so inactive accounts of either type are
				// excluded.
				return account => (account.Type == AccountType.Treasury || account.Type == AccountType.PaymentMethod) && account.IsActive;
			}
		}

		public static Expression<Func<Account, bool>> GetPaymentAccounts
		{
			get
			{
				return account => account.Type == AccountType.PaymentMethod && account.IsActive;
			}
		}

		public static Expression<Func<Account, bool>> GetMarketerAccounts
		{
			get
			{
				return account => account.Type == AccountType.Marketer && account.IsActive;
			}
		}

		public static Expression<Func<Account, bool>> GetTreasuryAccounts
		{
			get
			{
				return account => account.Type == AccountType.Treasury && account.IsActive;
			}
		}

		public static Expression<Func<Account, bool>> GetCustomerAccounts
		{
			get
			{
				return account => account.Type == AccountType.Customer && account.IsActive;
			}
		}
	}
}
