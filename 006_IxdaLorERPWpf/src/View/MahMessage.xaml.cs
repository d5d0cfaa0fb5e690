/*
 * Window that shows a MahApps indeterminate progress dialog over itself and, when closed,
 * re-enables every disabled window in the application. ShowProgressDialog must complete before
 * StopProgressDialog, since StopProgressDialog awaits the controller that ShowProgressDialog
 * stores. Message raises change notifications through a NotifyPropertyChanged helper, and the
 * window is its own DataContext so bindings can read it.
 */
using IxdaLor.ERP.Application.Contracts;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MediatR;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.View
{
    public partial class MahMessage : MetroWindow
    {
        /// <summary>
        /// Null until ShowProgressAsync completes and stores the controller.
        /// </summary>
        ProgressDialogController controller;
        /// <summary>
        /// PropertyChanged subscriptions are forwarded to this helper, which Message's setter calls
        /// after each assignment.
        /// </summary>
        private readonly NotifyPropertyChanged _notifyPropertyChanged = new();
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add => _notifyPropertyChanged.PropertyChanged += value;
            remove => _notifyPropertyChanged.PropertyChanged -= value;
        }


        public string Message
        {
            get => message;
            set { message = value; _notifyPropertyChanged.OnPropertyChange(this); }
        }
        string message;

        public MahMessage()
        {
            InitializeComponent();
            DataContext = this;
            Loaded += MahMessage_Loaded;
        }

        void MahMessage_Loaded(object sender, RoutedEventArgs e)
        {
            // Once loaded, the window is pushed to the top of the z-order and given focus.
            Topmost = true;
            Activate();
            Focus();
        }

        public void Display(string message)
        {
        }

        public async void ShowProgressDialog(string message)
        {
            var settings = new MetroDialogSettings()
            {
                NegativeButtonText = "Close now",
                AnimateShow = false,
                AnimateHide = false
            };
            // The window is shown first, so the dialog opens on a loaded window.
            Show();
            // isCancelable is false, so the dialog has no cancel button; StopProgressDialog is
            // what closes it.
            controller = await this.ShowProgressAsync("Please wait...", message, false, settings);

            controller.SetIndeterminate();


        }

        public async void StopProgressDialog()
        {
            // The progress dialog is closed, and only then is the window closed.
            await controller.CloseAsync();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs however the window closes, including through Button_Click, and re-enables every
            // disabled window, whoever disabled it.
            foreach (Window w in System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsEnabled == false).ToList())
            {
                w.IsEnabled = true;
            }
            base.OnClosed(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
