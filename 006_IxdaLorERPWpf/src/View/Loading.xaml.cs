/*
 * Loading overlay window that disables every enabled window while it is shown and re-enables the
 * disabled ones when it finishes. Loadinge logs the message, disables the enabled windows and
 * shows itself. EndLoadinge or View_OnSuccessCreate later re-enable the windows and close the
 * overlay. Messages go only to the logger; SetMessage changes nothing on screen.
 */
using Microsoft.Extensions.Logging;
using MediatR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace IxdaLor.ERP.Wpf.View
{
    public partial class Loading : Window
    {
        readonly ILogger<Loading> _logger;

        public Loading(ILogger<Loading> logger)
        {
            InitializeComponent();
            _logger = logger;
        }

        public void EndLoadinge()
        {
            // Every disabled window is re-enabled, not only those Loadinge disabled; an active
            // window named WindowLoading is closed first.
            List<Window> windows = System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsEnabled == false).ToList();
            Window? wnd = System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsActive && w.Name == "WindowLoading").FirstOrDefault();
            wnd?.Close();
            foreach (Window window in windows)
            {
                window.IsEnabled = true;
            }
            Close();
        }

        public async Task Loadinge(string message)
        {
            _logger.LogInformation(message);
            foreach (Window w in System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsEnabled == true).ToList())
            {
                w.IsEnabled = false;
            }
            Show();
            // Nothing real is awaited; the task completes as soon as the window is shown.
            await Task.CompletedTask;
        }

        public void SetMessage(string message)
        {
            _logger.LogInformation(message);
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {


        }

        /// <summary>
        /// Re-enables every disabled window and closes, like EndLoadinge but without looking for a
        /// window named WindowLoading.
        /// </summary>
        private void View_OnSuccessCreate(object sender, EventArgs e)
        {
            List<Window> windows = System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsEnabled == false).ToList();
            foreach (Window w in windows)
            {
                w.IsEnabled = true;
            }
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void Window_Deactivated(object sender, EventArgs e)
        {

        }
    }
}
