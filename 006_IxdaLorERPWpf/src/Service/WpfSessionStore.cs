/*
 * Saves or clears the logged-in user in the shared settings slot that the authenticator and
 * current-user reader also use.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.Service
{
    public sealed class WpfSessionStore : ISessionStore
    {
        public void Save(UserLogin user) => IxdaLorApp.ERPSettingProperty.UserLogin = user;
        public void Clear() => IxdaLorApp.ERPSettingProperty.UserLogin = null;
    }
}
