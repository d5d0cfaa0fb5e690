/*
 * Defines the command that asks to update the category with the given Id using the EditModel
 * input, with an OutputModel as its response.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemComponent.Category;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Application.Handlers.Category.Commands.Update
{
    public record UpdateCategoryCommand(Guid Id, EditModel Input) : ICommand<OutputModel>;
}
