/*
 * Handles the user's answer to a delete-measurement prompt and refreshes the license indicator on
 * the ribbon. On a Yes answer, the delete handler shows a progress overlay and disables the
 * window. It then removes the selected measurement through the view model and redraws the charts
 * and grids before restoring the window. UpdateSoftwareLicence builds a new ribbon item, asks the
 * product checker for a status and picks an icon and message from it; some statuses end the
 * process. AlertInfo bundles a title, caption, button set and a callback that receives the chosen
 * MessageBoxResult.
 */
namespace Audit
{
    #region NameSpaces
    using System;
    using System.Windows;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Docking;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Ribbon;
    using Microsoft.Win32;
    using MoreLinq;
    using EZMetrology.DRM;
    using EZMetrology;
    using Audit.Data;
    using Audit.Data.ViewModels;
    using Audit.Data.Models;
    #endregion

    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region Fields

        /// <summary>
        /// Alert information for the alert queue
        /// </summary>
        public class AlertInfo
        {
            public string Title;
            public string Caption;
            public MessageBoxButton ButtonOptions;
            /// <summary>
            /// Has the same shape as OnDeleteMeasurementConfirmed, so that handler can be passed as
            /// the callback.
            /// </summary>
            public Action<MessageBoxResult> CallBack;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Alert message box container interaction handler
        /// </summary>
        /// <param name="result"></param>
        private async void OnDeleteMeasurementConfirmed(MessageBoxResult result)
        {
            // Any answer other than Yes returns at once and leaves the window, the overlay and
            // canDelete as they were.
            if (result == MessageBoxResult.Yes)
            {
                progressControl.Visibility = Visibility.Visible;
                progressTextblock.Text = "Deleting... Please Wait";
                // Blocks further input while the awaited delete runs; the window is enabled again
                // after the try block.
                IsEnabled = false;
                try
                {
                    // Takes only the first selected row handle and converts it to the list index
                    // that the view model expects. With no selection, the empty array index throws
                    // IndexOutOfRangeException, which the catch below reports.
                    int selectedIndex = measurementGrid.GetListIndexByRowHandle(measurementGrid.GetSelectedRowHandles()[0]);

                    // Awaited before the redraw so the charts and grids read the list after the
                    // removal.
                    await mainViewModel.DeleteMeasurement(selectedIndex);

                    // Update the Graphs
                    UpdateEnergyChartLines();
                    UpdateSpeedChartLines();

                    // Update the grids
                    locationsGrid.RefreshData();
                    measurementGrid.RefreshData();
                    HideorShowGraphFromMeasurements();

                    SetStatusText(PositiveColor, "Measurement deleted");


                }
                catch (IndexOutOfRangeException)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        SetStatusText(WarningColor, "Measurement has already been deleted"));
                }

                // Runs after both a successful delete and the handled out-of-range case, so the
                // overlay is hidden, the window is re-enabled and canDelete is set again either
                // way.
                progressControl.Visibility = Visibility.Hidden;
                IsEnabled = true;
                canDelete = true;
            }
        }

        private void OnDeleteMeasurementFailed()
        {
            SetStatusText(ErrorColor, "Failed To Delete Measurement");
        }

        /// <summary>
        /// Update the licence icon and checker status
        /// </summary>
        private void UpdateSoftwareLicence()
        {
            // A new item is built on every call, and the right-hand items are cleared first, so
            // the ribbon shows only one license icon once it is added at the end.
            var SoftwareLicenseIcon = new BarStaticItem();
            var MessageStatus = string.Empty;
            RibbonControl.RightItems.Clear();
            // Sets the off icon and "No License Found" as defaults. These remain if no branch
            // below replaces them.
            Dispatcher.Invoke(() =>
            {
                SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Off.ico", UriKind.Absolute));
                MessageStatus = "No License Found";
            });

            // Without a checker the status stays EmptyKey, which leads to the off icon and the
            // unregistered message.
            var licenseStatus = EzKey.EzKeyStatus.EmptyKey;
            if (App.MyProductChecker != null)
                licenseStatus = App.MyProductChecker.CheckProductLicense();
            // The six statuses excluded here are each handled in their own branch below. Every
            // other status enters this block, which first shows the yellow "Verifying License"
            // state and then refines it.
            if (licenseStatus != EzKey.EzKeyStatus.TooManyInstances && licenseStatus != EzKey.EzKeyStatus.RecordKeyNotFound && licenseStatus != EzKey.EzKeyStatus.WrongHdIndex &&
                licenseStatus != EzKey.EzKeyStatus.TimeExpired && licenseStatus != EzKey.EzKeyStatus.UseExpired && licenseStatus != EzKey.EzKeyStatus.EmptyKey)
            {
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Yellow.ico", UriKind.Absolute));
                    MessageStatus = "Verifying License";
                });
                // Dispatcher.Invoke runs synchronously, so MessageStatus already holds the text
                // set in the delegate when the Content is built below.
                if (licenseStatus == EzKey.EzKeyStatus.Ok)
                {

                    Logger.Log("License Ok", LogType.Info);
                    Dispatcher.Invoke(() =>
                    {
                        SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Green.ico", UriKind.Absolute));
                        MessageStatus = "Licensed Audit Modules: ";
                    });
                    string templic = "";
                    foreach (var feature in listLicTypes)
                    {
                        if (feature != AuditFeature.BaseAudit)
                        {
                            // The base feature is left out of the module list. For example,
                            // features [BaseAudit, A, B] give " A, B," before the trailing comma
                            // is trimmed.
                            templic += " " + feature + ",";
                        }
                    }
                    // Drops the trailing comma, so " A, B," becomes " A, B". When BaseAudit is the
                    // only feature the string stays empty and the Content is the prefix alone.
                    if (templic.Length > 0)
                    {
                        var len = templic.Length;
                        templic = templic.Remove(len - 1, 1);
                    }
                    SoftwareLicenseIcon.Content = MessageStatus + templic;
                }
                else if (licenseStatus == EzKey.EzKeyStatus.TimeNearExpire)
                {
                    Logger.Log("Time Near Expire", LogType.Warning);
                    Dispatcher.Invoke(() =>
                    {
                        SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Yellow.ico", UriKind.Absolute));
                        MessageStatus = "License Date is about to expire!";
                    });
                }
                else if (licenseStatus == EzKey.EzKeyStatus.UseNearExpire)
                {
                    Logger.Log("Use Near Expired", LogType.Warning);
                    Dispatcher.Invoke(() =>
                    {
                        SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Yellow.ico", UriKind.Absolute));
                        MessageStatus = "License Usage Count near limit!";
                    });
                }
                else if (App.MyProductChecker?.InstancesNumberStatus == EzKey.InstancesNumberVerificationStatus.Undefined)
                {
                    Logger.Log("InstancesNumberStatus = Undefined", LogType.Warning);
                    Dispatcher.Invoke(() =>
                    {
                        SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Yellow.ico", UriKind.Absolute));
                        MessageStatus = "License is being checked...";
                    });
                }
            }
            else if (licenseStatus == EzKey.EzKeyStatus.WrongHdIndex)
            {
                // This branch sets LargeGlyph rather than Glyph. The modal box blocks until
                // dismissed; the continuous check is then stopped, the key record removed and the
                // process exits, so the icon is never added.
                Logger.Log("Invalid License", LogType.Fatal);
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.LargeGlyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Red.ico", UriKind.Absolute));
                    MessageStatus = "Invalid License!";
                    DXMessageBox.Show("Invalid License. (EZS0001)", "Error",
                                          MessageBoxButton.OK, MessageBoxImage.Hand);
                });
                App.MyProductChecker.StopContinuousCheck();
                App.MyProductChecker.RemoveRecordFromKey("");
                Environment.Exit(0);
            }
            else if (licenseStatus == EzKey.EzKeyStatus.EmptyKey)
            {
                Logger.Log("Empty Key", LogType.Warning);
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Off.ico", UriKind.Absolute));
                    MessageStatus = "Unregistered Base License.";
                });
            }
            else if (licenseStatus == EzKey.EzKeyStatus.RecordKeyNotFound)
            {
                // The status is logged as fatal, but the app keeps running here and the red icon
                // is added at the end.
                Logger.Log("The key was changed or removed and the app will be closed. Please start the EZSlam-X again.", LogType.Fatal);
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Red.ico", UriKind.Absolute));
                    MessageStatus = "Invalid License!";
                });
            }
            else if (licenseStatus == EzKey.EzKeyStatus.TooManyInstances)
            {
                // Invoke waits until the user closes the box. The check is then stopped if a
                // checker exists, and the process exits without adding the icon.
                var result = Dispatcher.Invoke(() =>
                    DXMessageBox.Show("License limit exceeded. Please check if there are any other instances of this software running. " +
                                          "For further assistance, contact support@vendor-support.example.", "Too many instances",
                                          MessageBoxButton.OK, MessageBoxImage.Hand));
                if (App.MyProductChecker != null)
                {
                    App.MyProductChecker.StopContinuousCheck();
                }
                Environment.Exit(0);
            }
            else if (licenseStatus == EzKey.EzKeyStatus.TimeExpired)
            {
                // An expired date shows a red icon but does not end the process.
                Logger.Log("Time Expired", LogType.Error);
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Red.ico", UriKind.Absolute));
                    MessageStatus = "Expired license date.";
                });
            }
            else if (licenseStatus == EzKey.EzKeyStatus.UseExpired)
            {
                // An exceeded usage count is handled like an expired date: a red icon is shown and
                // the app keeps running.
                Logger.Log("Use Expired", LogType.Error);
                Dispatcher.Invoke(() =>
                {
                    SoftwareLicenseIcon.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/License_Red.ico", UriKind.Absolute));
                    MessageStatus = "Exceeded usage count.";
                });
            }
            // Reached for every status except WrongHdIndex and TooManyInstances, which exit the
            // process first.
            RibbonControl.RightItems.Add(SoftwareLicenseIcon);

        }
        #endregion
    }
}
