/*
 * Exposes the current activity profile, checks capabilities against it, and reloads it on demand.
 */
using IxdaLor.ERP.Core.Models.Activity;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IActivityContext
    {
        ActivityProfile Profile { get; }
        bool Allows(Capability capability);
        void Reload();
    }
}
