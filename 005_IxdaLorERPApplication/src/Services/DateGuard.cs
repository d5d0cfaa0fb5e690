/*
 * Decides whether an authenticated user may post an entry on a given date, returning null to
 * accept it or a failed Response for the first rule broken. The rules run in order: the date may
 * not be in the future, it must fall in an existing fiscal year that is not closed, and it must
 * lie inside a backdate window. Unauthenticated callers are never checked.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Services
{
    public sealed class DateGuard : IDateGuard
    {
        private readonly ICurrentUser _currentUser;
        private readonly IFiscalYearRepository _fiscalYears;
        private readonly ISettingsService _settings;

        /// <summary>
        /// The settings reader is optional: without it the backdate window defaults to 7 days;
        /// with it the window comes from the <c>DateGuard.BackdateWindowDays</c> setting.
        /// </summary>
        public DateGuard(
            ICurrentUser currentUser,
            IFiscalYearRepository fiscalYears,
            ISettingsService? settings = null)
        {
            _currentUser = currentUser;
            _fiscalYears = fiscalYears;
            _settings = settings;
        }

        /// <summary>
        /// A null result means the date is accepted, so callers must treat any non-null Response as
        /// a rejection.
        /// </summary>
        public async Task<Response?> ValidateAsync(DateTime date)
        {
            // The guard restricts user-driven entry only — skip it when there is no authenticated caller.
            if (_currentUser is not IAuthenticatedUser)
            {
                return null;
            }

            // Time parts are dropped on both sides and compared against the local clock, so any
            // time on today is accepted.
            var today = DateTime.Now.Date;
            var entryDate = date.Date;

            if (entryDate > today)
            {
                return Response.Fail(Core.Shared.ResponseState.Unacceptable, Messages.FutureDateNotAllowed);
            }

            var fiscalYear = await _fiscalYears.GetByDateAsync(entryDate);

            if (fiscalYear == null)
            {
                return Response.Fail(Core.Shared.ResponseState.Unacceptable, string.Format(Messages.DateNotInAnyFiscalYear, entryDate.ToString("dd/MM/yyyy")));
            }

            // Because the fiscal-year checks run before the window check, an old date in a closed
            // year reports the closed-year message.
            if (fiscalYear.Status == FiscalYearStatus.Closed)
            {
                return Response.Fail(Core.Shared.ResponseState.Unacceptable, string.Format(Messages.DateInClosedFiscalYear, entryDate.ToString("dd/MM/yyyy")));
            }

            var backdateDays = _settings?.Get<int>("DateGuard.BackdateWindowDays", 7) ?? 7;

            // A negative setting is clamped to 0, which leaves only today as an accepted date.
            if (backdateDays < 0)
            {
                backdateDays = 0;
            }

            // With a 7-day window and today the 10th, the cutoff is the 3rd: the 3rd passes and
            // the 2nd fails.
            var cutoff = today.AddDays(-backdateDays);

            if (entryDate < cutoff)
            {
                return Response.Fail(
                    Core.Shared.ResponseState.Unacceptable,
                    string.Format(Messages.DateBeyondBackdateWindow, backdateDays));
            }

            return null;
        }
    }
}
