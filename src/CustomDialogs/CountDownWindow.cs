using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Audit.Data.ViewModels;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything;

namespace Audit
{
    /// <summary>
    /// The manual recording countdown. It puts the view model in manual mode, starts the session
    /// on the initialized pressure and energy gauges and queues them for the manual download, and
    /// counts down the longer of the pressure and energy recording times, one second a tick. At
    /// zero it downloads their curves, then closes; the main window's Closed handler ends the
    /// gauges' session and graphs the result.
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
            timer.Tick += async (s, e) =>
            {
                count.Text = (--secondsLeft).ToString();
                if (secondsLeft <= 0)
                {
                    timer.Stop();
                    await mainViewModel.FireDownloadData();
                    Close();
                }
            };
            Loaded += (s, e) =>
            {
                mainViewModel.ManualMode = true;
                foreach (EZSimpleDevice d in mainViewModel.Connect.Devices.Where(m => (m.Type == DeviceType.EZPressure || m.Type == DeviceType.EZEnergy) && m.Status == InitializationStatus.Initialized))
                {
                    d.SessionActive = true;
                    mainViewModel.Connect.Select(d).StartSession();
                    mainViewModel.CurrentDevicesToDownloadManual.Add(d);
                }
                timer.Start();
            };
            // The queue is emptied however the countdown ends, so a later download takes the
            // session path.
            Closed += (s, e) =>
            {
                timer.Stop();
                mainViewModel.CurrentDevicesToDownloadManual.Clear();
            };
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
