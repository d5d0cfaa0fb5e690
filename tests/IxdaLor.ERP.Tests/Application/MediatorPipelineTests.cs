/*
 * Sends requests through the MediatR pipeline as AddApplicationService wires it, with handlers
 * also registered from this test assembly and a fake authenticator. A LoginRequest checks that the
 * handler passes on the authenticator's answer. An empty LoginRequest checks that validation
 * throws before any handler runs. FailingQuery lets each test pick the exception a handler throws,
 * so the mapping of database constraint errors to failed responses can be observed.
 */
using System.Security.Claims;
using EntityFramework.Exceptions.Common;
using FluentValidation;
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Tests.Application;

/// <summary>
/// Requests sent through MediatR as AddApplicationService joins it: validation, handler, database
/// error mapping.
/// </summary>
public class MediatorPipelineTests
{
    private sealed class Authenticator(Response<OutputModel> answer) : IAuthenticator
    {
        /// <summary>
        /// Counts only the username/password login, so the validation test can prove the handler
        /// was never reached.
        /// </summary>
        public int Calls;
        public Task<Response<OutputModel>> LoginAsync(string username, string password) { Calls++; return Task.FromResult(answer); }
        public UserLogin CurrentAccount { get; set; } = null!;
        public bool IsLoggedIn => false;
        public Response Response => default;
        /// <summary>
        /// Empty accessors let subscription succeed without storing handlers.
        /// </summary>
        public event Action StateChanged { add { } remove { } }
        public Task<Response<Claim>> LoginApiAsync(string username, string password) => throw new NotSupportedException();
        public void Logout() => throw new NotSupportedException();
        public Task<bool> GetAccessAsync(ClaimsPrincipal principal) => throw new NotSupportedException();
        public Task<Response<OutputModel>> LoginAsync(Guid activeSessionId) => throw new NotSupportedException();
        public Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync() => throw new NotSupportedException();
        public Task<bool> HasPermission(EnumPermission permissionName) => throw new NotSupportedException();
        public Task<bool> IsCorrectAsync(EnumPermission permission, bool fromController = false) => throw new NotSupportedException();
    }

    /// <summary>
    /// Carries the exception its handler will throw.
    /// </summary>
    public record FailingQuery(Exception Error) : IRequest<Response<int>>;

    public class FailingQueryHandler : IRequestHandler<FailingQuery, Response<int>>
    {
        public Task<Response<int>> Handle(FailingQuery request, CancellationToken cancellationToken) => throw request.Error;
    }

    private static IMediator Mediator(Authenticator authenticator)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddApplicationService();
        // Picks up FailingQueryHandler from this assembly next to the application's own handlers.
        services.AddMediatR(m => m.RegisterServicesFromAssemblyContaining<MediatorPipelineTests>());
        // The same authenticator instance is registered, so the test can read its Calls
        // afterwards.
        services.AddSingleton<IAuthenticator>(authenticator);
        return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IMediator>();
    }

    [Fact]
    public async Task Login_returns_the_signed_in_user_and_passes_refusals_on()
    {
        var user = new OutputModel { Id = Guid.NewGuid(), Name = "admin", PermissionsNames = ["ViewUser"] };
        var signedIn = await Mediator(new Authenticator(Response.Success(user))).Send(new LoginRequest("admin", "secret"));
        var refused = await Mediator(new Authenticator(Response.Fail(ResponseState.Unauthorized, "no"))).Send(new LoginRequest("admin", "bad"));

        Assert.True(signedIn.IsValid);
        // Same instance: the handler puts the authenticator's OutputModel into Model.User
        // unchanged.
        Assert.Same(user, signedIn.Model.User);
        Assert.Equal(ResponseState.Unauthorized, refused.State);
        // A refused login keeps the authenticator's state and carries no model.
        Assert.Null(refused.Model);
    }

    [Fact]
    public async Task An_invalid_request_is_stopped_before_its_handler()
    {
        var authenticator = new Authenticator(Response.Success(new OutputModel()));

        // Both fields are empty, and validation raises ValidationException instead of returning a
        // response.
        var error = await Assert.ThrowsAsync<ValidationException>(() => Mediator(authenticator).Send(new LoginRequest("", "")));

        // One error for each empty field.
        Assert.Equal(2, error.Errors.Count());
        Assert.Equal(0, authenticator.Calls);
    }

    [Fact]
    public async Task Database_constraint_errors_become_failed_responses()
    {
        var mediator = Mediator(new Authenticator(default));

        var duplicate = await mediator.Send(new FailingQuery(new UniqueConstraintException("dup", null!, [], "IX_Name")));
        var missing = await mediator.Send(new FailingQuery(new ReferenceConstraintException("fk", null!, [], "FK_Ref")));

        // A unique constraint becomes Conflict, a reference constraint becomes NotFound, and any
        // other exception propagates to the caller.
        Assert.Equal(ResponseState.Conflict, duplicate.State);
        Assert.Equal(ResponseState.NotFound, missing.State);
        await Assert.ThrowsAsync<InvalidOperationException>(() => mediator.Send(new FailingQuery(new InvalidOperationException())));
    }
}
