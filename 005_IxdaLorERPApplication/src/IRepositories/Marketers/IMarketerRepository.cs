/*
 * Declares data access for Marketer records: a paged search that takes a FilterModel, a projection
 * and an extra filter predicate, lookup of one marketer's classification, and duplicate checks by
 * number, name, card number or passport number, each paired with an id.
 */
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.Marketers;

public interface IMarketerRepository : IRepository<Marketer>
{
    Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Marketer, TResult>> target, Expression<Func<Marketer, bool>> predicate);

    Task<MarketerClassification> GetClassificationById(Guid id);

    Task<bool> IsExist(Guid id, int number);

    Task<bool> IsExist(Guid id, string name);

    Task<bool> IsExistByCardNumber(Guid id, string cardNumber);

    Task<bool> IsExistByPassportNumber(Guid id, string passportNumber);
}
