/*
 * Offers permission-checked listing, creation, editing, removal and lookup of currencies, each
 * returning a Response envelope. Every method first runs CurrenciesValidation and, on failure,
 * returns the Response that the validation object stored. The writing methods then build or load
 * the Currency entity through UnitOfWork, record an event DTO through PersistAsync with a sequence
 * number, and commit once with CompleteAsync. The entity change and its event are therefore saved
 * by the same commit. In create and edit, a unique-constraint failure at commit is turned into a
 * Conflict response.
 */
using EntityFramework.Exceptions.Common;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Currencies.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Currencies;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business
{
    public class CurrenciesBusiness : Business
    {
        /// <summary>
        /// Shared by every method of this instance; each IsCorrectAsync call leaves its failure
        /// result in Response, so that property is read right after the failing call.
        /// </summary>
        private readonly CurrenciesValidation _validation;

        public CurrenciesBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new CurrenciesValidation(parameters);
        }
        #region Index
        public async Task<Response<PreloadModel>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewCurrecy, false))
            {
                return _validation.Response;
            }
            // Passes AsCurrencies.Model to shape the items that are wrapped in the PreloadModel.
            var all = await UnitOfWork.Currencies.GetAllAsync(AsCurrencies.Model);
            return Core.Shared.Response.Success(new PreloadModel { Currencies = all });
        }
        #endregion
        #region Create
        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddCurrecy))
            {
                return _validation.Response;
            }

            // The new entity is built with the true flag and the current user's id before anything
            // is stored.
            var currency = new Core.Entities.Currency(model.Name, model.Code, model.ExchangeRate, true, CurrentUser.Id);

            await UnitOfWork.Currencies.AddAsync(currency);
            // A new currency's event always carries sequence 1, and SetSequence(1) makes the
            // entity's sequence agree with that first event before the commit.
            await currency.ToCreatedDto().PersistAsync(currency.Id, 1, CurrentUser, UnitOfWork);
            currency.SetSequence(1);
            // A duplicate that breaks a unique constraint is only detected here, at commit, and is
            // answered with Conflict instead of letting the exception escape.
            try
            {
                await UnitOfWork.CompleteAsync();
            }
            catch (UniqueConstraintException)
            {
                return Core.Shared.Response.Fail(ResponseState.Conflict, Messages.CurrenciesExists);
            }

            return Core.Shared.Response.SuccessCreate(currency.ToModel());
        }
        #endregion

        #region Edit
        public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditCurrecy))
            {
                return _validation.Response;
            }

            var currency = await UnitOfWork.Currencies.FindAsync(id, false);

            // A missing currency and an already removed one both get BadRequest with
            // CurrencyNotFound.
            if (currency == null || currency.IsDeleted)
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
            }
            // The old name is read before Modify overwrites it, because the update event is built
            // from it.
            var currentName = currency.Name;
            // The comparison is exact and ordinal: when name, code and rate all match, nothing is
            // modified, no event is written and nothing is committed. For example, "Dollar"
            // against "dollar" differs, so the edit goes ahead.
            if (
              string.Equals(currentName, model.Name, StringComparison.Ordinal) &&
              string.Equals(currency.Code, model.Code, StringComparison.Ordinal) &&
              currency.ExchangeRate == model.ExchangeRate)
            {
                return Core.Shared.Response.SuccessEdit(currency.ToModel());
            }
            currency.Modify(model.Name, model.Code, model.ExchangeRate, CurrentUser.Id);

            // Persist the event
            await currency.ToUpdatedDto(currentName).PersistAsync(currency.Id, currency.NextSequence(), CurrentUser, UnitOfWork);
            try
            {
                await UnitOfWork.CompleteAsync();
            }
            catch (UniqueConstraintException)
            {
                return Core.Shared.Response.Fail(ResponseState.Conflict, Messages.CurrenciesExists);
            }

            return Core.Shared.Response.SuccessEdit(currency.ToModel());
        }
        #endregion

        #region Delete
        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteCurrecy, id))
            {
                return _validation.Response;
            }
            var currency = await UnitOfWork.Currencies.FindAsync(id, false);
            if (currency == null || currency.IsDeleted)
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
            }

            // Because of the IsDeleted check above, deleting the same id a second time returns
            // BadRequest and writes no second event.
            currency.Remove(CurrentUser.Id);
            await currency.ToDeletedDto().PersistAsync(currency.Id, currency.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessDelete();
        }
        #endregion

        #region Find

        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewCurrecy, false))
            {
                return _validation.Response;
            }
            // Only null counts as not found here; IsDeleted is not checked, unlike in Edit and
            // Delete.
            var client = await UnitOfWork.Currencies.FindAsync(id, false);
            if (client == null)
            {
                return Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
            }
            return Core.Shared.Response.Success(client.ToModel());
        }

        #endregion
    }
}
