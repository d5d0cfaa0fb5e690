/*
 * Builds the general settings screen as a tab strip and removes each tab whose permission or
 * activity capability check fails. A separate content host exists per tab, matched by Tag. Only
 * the host of the selected tab is visible, and its user control is created the first time it is
 * shown and then kept. ActiveHelpKey turns the selected tab into a help topic name. The
 * constructor prunes tabs before setting _ready, so selection changes raised during pruning are
 * ignored and the first remaining tab is activated once explicitly.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    /// <summary>
    /// Ерөнхий тохиргоо — эрхээр шүүгдсэн табууд; таб бүрийн агуулга анх нээгдэхэд үүсгэгдэнэ.
    /// </summary>
    public partial class GeneralSettingsForm : UserControl
    {
        /// <summary>
        /// Every permission check below reads from this one shared user instance.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Stays false while ApplyPermissions runs; removing tabs and setting SelectedIndex raise
        /// SelectionChanged, and the handler ignores those until this is true.
        /// </summary>
        private bool _ready;

        public GeneralSettingsForm()
        {
            InitializeComponent();
            ApplyPermissions();
            _ready = true;
            // The activation is explicit because the SelectedIndex change happened while _ready
            // was false. With no tabs left, SelectedItem is null and every host is collapsed.
            Activate(SettingsTabs.SelectedItem as TabItem);
        }

        /// <summary>F1-д өгөх функцийн нэр: одоогоор идэвхтэй таб.</summary>
        public string ActiveHelpKey => ((SettingsTabs.SelectedItem as TabItem)?.Tag as string) switch
        {
            "Print" => "PrintForm",
            "Backup" => "BackupForm",
            "AutoReorder" => "AutoReorderSettingsForm",
            "HelpVideo" => "HelpVideoIndex",
            "DatePolicy" => "DatePolicySettingsForm",
            "EventSourcing" => "EventSourcingSettingsForm",
            "CompanyProfiles" => "CompanyProfilesPanel",
            "NewYearDb" => "NewYearDatabasePanel",
            _ => nameof(GeneralSettingsForm),
        };

        private void ApplyPermissions()
        {
            // GENERAL_SETTINGS gates Print, ManualRecovered, DatePolicy, EventSourcing and About.
            bool printOk = _currentUser.HasPermission(EnumPermission.GENERAL_SETTINGS);
            Keep(TabPrint, printOk);
            // Backup stays if the user holds any one of the three backup or restore permissions.
            Keep(TabBackup, _currentUser.HasPermission(EnumPermission.BACKUP_MASTER_DATA)
                || _currentUser.HasPermission(EnumPermission.BACKUP_LIFE_DATA)
                || _currentUser.HasPermission(EnumPermission.RESTORE_LIFE_DATA));
            // Feature tabs need both the permission and a capability allowed by the current
            // activity profile.
            Keep(TabManualRecovered, printOk
                && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecovered));
            Keep(TabAutoReorder, _currentUser.HasPermission(EnumPermission.AUTO_REORDER_USER_CONFIG)
                && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.AutoReorder));
            Keep(TabHelpVideo, _currentUser.HasPermission(EnumPermission.HELP_VIDEO_SETTINGS)
                && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.HelpVideos));
            Keep(TabDatePolicy, printOk);
            Keep(TabEventSourcing, printOk
                && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.EventSourcing));
            // Company profiles appear only when the activity domain is ShipChandling.
            Keep(TabCompanyProfiles, _currentUser.HasPermission(EnumPermission.COMPANY_PROFILES)
                && IxdaLorApp.Activity.Profile.Domain == Core.Models.Enum.ActivityDomain.ShipChandling);
            // The new-year database tab requires the connection permission and a user in the main
            // department.
            Keep(TabNewYearDb, _currentUser.HasPermission(EnumPermission.CONNECTION_SETTING)
                && _currentUser.IsMainDepartment);
            Keep(TabAbout, printOk);
            // A count of zero means every tab was removed, so the tab strip and scroll area are
            // hidden and the no-permission text is shown.
            if (SettingsTabs.Items.Count == 0)
            {
                SettingsTabs.Visibility = Visibility.Collapsed;
                ContentScroll.Visibility = Visibility.Collapsed;
                NoPermissionText.Visibility = Visibility.Visible;
            }
            else
            {
                // Selects whichever tab survived first, since the original first tab may have been
                // removed.
                SettingsTabs.SelectedIndex = 0;
            }
        }

        // Эрхгүй табыг жагсаалтаас бүрмөсөн хасна (disabled хэлбэрээр саарал байлгахгүй).
        private void Keep(TabItem tab, bool allowed)
        {
            // A removed tab can never be selected, so its host is never made visible or given
            // content.
            if (!allowed)
            {
                SettingsTabs.Items.Remove(tab);
            }
        }

        private void SettingsTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tab content, such as combo
            // boxes; the OriginalSource check keeps those events from reactivating a tab.
            if (_ready && ReferenceEquals(e.OriginalSource, SettingsTabs))
            {
                Activate(SettingsTabs.SelectedItem as TabItem);
            }
        }

        private void Activate(TabItem tab)
        {
            // A null tab gives a null key.
            string? key = tab?.Tag as string;
            foreach (ContentControl host in new[] { HostPrint, HostBackup, HostManualRecovered, HostAutoReorder,
                HostHelpVideo, HostDatePolicy, HostEventSourcing, HostCompanyProfiles, HostNewYearDb, HostAbout })
            {
                // For example, selecting the tab tagged "Backup" shows HostBackup and collapses
                // the other nine hosts.
                bool on = host.Tag as string == key;
                host.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                // Content is built once and reused on later visits, so each panel keeps its state
                // while switching tabs.
                if (on && host.Content == null)
                {
                    host.Content = Create(key);
                }
            }
        }

        /// <summary>
        /// An unknown key returns null, which leaves the host empty; because Content stays null,
        /// creation is tried again on the next visit.
        /// </summary>
        private static UserControl? Create(string? key) => key switch
        {
            "Print" => new PrintForm(),
            "Backup" => new BackupForm(),
            "ManualRecovered" => new ManualRecoveredSettingsPanel(),
            "AutoReorder" => new AutoReorderSettingsForm(),
            "HelpVideo" => new HelpVideoIndex(),
            "DatePolicy" => new DatePolicySettingsForm(),
            "EventSourcing" => new EventSourcingSettingsForm(),
            "CompanyProfiles" => new CompanyProfilesPanel(),
            "NewYearDb" => new NewYearDatabasePanel(),
            "About" => new AboutPanel(),
            _ => null,
        };
    }
}
