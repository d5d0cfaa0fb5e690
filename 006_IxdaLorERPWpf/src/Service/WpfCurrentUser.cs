using System;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Wpf.Service
{
    /// <summary>
    /// WPF implementation of <see cref="ICurrentUser"/>. Reads the current
    /// user from <c>IxdaLorApp.ERPSettingProperty.UserLogin</c> and caches the
    /// resulting snapshot keyed on the session object's reference identity.
    /// The snapshot is re-rolled only when the <c>UserLogin</c> instance changes.
    /// </summary>
    public sealed class WpfCurrentUser : ICurrentUser
    {
        public static readonly ICurrentUser Shared = new WpfCurrentUser();

        private static readonly object Sync = new();
        private static object _lastSessionObject;
        private static ICurrentUser _cached;

        /// <summary>
        /// When true, forces the anonymous (unauthenticated) identity.
        /// </summary>
        public static bool ForceAnonymous { get; set; }

        /// <summary>
        /// ForceAnonymous wins even over a stored session and leaves the cache untouched.
        /// </summary>
        private static ICurrentUser Current
        {
            get
            {
                if (ForceAnonymous)
                    return AnonymousCurrentUser.Instance;
                var session = IxdaLorApp.ERPSettingProperty.UserLogin;
                lock (Sync)
                {
                    // Reference comparison, not value comparison: changing fields on the same
                    // session object keeps the old snapshot until a new instance is assigned.
                    if (!ReferenceEquals(session, _lastSessionObject))
                    {
                        _lastSessionObject = session;
                        _cached = session.AsCurrentUserFromSessionObject();
                    }
                }
                // A null conversion result falls back to the anonymous identity.
                return _cached ?? AnonymousCurrentUser.Instance;
            }
        }

        /// <summary>
        /// Each member re-reads Current, so two reads in a row can come from different sessions.
        /// </summary>
        public Guid Id => Current.Id;
        public string Name => Current.Name;
        public string TenantId => Current.TenantId;
        public Guid? DepartmentId => Current.DepartmentId;
        public Guid? CurrentBranchId => Current.CurrentBranchId;
        public bool IsAuthenticated => Current.IsAuthenticated;
        public bool IsMainDepartment => Current.IsMainDepartment;
        public bool HasPermission(Core.EnumPermission permission) => Current.HasPermission(permission);
    }
}
