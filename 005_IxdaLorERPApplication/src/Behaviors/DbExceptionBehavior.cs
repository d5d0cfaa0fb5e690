using EntityFramework.Exceptions.Common;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Behaviors
{

    /// <summary>
    /// يلتقط استثناءات EF Core الشائعة ويحوّلها لـ Response fail بدلاً من 500.
    ///
    /// الأنواع المُعالجة:
    /// • <see cref="UniqueConstraintException"/>       → Conflict
    /// • <see cref="DbUpdateConcurrencyException"/>     → Conflict
    /// • <see cref="ReferenceConstraintException"/>     → NotFound
    /// • <see cref="CannotInsertNullException"/>        → BadRequest
    ///
    /// <strong>قاعدة الإرجاع:</strong>
    /// الـ T يجب أن يكون Response أو Response&lt;TModel&gt;.
    /// أي نوع آخر يُطرح InvalidOperationException واضح.
    /// </summary>
    public class DbExceptionBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        /// <summary>
        /// Only the four exception types caught below become fail responses; every other exception
        /// propagates unchanged.
        /// </summary>
        private readonly ILogger<DbExceptionBehavior<TRequest, TResponse>> _logger;

        public DbExceptionBehavior(ILogger<DbExceptionBehavior<TRequest, TResponse>> logger)
        {
            _logger = logger;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            try
            {
                // next() is awaited inside the try, so exceptions thrown by an async handler are
                // caught here and not left on the returned task.
                return await next();
            }
            catch (UniqueConstraintException ex)
            {
                // Logged at Information because a unique violation is treated as an expected
                // outcome of concurrent writes, not a server fault.
                _logger.LogInformation(ex, "Unique constraint {Constraint} violated on {Request} — likely race with concurrent write.",
                    ex.ConstraintName, typeof(TRequest).Name);
                return MapToResponse<TResponse>(ResponseState.Conflict);

            }
            catch (DbUpdateConcurrencyException ex)
            {
                // RowVersion mismatch — الصفّ تغيّر بين قراءتنا وحفظنا.
                _logger.LogInformation(ex, "Optimistic concurrency conflict on {Request} — row changed by a concurrent write (RowVersion mismatch).",
                    typeof(TRequest).Name);
                return MapToResponse<TResponse>(ResponseState.Conflict);
            }
            catch (ReferenceConstraintException ex)
            {
                _logger.LogWarning(ex, "FK constraint {Constraint} violated on {Request}.",
                    ex.ConstraintName, typeof(TRequest).Name);
                // A broken foreign key means the referenced row does not exist, so it is reported
                // as NotFound.
                return MapToResponse<TResponse>(ResponseState.NotFound);
            }
            catch (CannotInsertNullException ex)
            {
                // Logged as Error: reaching the database with a NULL in a required column means
                // validation let the request through.
                _logger.LogError(ex, "NOT NULL violation on {Request} — Validator missed required field.",
                    typeof(TRequest).Name);
                return MapToResponse<TResponse>(ResponseState.BadRequest);
            }
        }

        /// <summary>
        /// يحوّل <see cref="Response"/> إلى نوع الإرجاع T.
        /// النوعان المقبولان: Response و Response&lt;TModel&gt;.
        /// </summary>
        private static T MapToResponse<T>(ResponseState state)
        {
            // Response<TModel> is built with Activator from a constructor taking a single
            // Response, so that public constructor must stay.
            var failResponse = Response.Fail(state);

            // Case 1: Response
            if (typeof(T) == typeof(Response))
                return (T)(object)failResponse;

            // Case 2: Response<TModel>
            if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Response<>))
                return (T)Activator.CreateInstance(typeof(T), failResponse)!;

            // This throws from inside a catch block after logging, replacing the database
            // exception with this one.
            throw new InvalidOperationException(
                $"DbExceptionBehavior لا يستطيع تحويل نوع الإجابة {typeof(T).Name}. النوع المتوقع: Response أو Response<TModel>.");
        }
    }
}
