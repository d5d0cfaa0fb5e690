/*
 * Creates a department after checking permission, the single-main-department rule, name uniqueness
 * and that any given parent exists. Its hierarchical number is the parent's number plus a
 * two-digit segment. That segment is either the suffix the client sent or the next value after the
 * parent's last child. The department is added, branch defaults are seeded from the input flags,
 * and a Created event is published with sequence 1, all before one CompleteAsync. Unique-index
 * violations raised on commit are mapped to failure responses by matching index names in the
 * database error text.
 */
#region Imports
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Departments.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using MediatR;
#endregion

namespace IxdaLor.ERP.Application.Handlers.Department.Commands.Create;

public record CreateDepartmentCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateDepartmentCommandHandler
    : ICommandHandler<CreateDepartmentCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    private readonly IBranchDefaultsSeeder _branchDefaultsSeeder;

    public CreateDepartmentCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher,
        IBranchDefaultsSeeder branchDefaultsSeeder)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
        _branchDefaultsSeeder = branchDefaultsSeeder;
    }

    public async Task<Response<OutputModel>> Handle(CreateDepartmentCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.AddDepartment))
            return Response<OutputModel>.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        // This early check gives a clear message. A unique violation naming
        // UX_Departments_IsMain_Single is still handled on commit, for a main department created
        // between this check and the save.
        if (request.Input.IsMain && await _unitOfWork.Departments.AnyMainExistsAsync())
            return Response<OutputModel>.Fail(ResponseState.Conflict, Messages.MainDepartmentAlreadyExists);

        if (!string.IsNullOrWhiteSpace(request.Input.Name) && await _unitOfWork.Departments.IsNameTakenAsync(request.Input.Name))
            return Response<OutputModel>.Fail(ResponseState.Conflict, Messages.DepartmentNameAlreadyExists);

        string parentNumber;
        if (!string.IsNullOrWhiteSpace(request.Input.ParentNumber))
        {
            var parent = await _unitOfWork.Departments.GetByNumberAsync(request.Input.ParentNumber);
            if (parent is null)
                return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);
            parentNumber = request.Input.ParentNumber;
        }
        else
        {
            // With no parent the department is top-level, and its whole number is just its own
            // two-digit segment, for example "03".
            parentNumber = "";
        }

        string nextNumber;
        if (!string.IsNullOrWhiteSpace(request.Input.NumberSuffix))
        {
            // الواجهة أرسلت الجزء الفريد (رقمين): ندمجه مع رقم الأب.
            var suffix = request.Input.NumberSuffix.Trim();
            // The suffix must be exactly two digits and not "00". Parent "01" with suffix "07"
            // gives "0107", while "7", "7a" and "00" are rejected.
            if (suffix.Length != 2 || !suffix.All(char.IsDigit) || suffix == "00")
                return Response<OutputModel>.Fail(ResponseState.Conflict, "رقم الفرع يجب أن يكون رقمين (01 إلى 99).");

            nextNumber = parentNumber + suffix;

            var duplicate = await _unitOfWork.Departments.GetByNumberAsync(nextNumber);
            if (duplicate is not null)
                return Response<OutputModel>.Fail(ResponseState.Conflict, $"رقم الفرع «{nextNumber}» مستخدم مسبقاً.");
        }
        else
        {
            nextNumber = await GenerateNextNumberAsync(parentNumber);
        }

        var department = new Core.Domains.Departments.Department(
            request.Input.Name,
            nextNumber,
            request.Input.IsMain);

        await _unitOfWork.Departments.AddAsync(department);

        var seedOptions = new BranchDefaultOptions(
            request.Input.CreateInventory,
            request.Input.CreateTreasury,
            request.Input.CreateCashCustomer);
        await _branchDefaultsSeeder.SeedForDepartmentAsync(department, seedOptions, cancellationToken);

        await _eventPublisher.PublishAsync(
            department.ToCreatedDto(),
            department.Id,
            sequence: 1,
            cancellationToken);

        // The sequence matches the 1 just given to the Created event. Later update and delete
        // handlers publish at department.NextSequence().
        department.SetSequence(1);

        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateException ex) when (IsUniqueViolation(ex))
        {
            // The inner exception is preferred because it usually carries the database's own
            // constraint text.
            var message = ex.InnerException?.Message ?? ex.Message;
            if (message.Contains("IX_Departments_Name", StringComparison.OrdinalIgnoreCase))
                return Response<OutputModel>.Fail(ResponseState.Conflict, Messages.DepartmentNameAlreadyExists);
            if (message.Contains("IX_Departments_Number", StringComparison.OrdinalIgnoreCase))
                return Response<OutputModel>.Fail(ResponseState.Conflict, Messages.DepartmentNameAlreadyExists);
            if (message.Contains("UX_Departments_IsMain_Single", StringComparison.OrdinalIgnoreCase))
                return Response<OutputModel>.Fail(ResponseState.Conflict, Messages.MainDepartmentAlreadyExists);
            return Response<OutputModel>.Fail(ResponseState.BadRequest, Messages.DepartmentNameAlreadyExists);
        }

        return Response<OutputModel>.SuccessCreate(department.ToModel());
    }

    /// <summary>
    /// Detection works only on the message text. A DbUpdateException without these phrases is not
    /// caught by the filter and reaches the caller.
    /// </summary>
    private static bool IsUniqueViolation(DbUpdateException ex)
    {
        var message = ex.InnerException?.Message ?? ex.Message;
        return message.Contains("duplicate key", StringComparison.OrdinalIgnoreCase)
            || message.Contains("UNIQUE KEY", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Adds one to the last two characters of the highest existing child number. Parent "01" with
    /// last child "0104" yields "0105", and with no children it yields "0101". The prefix always
    /// comes from parentNumber, not from the stored child number.
    /// </summary>
    private async Task<string> GenerateNextNumberAsync(string parentNumber)
    {
        var lastChildNumber = await _unitOfWork.Departments.GetLastChildNumberAsync(parentNumber);

        if (lastChildNumber is null)
        {
            return parentNumber + "01";
        }

        var lastSegment = lastChildNumber.Substring(lastChildNumber.Length - 2);
        var nextSequence = int.Parse(lastSegment) + 1;

        return parentNumber + nextSequence.ToString("D2");
    }
}
