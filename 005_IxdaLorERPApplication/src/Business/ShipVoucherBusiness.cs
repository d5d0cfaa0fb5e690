/*
 * Serves ship-voucher requests: it lists vouchers that match a filter, and it sets, clears or
 * adjusts the foreign currency on one voucher. Each method checks a permission first. The currency
 * update then runs the ownership, cancellation, financial-write and date guards in that order
 * before it touches the entity. It records an updated DTO under the voucher's next sequence and
 * commits the unit of work once at the end, so the entity change and its record are saved
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business
{
	public class ShipVoucherBusiness : Business
	{
		#region Constructors

		public ShipVoucherBusiness(ApplicationParameters parameters) : base(parameters) { }

		#endregion

		#region PublicMethods

		/// <summary>
		/// The ship-voucher list.
		/// </summary>
		public async Task<Response<ICollection<ShipVoucherRow>>> IndexAsync(ShipVoucherFilterModel model)
		{
			if (!CurrentUser.HasPermission(EnumPermission.ViewShip))
			{
				return Response.Fail(ResponseState.Unauthorized);
			}

			// The filter model goes to the repository unchanged, and the result is materialised
			// with ToList so the response holds a concrete collection.
			var vouchers = await UnitOfWork.ShipVouchers.SearchAsync(model);
			return Response.Success<ICollection<ShipVoucherRow>>(vouchers.ToList());
		}

		/// <summary>
		/// Set (or clear) the foreign currency a voucher is paid in.
		/// </summary>
		public async Task<Response> ApplyCurrencyAsync(
			Guid voucherId,
			VoucherCurrencyInputModel model)
		{
			if (!CurrentUser.HasPermission(EnumPermission.EditShip))
			{
				return Response.Fail(ResponseState.Unauthorized);
			}

			var voucher = await UnitOfWork.Vouchers.FindAsync(voucherId);
			if (voucher is null)
			{
				return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);
			}

			if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var ownership))
			{
				return ownership;
			}

			if (voucher.IsCancel)
			{
				return Response.Fail(ResponseState.BadRequest, Messages.CannotCancelvoucher);
			}

			if (!WriteGuard.CanPerformFinancialOperation(out var writeBlock))
			{
				return writeBlock;
			}

			// A non-null result from the date guard is a ready-made failure response, and it is
			// returned as it is.
			var closedBlock = await DateGuard.ValidateAsync(voucher.Date);
			if (closedBlock is not null)
			{
				return closedBlock.Value;
			}

			// The model works in one of three modes, checked in this order: clear the currency,
			// switch to a given currency, or change only the rate and foreign value of the
			// currency already set.
			if (model.ClearCurrency)
			{
				voucher.SetCurrency(null, null, null);
			}
			else if (model.CurrencyId is { } currencyId)
			{
				var currency = await UnitOfWork.Currencies.FindAsync(currencyId);
				if (currency is null || currency.IsDeleted)
				{
					return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
				}

				// The pattern "is not > 0" also matches null, so a missing, zero or negative rate
				// is rejected whenever a new currency is chosen.
				if (model.ExchangeRate is not > 0)
				{
					return Response.Fail(ResponseState.BadRequest, Messages.ExchangeRateRequired);
				}

				voucher.SetCurrency(currency, model.ExchangeRate, model.ForeignValue);
			}
			else if (voucher.CurrencyId is not null && (model.ExchangeRate > 0 || model.ForeignValue is not null))
			{
				// Here "<= 0" does not match null, so a null rate gets through and the stored rate
				// is kept. For example, with a currency already set, a null rate and a foreign
				// value of 50, the voucher keeps its rate and its foreign value becomes 50.
				if (model.ExchangeRate is <= 0)
				{
					return Response.Fail(ResponseState.BadRequest, Messages.ExchangeRateRequired);
				}

				voucher.SetExchangeAndForeign(model.ExchangeRate ?? voucher.ExchangeRate,
					model.ForeignValue ?? voucher.ForeignValue);
			}
			else
			{
				// This branch is reached when nothing is cleared and no currency id is given, and
				// either the voucher has no currency or the model carries neither a positive rate
				// nor a foreign value.
				return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
			}

			// The DTO is persisted before CompleteAsync so that the voucher change and its record
			// are committed together.
			await voucher.ToUpdatedDto().PersistAsync(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork, null);

			await UnitOfWork.CompleteAsync();

			return Response.SuccessEdit();
		}

		#endregion
	}
}
