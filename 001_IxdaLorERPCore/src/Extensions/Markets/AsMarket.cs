/*
 * Maps markets to a short list model and a full extended model, taking most values from the linked
 * Customer and its Account, and offers complementary filters on Customer.IsDeleted.
 */
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Markets;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Markets
{
	public static class AsMarket
	{
		public static Expression<Func<Market, OutputModel>> Model
		{
			get
			{
				// Name comes from the customer's account, while OwnerName is stored on the market
				// itself.
				return market => new OutputModel
				{
					Id = market.Id,
					Number = market.Customer.Number,
					Name = market.Customer.Account.Name,
					OwnerName = market.OwnerName,
					PhoneNumber = market.Customer.PhoneNumber,
					Classification = market.Classification,
					IsCompletedData = market.Customer.IsCompletedData
				};
			}
		}

		/// <summary>
		/// Needs Customer, Account and two parent levels of Street loaded: AreaId is the street's
		/// parent and CityId is that parent's parent.
		/// </summary>
		public static ExtendOutputModel ToExtendModel(this Market market)
		{
			return new ExtendOutputModel
			{
				Id = market.Id,
				Number = market.Customer.Number,
				Name = market.Customer.Account.Name,
				OwnerName = market.OwnerName,
				PhoneNumber = market.Customer.PhoneNumber,
				Classification = market.Classification,
				AllowedValue = market.Customer.AllowedValue,
				MaximumPaymentPeriod = market.Customer.MaximumPaymentPeriod,
				Email = market.Customer.Email,
				Note = market.Customer.Note,
				StartDate = market.Customer.StartDate,
				IsActive = market.Customer.Account.IsActive,
				IsVIP = market.Customer.IsVIP,
				IsCompletedData = market.Customer.IsCompletedData,
				CityId = market.Street.Parent.Parent.Id,
				AreaId = market.Street.Parent.Id,
				StreetId = market.StreetId
			};
		}

		/// <summary>
		/// Expression filters, so they can run inside the database query; each row matches exactly
		/// one of them.
		/// </summary>
		public static Expression<Func<Market, bool>> IgnoreDeleted => m => !m.Customer.IsDeleted;
		public static Expression<Func<Market, bool>> OnlyDeleted => m => m.Customer.IsDeleted;
	}
}
