/*
 * Registers the two save interceptors on a DbContextOptionsBuilder and returns the builder for
 * chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Persistence.Interceptors;

/// <summary>
/// يضيف معترِضات الحفظ الخاصة بالنظام إلى خيارات DbContext.
/// </summary>
public static class ErpInterceptorRegistration
{
    public static DbContextOptionsBuilder AddErpInterceptors(
        this DbContextOptionsBuilder options,
        ICurrentUser currentUser)
    {
        // Both interceptors are created new on every call, and the department stamper keeps the
        // given currentUser for as long as these options are used.
        return options.AddInterceptors(
            new DepartmentStampingInterceptor(currentUser),
            new BarcodeCharsetCacheInterceptor());
    }
}
