/*
 * Supplies the organisation's activity profile. It reads the profile lazily from the
 * ActivityDomain setting and caches it until Reload clears it, and capability checks go through
 * that same cached profile.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Infrastructure.Services
{
    /// <summary>
    /// الصيغة الظاهرة للمؤسسة: تُحلَّل من الإعداد <c>ActivityDomain</c> مرة
    /// ثم تُحفظ. فراغ الإعداد يعني الصيغة العامة <c>General</c>.
    /// </summary>
    public sealed class ActivityContext : IActivityContext
    {
        private readonly ISettingsService _settings;
        private readonly object _gate = new();
        private ActivityProfile? _profile;

        public ActivityContext(ISettingsService settings)
        {
            _settings = settings;
        }

        public ActivityProfile Profile
        {
            get
            {
                // The lock makes only one caller resolve the profile at a time. Because ??= also
                // stores the General fallback, a setting added later is not picked up until Reload
                // runs.
                lock (_gate)
                    return _profile ??= TryResolve() ?? ActivityCatalog.For(ActivityDomain.General);
            }
        }

        public bool Allows(Capability capability) => Profile.Allows(capability);

        public void Reload()
        {
            // Clearing under the same lock means the next Profile read resolves the setting again.
            lock (_gate)
                _profile = null;
        }

        private ActivityProfile? TryResolve()
        {
            if (!_settings.TryGet("ActivityDomain", out ActivityDomain domain))
                return null;

            return ActivityCatalog.For(domain);
        }
    }
}
