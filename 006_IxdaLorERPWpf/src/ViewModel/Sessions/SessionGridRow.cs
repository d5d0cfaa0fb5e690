/*
 * Holds one session row for a grid, its id and user name, through plain setters without change
 * notifications.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers;
using TalroNex.MVVM.ViewModel;
using System;

namespace IxdaLor.ERP.Wpf.ViewModel.Sessions
{
    public class SessionGridRow : NotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
    }
}
