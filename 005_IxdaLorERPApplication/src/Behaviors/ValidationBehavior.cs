using FluentValidation;
using MediatR;

namespace IxdaLor.ERP.Application.Behaviors
{
    /// <summary>
    /// يشغّل الـ FluentValidation validators المسجّلين قبل وصول الطلب للـ Handler.
    /// كل Command/Query يطبّق <see cref="IRequest{TResponse}"/> يحصل على validation
    /// تلقائياً إذا كان له IValidator&lt;TRequest&gt; مسجّل.
    ///
    /// إذا فشل التحقّق، يرفع ValidationException ويقطع الـ pipeline.
    /// </summary>
    public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        private readonly IEnumerable<IValidator<TRequest>> _validators;

        public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            _validators = validators;
        }

        public async Task<TResponse> Handle(
            TRequest request,
            RequestHandlerDelegate<TResponse> next,
            CancellationToken cancellationToken)
        {
            // Fast-path: لو ما يوجد validator، ما نكلّف بأي allocation
            if (!_validators.Any())
                return await next();

            // A single context is shared by every validator of this request.
            var context = new ValidationContext<TRequest>(request);

            // All validators run concurrently, and all run even when one fails, so one exception
            // carries every failure.
            var validationResults = await Task.WhenAll(
                _validators.Select(v => v.ValidateAsync(context, cancellationToken)));

            var failures = validationResults
                .SelectMany(r => r.Errors)
                .Where(f => f != null)
                .ToList();

            // The handler never runs in this case, and DbExceptionBehavior does not catch
            // ValidationException.
            if (failures.Any())
                throw new ValidationException(failures);

            return await next();
        }
    }
}
