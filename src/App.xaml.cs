using System;
using System.Windows;
using EZMetrology.DRM;

namespace Audit
{
    /// <summary>
    /// The program's start: it holds the session settings and the licence checker, then builds
    /// and shows the main window (MainWindow.Controls.cs puts the window together).
    /// </summary>
    public partial class App : Application
    {
        internal static Audit.Properties.Settings SessionSettings = Audit.Properties.Settings.Default;

        public static ProductChecker MyProductChecker;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // App.config attaches |DataDirectory|\data.mdf, the database file kept in the
            // program's data folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", EZMetrology.Data.Settings.AppFullPath);
            MyProductChecker = new ProductChecker();
            new MainWindow().Show();
        }
    }
}
