/*
 * Maps marketers to a short list model and a full extended model; most values live on the linked
 * Customer and its Account, and deletion is tracked on Customer, which the two filter expressions
 * test.
 */
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Marketers
{
	public static class AsMarketer
	{
		public static Expression<Func<Marketer, OutputModel>> Model
		{
			get
			{
				// Requires Customer, its Account and MarketingArea to be present; only the area
				// name is taken.
				return marketer => new OutputModel
				{
					Id = marketer.Id,
					Name = marketer.Customer.Account.Name,
					Number = marketer.Customer.Number,
					PhoneNumber = marketer.Customer.PhoneNumber,
					Classification = marketer.Classification,
					MarketingArea = marketer.MarketingArea.Name,
					IsCompletedData = marketer.Customer.IsCompletedData
				};
			}
		}

		/// <summary>
		/// CityId and AreaId are found by walking up the street's parents: a street 12 whose parent
		/// is 5 and grandparent is 1 gives StreetId 12, AreaId 5, CityId 1, so both parent levels
		/// must be loaded.
		/// </summary>
		public static ExtendOutputModel ToExtendModel(this Marketer marketer)
		{
			return new ExtendOutputModel
			{
				Id = marketer.Id,
				Name = marketer.Customer.Account.Name,
				Number = marketer.Customer.Number,
				Classification = marketer.Classification,
				CityId = marketer.Street.Parent.Parent.Id,
				AreaId = marketer.Street.Parent.Id,
				StreetId = marketer.StreetId,
				MarketingArea = new KeyValuePair
				{
					Key = marketer.MarketingArea.Id,
					Value = marketer.MarketingArea.Name
				},
				PhoneNumber = marketer.Customer.PhoneNumber,
				CardNumber = marketer.CardNumber,
				PassportNumber = marketer.PassportNumber,
				AllowedValue = marketer.Customer.AllowedValue,
				MaximumPaymentPeriod = marketer.Customer.MaximumPaymentPeriod,
				Email = marketer.Customer.Email,
				Note = marketer.Customer.Note,
				StartDate = marketer.Customer.StartDate,
				IsActive = marketer.Customer.Account.IsActive,
				IsVIP = marketer.Customer.IsVIP,
				IsCompletedData = marketer.Customer.IsCompletedData
			};
		}
		/// <summary>
		/// Returns a deferred Select, so the mapping runs again on each enumeration and any missing
		/// navigation fails then, not here.
		/// </summary>
		public static IEnumerable<ExtendOutputModel> ToExtendModels(this IEnumerable<Marketer> marketers)
		{
			return marketers.Select(m => ToExtendModel(m));
		}
		/// <summary>
		/// These two filters are exact complements over Customer.IsDeleted and, being expressions,
		/// can be translated by a query provider.
		/// </summary>
		public static Expression<Func<Marketer, bool>> IgnoreDeleted => m => !m.Customer.IsDeleted;
		public static Expression<Func<Marketer, bool>> OnlyDeleted => m => m.Customer.IsDeleted;
	}
}
