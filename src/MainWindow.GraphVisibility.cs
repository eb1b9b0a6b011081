/*
 * Keeps the main window's graph tabs in step with the measurement data. Each tab is shown or
 * collapsed depending on whether its graph collection has points, and the curve tabs also depend
 * on whether any measurement has ShowCurve set. After that visibility pass, a tab is selected from
 * the contents of the last filtered measurement, falling back to the first visible tab, and the
 * progress control is collapsed. All of this runs on the UI dispatcher and is rerun by the two
 * CollectionChanged handlers at the end. A separate handler watches MeasurementInProgress to
 * toggle deletion and the download button, and the button also depends on the licensed feature
 * list.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Audit.Data.ViewModels;
using DevExpress.Xpf.Core;
using EZMetrology.Collections;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using EZMetrology.DRM;

namespace Audit
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// To Hide and Show the Graph's from Measurements
        /// </summary>
        private async void HideorShowGraphFromMeasurements()
        {

            // Invoke runs the delegate on the UI thread, and when called from another thread it
            // blocks until the delegate finishes. The method awaits nothing, so all the work below
            // completes before it returns. The tabs and the progress control are UI elements,
            // which is why every change here goes through the dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Seven graph collections, one per tab, whose counts decide visibility below.
                    // These reads already dereference mainViewModel and
                    // CompleteMeasurementsViewModel, so both must be set whenever this method
                    // runs.
                    var speedcollection = mainViewModel.CompleteMeasurementsViewModel.CurrentEZSpeedGraphData;
                    var energydataSource = mainViewModel.CompleteMeasurementsViewModel.CurrentEnergyGraphData;
                    var forcespeeddatasource = mainViewModel.CompleteMeasurementsViewModel.CurrentForceAndSpeedGraphData;
                    var angle = mainViewModel.CompleteMeasurementsViewModel.CurrentAngleGraphData;
                    var gauge = mainViewModel.CompleteMeasurementsViewModel.CurrentEZPressureGraphData;
                    var energyspeed = mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergySpeedGraphData;
                    var energyforce = mainViewModel.CompleteMeasurementsViewModel.CurrentEZEnergyForceGraphData;

                    // Gives the energy curve tab a first value from the angle data. The ShowCurve
                    // block further down sets this tab again.
                    if (angle.Count == 0)
                    {
                        energyCurveGraphTab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        energyCurveGraphTab.Visibility = Visibility.Visible;
                    }

                    // The pressure curve tab is visible only when all of these hold: there is at
                    // least one complete measurement, the last one is non-null, the pressure graph
                    // has points, and some measurement has ShowCurve set. Any failed test
                    // collapses it, except a null mainViewModel, which leaves its visibility
                    // unchanged. For example, three measurements with pressure points but
                    // ShowCurve false on all of them collapse the tab.
                    if (mainViewModel != null)
                    {
                        if (mainViewModel.CompleteMeasurementsViewModel != null && mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Count != 0)
                        {
                            if (mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last() != null)
                            {

                                if (gauge.Count != 0)
                                {
                                    // Any checks every complete measurement, not only the last, so
                                    // one earlier curve-enabled measurement is enough to keep the
                                    // tab visible.
                                    if (
                                        mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Any(
                                            x => x.ShowCurve))
                                    {
                                        pressureCurveGraphTab.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        pressureCurveGraphTab.Visibility = Visibility.Collapsed;
                                    }

                                }
                                else
                                {
                                    pressureCurveGraphTab.Visibility = Visibility.Collapsed;
                                }



                            }
                            else
                            {
                                pressureCurveGraphTab.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            pressureCurveGraphTab.Visibility = Visibility.Collapsed;
                        }
                    }

                    // The point tabs need no ShowCurve test. Each is visible exactly when its
                    // collection has at least one entry.
                    if (speedcollection.Count == 0)
                    {
                        speedPointsGraphTab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        speedPointsGraphTab.Visibility = Visibility.Visible;
                    }

                    if (energydataSource.Count == 0)
                    {
                        energyPointsGraphTab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        energyPointsGraphTab.Visibility = Visibility.Visible;
                    }

                    // Same rule as the pressure tab, driven by the force-and-speed data instead.
                    // Unlike that block, a null mainViewModel collapses this tab too, so its
                    // visibility after this point always comes from here.
                    if (mainViewModel != null)
                    {
                        if (mainViewModel.CompleteMeasurementsViewModel != null && mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Count != 0)
                        {
                            if (mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Last() != null && mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Count != 0)
                            {

                                if (forcespeeddatasource.Count != 0)
                                {
                                    if (
                                        mainViewModel.CompleteMeasurementsViewModel.CompleteMeasurements.Any(
                                            x => x.ShowCurve))
                                    {
                                        energyCurveGraphTab.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        energyCurveGraphTab.Visibility = Visibility.Collapsed;
                                    }

                                }
                                else
                                {
                                    energyCurveGraphTab.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                energyCurveGraphTab.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            energyCurveGraphTab.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        energyCurveGraphTab.Visibility = Visibility.Collapsed;
                    }
                    // Zero entries collapse the energy-vs-speed tab, and any entry shows it.
                    if (energyspeed.Count() == 0)
                    {
                        energyspeedgraphtab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        energyspeedgraphtab.Visibility = Visibility.Visible;
                    }

                    // Same count rule for the energy-vs-force tab.
                    if (energyforce.Count() == 0)
                    {
                        energyforcegraphtab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        energyforcegraphtab.Visibility = Visibility.Visible;
                    }

                    // Picks the fallback tab: the first visible tab item other than defaulttab,
                    // found by walking the visual children of graphTabControl. When one exists,
                    // defaulttab is collapsed. When none does, defaulttab stays the fallback. For
                    // example, if only the energy points tab is visible, selectedTab becomes that
                    // tab and defaulttab is hidden.
                    var selectedTab = defaulttab;
                    foreach (DXTabItem item in FindVisualChildren<DXTabItem>(graphTabControl))
                    {
                        if (item.Name != defaulttab.Name && item.Visibility == Visibility.Visible)
                        {
                            selectedTab = item;
                            defaulttab.Visibility = Visibility.Collapsed;
                            break;
                        }
                    }
                    // Selection follows the last filtered measurement. If the view model is null,
                    // the filtered list is null or empty, or its last item is null, the fallback
                    // tab is made visible and selected. A null mainViewModel skips selection
                    // altogether.
                    if (mainViewModel != null)
                    {
                        if (mainViewModel.CompleteMeasurementsViewModel != null)
                        {
                            if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements != null && mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Count > 0)
                            {
                                if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last() != null)
                                {
                                    var singlemeasurement = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Last();

                                    // If the last measurement has a pressure entry and ShowCurve,
                                    // and the pressure tab is already selected, the selection is
                                    // kept and the method returns early, which skips the final
                                    // visibility correction. Otherwise only the progress control
                                    // is hidden and the checks continue.
                                    if (singlemeasurement.Measurements.Any(m => m.Type == MeasurementType.Pressure) &&
                                        singlemeasurement.ShowCurve)
                                    {
                                        if (graphTabControl.SelectedItem == pressureCurveGraphTab)
                                        {
                                            pressureCurveGraphTab.Visibility = Visibility.Visible;
                                            graphTabControl.SelectedItem = pressureCurveGraphTab; //to make selection tab to last measurement added curve
                                            progressControl.Visibility = Visibility.Collapsed;
                                            return;
                                        }
                                        else
                                        {
                                            progressControl.Visibility = Visibility.Collapsed;
                                        }
                                    }

                                    // The same early return for the energy curve tab. It is tested
                                    // after the pressure case, so a pressure match with the
                                    // pressure tab selected takes precedence.
                                    if (singlemeasurement.Measurements.Any(m => m.Type == MeasurementType.Energy) &&
                                        singlemeasurement.ShowCurve)
                                    {
                                        if (graphTabControl.SelectedItem == energyCurveGraphTab)
                                        {
                                            energyCurveGraphTab.Visibility = Visibility.Visible;
                                            graphTabControl.SelectedItem = energyCurveGraphTab; //to make selection tab to last measurement added curve
                                            progressControl.Visibility = Visibility.Collapsed;
                                            return;
                                        }
                                        else
                                        {
                                            progressControl.Visibility = Visibility.Collapsed;
                                        }
                                    }

                                    if (singlemeasurement.Measurements.Any() && singlemeasurement.Measurements.Last() != null)
                                    {
                                        // The last entry's type, and for speed its device type,
                                        // decide the tab. A speed reading from EZSpeed goes
                                        // to the speed points tab. A speed reading from
                                        // EZEnergy goes to the energy-vs-speed tab. Force goes
                                        // to energy-vs-force, and energy goes to energy points.
                                        // These tabs are selected whether or not they are
                                        // currently visible. A collapsed choice is corrected by
                                        // the check at the end.
                                        if (singlemeasurement.Measurements.Last().Type == MeasurementType.Speed && singlemeasurement.Measurements.Last().EZDevice_Type == DeviceType.EZSpeed)
                                        {
                                            graphTabControl.SelectedItem = speedPointsGraphTab;
                                        }
                                        else if (singlemeasurement.Measurements.Last().Type == MeasurementType.Energy)
                                        {
                                            graphTabControl.SelectedItem = energyPointsGraphTab;
                                        }
                                        else if (singlemeasurement.Measurements.Last().Type == MeasurementType.Speed &&
                                        singlemeasurement.Measurements.Last().EZDevice_Type == DeviceType.EZEnergy)
                                        {
                                            graphTabControl.SelectedItem = energyspeedgraphtab;
                                        }
                                        else if (singlemeasurement.Measurements.Last().Type == MeasurementType.Force)
                                        {
                                            graphTabControl.SelectedItem = energyforcegraphtab;
                                        }
                                        else
                                        {
                                            // A speed entry from another device type, or a type
                                            // not matched above such as pressure, lands here. It
                                            // selects the fallback tab and forces it visible.
                                            selectedTab.Visibility = Visibility.Visible;
                                            graphTabControl.SelectedItem = selectedTab;
                                        }
                                    }
                                    else
                                    {
                                        // A measurement with no entries, or with a null last
                                        // entry, also gets the fallback tab.
                                        selectedTab.Visibility = Visibility.Visible;
                                        graphTabControl.SelectedItem = selectedTab;
                                    }
                                }
                                else
                                {
                                    selectedTab.Visibility = Visibility.Visible;
                                    graphTabControl.SelectedItem = selectedTab;
                                }
                            }
                            else
                            {
                                selectedTab.Visibility = Visibility.Visible;
                                graphTabControl.SelectedItem = selectedTab;
                            }
                        }
                        else
                        {
                            selectedTab.Visibility = Visibility.Visible;
                            graphTabControl.SelectedItem = selectedTab;
                        }
                    }

                    // Hidden on every path that reaches this point. The early returns above hide
                    // it themselves.
                    progressControl.Visibility = Visibility.Collapsed;

                    // If the chosen tab is collapsed, the first visible tab in Items order is
                    // selected instead. This can happen with a point tab picked from the last
                    // entry when that tab's collection is empty. If no tab is visible, the
                    // selection stays as it is. The cast expects the selected item to be a
                    // DXTabItem.
                    if (((DXTabItem)graphTabControl.SelectedItem).Visibility == Visibility.Collapsed)
                    {
                        foreach (DXTabItem item in graphTabControl.Items)
                        {
                            if (item.Visibility == Visibility.Visible)
                            {
                                graphTabControl.SelectedItem = item;
                                break;
                            }
                        }
                    }
                });
        }

        private void CompleteMeasurementsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MeasurementInProgress changes are handled, and every other property name is
            // ignored.
            if (e.PropertyName == "MeasurementInProgress")
            {
                // BeginInvoke queues the update on the UI thread without waiting. The in-progress
                // flag is therefore read when the queued action runs, not when the event was
                // raised.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Deletion is allowed only while no measurement is in progress.
                    canDelete = !mainViewModel.CompleteMeasurementsViewModel.MeasurementInProgress;

                    // The download button needs both the licensed Download_Data feature and no
                    // measurement in progress. Without the feature it stays disabled whatever the
                    // measurement state.
                    if (listLicTypes.Contains(AuditFeature.Download_Data))
                    {
                        downloadDataButton.IsEnabled = !mainViewModel.CompleteMeasurementsViewModel.MeasurementInProgress;
                    }
                    else
                    {
                        downloadDataButton.IsEnabled = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Reruns the full visibility and selection pass for every collection change this handler
        /// receives, whatever the change action, not just the part for one tab.
        /// </summary>
        public void EnergySpeedGraphData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HideorShowGraphFromMeasurements();
        }

        /// <summary>
        /// Same as the handler above. Each handler triggers the pass independently, so a change to
        /// each collection runs the whole pass again.
        /// </summary>
        public void EnergyForceGraphData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HideorShowGraphFromMeasurements();
        }
    }
}
