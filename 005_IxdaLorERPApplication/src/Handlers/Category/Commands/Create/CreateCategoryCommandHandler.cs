/*
 * Creates a category at one of three levels after a permission check, and resolves a parent for
 * any level below the first. The new entity is added through the unit of work. A Created event
 * with a level-tagged audit label is then published at sequence 1, the entity's sequence is set to
 * 1, and CompleteAsync runs last. Level-one results are mapped with ToModel, and other levels with
 * OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Categories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Category.Commands.Create;

public record CreateCategoryCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateCategoryCommandHandler : ICommandHandler<CreateCategoryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateCategoryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateCategoryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddCategory))
        {
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var input = request.Input;

        // ParentId is required for levels two and three. The ! only silences the compiler, so a
        // missing value throws InvalidOperationException instead of returning a failure.
        var parent = input.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne ? null : await _unitOfWork.Category.FindAsync(input.ParentId!.Value);
        // Only reached when a parent id was given but no category was found for it.
        if (parent == null && input.CategoryLevel != Core.Models.Enum.CategoryLevel.levelOne)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
        }

        var category = new Core.Entities.ItemComponent.Category(input.Name, parent, _currentUser.Id);
        await _unitOfWork.Category.AddAsync(category);

        // Set AuditLabel based on CategoryLevel
        string levelLabel = input.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne 
            ? " ( الفئة الاولى ) " 
            : (input.CategoryLevel == Core.Models.Enum.CategoryLevel.SecondLevel 
                ? " ( الفئة الثانية ) " 
                : " ( الفئة الثالثة ) ");

        var createdDto = category.ToCreatedDto();
        createdDto.AuditLabel = category.Name + levelLabel;

        await _eventPublisher.PublishAsync(createdDto, category.Id, 1, cancellationToken);

        // Keeps the entity's sequence equal to the number just used for the published event, so
        // later update and delete events continue from 1.
        category.SetSequence(1);
        await _unitOfWork.CompleteAsync();

        return input.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne
            ? Response.SuccessCreate(category.ToModel())
            : Response.SuccessCreate(category.OutputModel());
    }
}
