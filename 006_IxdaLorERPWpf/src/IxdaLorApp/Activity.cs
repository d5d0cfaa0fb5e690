/*
 * Exposes the current activity profile to the WPF code by resolving IActivityContext from the
 * shared service provider on every access. When there is no provider or no context, it falls back
 * to the Everything profile. Capability checks, the unit pricing flag and setting visibility all
 * read that same resolved profile. Reload refreshes the context, then raises Changed so listeners
 * can query again.
 */
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Helpers;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>
    /// Read-only access to the licensed business profile for the WPF front-end.
    /// When no context is available the fallback profile is used.
    /// </summary>
    public static class Activity
    {
        private static readonly ActivityProfile Fallback = ActivityCatalog.For(ActivityDomain.Everything);

        public static ActivityProfile Profile
        {
            get
            {
                return Context?.Profile ?? Fallback;
            }
        }

        public static bool Allows(Capability capability)
        {
            return Profile.Allows(capability);
        }

        public static bool PricesFromUnit
        {
            get
            {
                return Profile.PricingBase == SalePricingBase.Unit;
            }
        }

        public static bool ShowsSetting(string key)
        {
            return CapabilitySettingMap.IsVisible(key, Profile);
        }

        // Raised after the activity has been reloaded.
        public static event System.Action Changed;

        public static void Reload()
        {
            // Changed is raised even when no context exists, so subscribers still re-read the
            // fallback profile.
            Context?.Reload();
            Changed?.Invoke();
        }

        private static IActivityContext Context
        {
            get
            {
                var provider = ServiceProviderHelper.ServiceProvider;
                if (provider == null)
                {
                    return null;
                }

                // GetService returns null when IActivityContext is not registered, and Profile
                // then uses the fallback.
                return Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetService<IActivityContext>(provider);
            }
        }
    }
}
