global using IxdaLor.ERP.Application.Abstractions.Messaging;
global using IxdaLor.ERP.Application.Contracts;
global using IxdaLor.ERP.Application.Contracts.Services;
global using IxdaLor.ERP.Application.IRepositories;
global using IxdaLor.ERP.Core;
global using IxdaLor.ERP.Core.Resources;
global using IxdaLor.ERP.Core.Shared;
global using MediatR;
