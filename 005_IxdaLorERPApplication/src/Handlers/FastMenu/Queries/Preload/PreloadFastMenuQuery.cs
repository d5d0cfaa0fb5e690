/*
 * Declares a query with no fields whose result is a fast-menu PreloadModel, so the matching
 * handler gets no input beyond the request type itself.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Diagnostics.CodeAnalysis;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.Preload;

public class PreloadFastMenuQuery : IQuery<Core.Models.FastMenus.PreloadModel>
{
}
