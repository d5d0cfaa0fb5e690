/*
 * Implements the session store with methods that discard their input.
 */
using IxdaLor.ERP.Core.Application;

namespace IxdaLor.ERP.Application.Contracts;

public sealed class NullSessionStore : ISessionStore
{
    public void Save(UserLogin user) { }           // no-op; nothing to persist
    public void Clear() { }
}
