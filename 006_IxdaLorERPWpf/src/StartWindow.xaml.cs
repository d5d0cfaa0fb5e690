/*
 * Runs the startup screen: a dot animation loops while the window is visible, and StartApp opens
 * either the login window or the dashboard. It decides this from the stored session, a login by
 * session id and a forced password-change check. Services come from the provider passed to
 * AttachServices, so that call must come before StartApp. Progress is reported through SetStatus,
 * SetProgress and BeginCrawlTo. Each of these writes directly on the UI thread and queues the
 * write through the dispatcher from any other thread. A crawl runs on a pool thread until
 * StopCrawl cancels the token held in _crawlCts, and each new crawl replaces it.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Login;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Login;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Application.Service;

namespace IxdaLor.ERP.Wpf
{
    //
    // Displays a spinner and updates the status bar monitoring of the loading proccess
    //

    public partial class StartWindow : Window
    {
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Token source of the running crawl, or null when none runs; BeginCrawlTo sets it and
        /// StopCrawl cancels, disposes and clears it.
        /// </summary>
        private CancellationTokenSource _crawlCts;

        public StartWindow()
        {
            InitializeComponent();
            // The dot loop starts only once the window is loaded, because Loading exits as soon as
            // IsVisible is false.
            Loaded += OnLoaded;
        }

        // Must be called before StartApp
        public void AttachServices(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loading();
        }

        /// <summary>
        /// Being async void, an exception here, including the one for a missing provider, surfaces
        /// on the dispatcher rather than as a task the caller can await.
        /// </summary>
        public async void StartApp()
        {
            if (_serviceProvider == null)
            {
                throw new InvalidOperationException(
                    "StartWindow.AttachServices must be called before StartApp.");
            }

            var ERPServices = _serviceProvider.GetRequiredService<ERPServices>();
            var formViewModel = _serviceProvider.GetRequiredService<FormViewModel>();
            var loginView = _serviceProvider.GetRequiredService<Login>();
            var authenticator = _serviceProvider.GetRequiredService<IAuthenticator>();

            // Three checks run in order, and any failure ends at the login window: no open
            // session, a failed login by session id, or a refused password change. The last two
            // also reset ActiveSessionId to Guid.Empty.
            if (!ERPServices.IsSessionOpenWithOutMessage())
            {
                DisplayLoginWindow(loginView);
            }
            else if (!await formViewModel.LoginBySessionIdAsync())
            {
                ERPSettingProperty.ActiveSessionId = Guid.Empty;
                DisplayLoginWindow(loginView);
            }
            else if (!await IxdaLor.ERP.Wpf.Helpers.PasswordChangeGate.EnsureChangedAsync(this))
            {
                // User refused or cancelled the forced change. Log out and send them back to login.
                ERPSettingProperty.ActiveSessionId = Guid.Empty;
                DisplayLoginWindow(loginView);
            }
            else
            {
                // On success the dashboard gets a new TabPanelViewModel built from the
                // authenticator, and this window is hidden, the dashboard shown, and this window
                // closed.
                var dashboardView = _serviceProvider.GetRequiredService<Dashboard>();
                dashboardView.DataContext = new TabPanelViewModel(authenticator);
                Hide();
                dashboardView.Show();
                Close();
            }
        }

        private void DisplayLoginWindow(Login loginView)
        {
            loginView.Show();
            Close();
        }

        /// <summary>
        /// Cycles the label through empty, one, two and three dots every 200 ms, about 800 ms per
        /// cycle; only these four values are ever assigned.
        /// </summary>
        public async void Loading()
        {
            string dotAnimation = "";
            while (IsVisible)
            {
                dotAnimation = dotAnimation switch
                {
                    "" => ".",
                    "." => "..",
                    ".." => "...",
                    "..." => "",
                    _ => dotAnimation
                };
                LblDot.Content = dotAnimation;
                await Task.Delay(200);
            }
        }

        /// <summary>
        /// Callable from any thread; off the UI thread the write is queued with BeginInvoke and the
        /// method returns without waiting.
        /// </summary>
        public void SetStatus(string message)
        {
            if (Dispatcher.CheckAccess())
            {
                LblStatus.Content = message;
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LblStatus.Content = message;
            }));
        }

        public void SetProgress(double percent, string message)
        {
            // Clamps to 0..100 before touching the UI, so 120 becomes 100 and -5 becomes 0.
            var clamped = Math.Max(0, Math.Min(100, percent));

            if (Dispatcher.CheckAccess())
            {
                ApplyProgress(clamped, message);
                return;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                ApplyProgress(clamped, message);
            }));
        }

        private void ApplyProgress(double percent, string message)
        {
            ProgressBarMain.Value = percent;
            // The cast truncates, so 99.9 shows as 99%.
            LblPercent.Content = $"{(int)percent}%";
            LblStatus.Content = message;
        }

        public void BeginCrawlTo(double targetPercent, string message, double estimatedSeconds)
        {
            StopCrawl();

            // The start value is read with a blocking Dispatcher.Invoke, so the crawl curve begins
            // from wherever the bar currently stands.
            double startPercent = Dispatcher.Invoke(() => ProgressBarMain.Value);

            SetStatus(message);

            var cts = new CancellationTokenSource();
            _crawlCts = cts;
            var token = cts.Token;

            Task.Run(async () =>
            {
                var startTime = DateTime.UtcNow;
                // The duration has a floor of 500 ms, so an estimate of zero or less still gives a
                // 500 ms curve.
                double totalMs = Math.Max(500, estimatedSeconds * 1000);
                double distance = targetPercent - startPercent;

                while (!token.IsCancellationRequested)
                {
                    double elapsed = (DateTime.UtcNow - startTime).TotalMilliseconds;

                    // Non-linear curve — fast at start, slows near the target.
                    // ratio approaches 1 asymptotically, never reaching it.
                    double t = elapsed / totalMs;
                    // ratio is 0.5 at t = 0.25, 0.8 at t = 1 and 0.95 at t = 4.75, after which the
                    // cap holds. For example, going from 20% toward 80% with a 2 s estimate, the
                    // bar shows 20 + 60 * 0.8 = 68% after 2 s.
                    double ratio = t / (t + 0.25);
                    double target = startPercent + distance * Math.Min(0.95, ratio);

                    SetProgressValueOnly(target);

                    try
                    {
                        // Cancelling the token ends this delay with OperationCanceledException,
                        // which breaks the loop; the bar then stays where the crawl left it, at
                        // most 95% of the distance.
                        await Task.Delay(100, token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }

            }, token);
        }

        public void StopCrawl()
        {
            // The null-conditional calls make this a no-op when no crawl is running, so repeated
            // calls are harmless.
            _crawlCts?.Cancel();
            _crawlCts?.Dispose();
            _crawlCts = null;
        }

        /// <summary>
        /// Unlike SetProgress, this leaves LblStatus alone, so a crawl moves only the bar and the
        /// percentage while the message set by SetStatus stays.
        /// </summary>
        private void SetProgressValueOnly(double percent)
        {
            var clamped = Math.Max(0, Math.Min(100, percent));

            if (Dispatcher.CheckAccess()) { 
                ProgressBarMain.Value = clamped;
                LblPercent.Content = $"{(int)clamped}%";
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressBarMain.Value = clamped;
                LblPercent.Content = $"{(int)clamped}%";
            }));
        }

    }
}
