using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Audit.Data.ViewModels;

namespace Audit
{
    /// <summary>
    /// The manual recording countdown. It puts the view model in manual mode and counts down the
    /// longer of the pressure and energy recording times, one second a tick, then closes; the
    /// main window's Closed handler ends the gauges' session and graphs the result.
    /// </summary>
    public class CountDownWindow : Window
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int secondsLeft = (int)Math.Ceiling(Math.Max(App.SessionSettings.PressureRecordingTime, App.SessionSettings.EnergyRecordingTime));

        public CountDownWindow(MainViewModel mainViewModel, MainWindow mainWindow)
        {
            Owner = mainWindow;
            Title = "Manual Recording";
            Width = 250;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var count = new TextBlock { Text = secondsLeft.ToString(), FontSize = 48, HorizontalAlignment = HorizontalAlignment.Center };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = "Recording, seconds left:" });
            panel.Children.Add(count);
            Content = panel;
            timer.Tick += (s, e) =>
            {
                count.Text = (--secondsLeft).ToString();
                if (secondsLeft <= 0)
                {
                    Close();
                }
            };
            Loaded += (s, e) =>
            {
                mainViewModel.ManualMode = true;
                timer.Start();
            };
            Closed += (s, e) => timer.Stop();
        }

        /// <summary>
        /// Ends the countdown early, when the recording devices are no longer initialized.
        /// </summary>
        public void CloseFromMainViewModel()
        {
            if (IsVisible)
            {
                Close();
            }
        }
    }
}
