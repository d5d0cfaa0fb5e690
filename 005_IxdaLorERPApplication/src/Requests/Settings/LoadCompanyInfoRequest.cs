/*
 * Empty MediatR request answered with the CompanyInfos Model type.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Settings;
public class LoadCompanyInfoRequest : IRequest<Response<Model>>
{
}
