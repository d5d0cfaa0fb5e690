/*
 * Bundles the unit of work, current user, mediator and related services into one object, and fills
 * any omitted optional service with a default built from the same user and unit of work; disposing
 * the bundle disposes the unit of work.
 */
using MediatR;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Application;

public class ApplicationParameters(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IMediator mediator,
    IDepartmentWriteGuard? writeGuard = null,
    IDateGuard? dateGuard = null,
    ISettingsService? settings = null,
    IPasswordHasherService? passwordHasher = null,
    PasswordPolicySettings? passwordPolicy = null) : IDisposable
{
    public IUnitOfWork UnitOfWork { get; } = unitOfWork;
    public ICurrentUser CurrentUser { get; } = currentUser;
    public IMediator Mediator { get; } = mediator ?? throw new ArgumentNullException(nameof(mediator));
    public IDepartmentWriteGuard WriteGuard { get; } = writeGuard ?? new IxdaLor.ERP.Application.Services.DepartmentWriteGuard(currentUser);
    /// <summary>
    /// The default guard shares this object's unit of work and current user, so it reads the same
    /// fiscal years; settings may be null.
    /// </summary>
    public IDateGuard DateGuard { get; } = dateGuard ?? new IxdaLor.ERP.Application.Services.DateGuard(currentUser, unitOfWork.FiscalYears, settings);
    public ISettingsService? Settings { get; } = settings;
    public IPasswordHasherService PasswordHasher { get; } = passwordHasher ?? new IxdaLor.ERP.Application.Services.PasswordHasherService();
    public PasswordPolicySettings PasswordPolicy { get; } = passwordPolicy ?? new PasswordPolicySettings();


    /// <summary>
    /// Releases the shared unit of work, which every other member here depends on.
    /// </summary>
    public void Dispose() => UnitOfWork.Dispose(); 
}
