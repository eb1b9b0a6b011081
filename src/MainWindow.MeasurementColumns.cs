/*
 * Builds the measurement grid's columns from the measurements in the current filtered view. It
 * first gathers one device per stored measurement. Where no device is attached, it uses a device
 * built from the measurement's serial and type. It then appends shared row columns and, for each
 * distinct device name, value columns chosen by the device's type. Each column gets the current
 * column count as its VisibleIndex, so the order of the Add calls is the order on screen. Each add
 * is guarded by a FieldName lookup, so a repeat call only appends columns that are still absent
 * and never removes or re-shows existing ones.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace Audit
{
    public partial class MainWindow
    {
        /// <summary>
        /// Reads mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements and changes
        /// measurementGrid.Columns in place. Columns are matched by FieldName, not by column name,
        /// so a column added elsewhere with one of these field names suppresses the matching add
        /// here. It returns nothing and expects the grid to already hold a column named colDelete.
        /// </summary>
        private void PopulateMeasurementColumns()
        {
            // Pins the delete column to the first visible position before anything is appended, so
            // the appended columns, which take their VisibleIndex from the column count, land
            // after it.
            measurementGrid.Columns.GetColumnByName("colDelete").VisibleIndex = 0;
            
            // Collects one entry per inner measurement, not per device, so the same device usually
            // appears many times; the duplicates are collapsed by name in the device loop further
            // down.
            var listDevices = new List<EZMetrology.EZAnything.EZSimpleDevice>();
            // Walks the filtered set only, so devices that occur only in measurements hidden by
            // the current filter get no columns.
            foreach (var m in mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements)
            {
                foreach (var sm in m.Measurements)
                {
                	// Uses the device object already attached to the measurement when there is
                	// one.
                	EZMetrology.EZAnything.EZSimpleDevice device = sm.Device;

                    // With no attached device, one is built from the serial and type stored on the
                    // measurement itself, so every measurement still contributes an entry and its
                    // device type can still select columns below.
                    if (device == null)
                    {
                    	// Only the serial and type come from the measurement; every other
                    	// constructor argument is a fixed literal or null.
                    	EZMetrology.EZAnything.Data.Models.EZDevice ezDevice = new EZMetrology.EZAnything.Data.Models.EZDevice(sm.EZDevice_Serial, sm.EZDevice_Type, 0, "", null, null, null, null, null, false);
                        // EZSimpleDevice takes the EZDevice by ref. The result is what the column
                        // loop reads Name, Type and SerialNumber from.
                        device = new EZMetrology.EZAnything.EZSimpleDevice(ref ezDevice);
                    }

                    // Added even when an equal device is already in the list.
                    listDevices.Add(device);
                }
            }

            foreach (var fm in mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements)
            {
                var closedStatus = fm.ClosedStatus;
            }

            // The shared row columns are created only when the filtered set holds at least one
            // inner measurement. With an empty set, nothing is added apart from moving the delete
            // column, and the device loop has nothing to iterate.
            if (listDevices.Any())
            {
                // Each shared column follows the same pattern: look it up by FieldName and append
                // it only if absent. VisibleIndex is read from Columns.Count before the Add. For
                // example, with the delete column plus two others present, Selected gets index 3
                // and the count becomes 4.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "IsSelected") == null)
				{
                    // The only editable shared column, bound to the row's IsSelected value; its
                    // width is fixed at 55 and resizing is turned off.
                    measurementGrid.Columns.Add(new GridColumn { Header = "Selected",
                                                               FieldName = "IsSelected",
                                                               ReadOnly = false,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               AllowEditing = DefaultBoolean.True,
                                                               Width = 55,
                                                               AllowResizing = DefaultBoolean.False,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}

                // Time column, read-only and not editable, bound to the row's TimeStamp value.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "TimeStamp") == null)
				{
                    measurementGrid.Columns.Add(new GridColumn { Header = "Time",
                                                               FieldName = "TimeStamp",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               AllowEditing = DefaultBoolean.False,
                                                               Width = 100,
                                                               VisibleIndex = measurementGrid.Columns.Count });

                    // The template is attached after the Add by looking the column up again with
                    // First, which finds the column just added. FindResource throws if
                    // DateTimeCellTemplate cannot be found from this window, so that resource must
                    // exist.
                    measurementGrid.Columns.First(c => c.FieldName == "TimeStamp").CellTemplate = (DataTemplate)FindResource("DateTimeCellTemplate");
                }

                // Unlike Time, Date gets no custom cell template, so its value shows with the
                // grid's default display.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "Date") == null)
				{
                    measurementGrid.Columns.Add(new GridColumn { Header = "Date",
                                                               FieldName = "Date",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               AllowEditing = DefaultBoolean.False,
                                                               Width = 100,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}

                // Vehicle, Location, Vin and Description are all printable and read-only, and set
                // no width, so the grid sizes them by its defaults.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "Vehicle") == null)
				{
                    // Bound to the row's Vehicle value.
                    measurementGrid.Columns.Add(new GridColumn { AllowPrinting = true,
                                                               Header = "Vehicle",
                                                               FieldName = "Vehicle",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}

                // Same shape as Vehicle, bound to Location.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "Location") == null)
				{
                    measurementGrid.Columns.Add(new GridColumn { AllowPrinting = true,
                                                               Header = "Location",
                                                               FieldName = "Location",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}

                // Same shape, bound to Vin; the header keeps that exact casing.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "Vin") == null)
				{
                    measurementGrid.Columns.Add(new GridColumn { AllowPrinting = true,
                                                               Header = "Vin",
                                                               FieldName = "Vin",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}

                // Last shared column; every device column that follows is appended after it.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "Description") == null)
				{
                    measurementGrid.Columns.Add(new GridColumn { AllowPrinting = true,
                                                               Header = "Description",
                                                               FieldName = "Description",
                                                               ReadOnly = true,
                                                               UnboundType = UnboundColumnType.Bound,
                                                               Visible = true,
                                                               VisibleIndex = measurementGrid.Columns.Count });
				}
            }

            // DistinctBy keeps the first device seen for each Name and drops later ones. Two
            // devices that share a Name but differ in serial or type therefore yield columns only
            // for the first. Devices are processed in order of first appearance in the filtered
            // measurements, which fixes the left-to-right order of the device columns.
            foreach (var device in listDevices.DistinctBy(m => m.Name))
            {
                // This guard only catches a column whose FieldName is the bare device Name, which
                // only the EZSpeed case creates. For EZEnergy and EZPressure the field names
                // carry a suffix, so their own inner checks are what stop duplicates on a repeat
                // call.
                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name) == null)
                {
                    // This switch has no default case, so a device type other than the three
                    // listed adds no columns.
                    switch (device.Type)
                    {
                        // An energy device gets four decimal value columns, then the shared Curve
                        // and View columns if those are still missing.
                        case EZMetrology.EZAnything.Data.DeviceType.EZEnergy:
                            {
                                // All four suffixed field names must be absent for any of them to
                                // be added. If even one exists, the whole branch is skipped,
                                // including the Curve and View checks inside it.
                                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name + "EnergyMeas") == null &&
                                    measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name + "Force") == null &&
                                    measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name + "Speed") == null &&
                                    measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name + "Angle") == null )
				                {
                                    // Visibility is decided per value kind. A column is shown only
                                    // if some filtered measurement has that MeasurementType and
                                    // the same device type and serial as this device. The match is
                                    // by serial and type, not by Name. Example: if the filtered
                                    // set has Energy and Force readings from serial A but no Speed
                                    // or Angle, EnergyMeas and Force are visible, while Speed and
                                    // Angle are still added but hidden.
                                    if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Any(fm => fm.Measurements.Any(m => m.Type == MeasurementType.Energy && m.EZDevice_Type == device.Type && m.EZDevice_Serial == device.SerialNumber))
                                                        )
                                    {
                                        // The Tag holds the device name, the header shows the
                                        // serial, and the field name is the name plus a fixed
                                        // suffix, so two energy devices with different names get
                                        // separate columns.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Energy (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "EnergyMeas",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = true,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }
                                    else
                                    {
                                        // The hidden column is still added, so the guard above
                                        // treats this device as done on any later call. Its
                                        // visibility is not revisited here if matching data
                                        // appears afterwards.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Energy (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "EnergyMeas",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = false,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });
                                    }

                                    // Same test as for energy, applied to Force readings from this
                                    // device's type and serial.
                                    if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Any(fm => fm.Measurements.Any(m => m.Type == MeasurementType.Force && m.EZDevice_Type == device.Type && m.EZDevice_Serial == device.SerialNumber)))
                                    {
                                        // Visible Force column for a device with at least one
                                        // matching Force reading.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Force (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Force",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = true,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }
                                    else
                                    {
                                        // Added hidden, so all four suffixed columns exist
                                        // together once this branch has run.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Force (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Force",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = false,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }

                                    // Same test, for Speed readings. The Speed suffix here differs
                                    // from the bare-name field used by the speed branch below, so
                                    // the two never share a field name for the same device name.
                                    if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Any(fm => fm.Measurements.Any(m => m.Type == MeasurementType.Speed && m.EZDevice_Type == device.Type && m.EZDevice_Serial == device.SerialNumber)))
                                    {
                                        // The E-Speed header sets this column apart from the plain
                                        // Speed header the speed branch uses.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Speed (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Speed",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = true,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }
                                    else
                                    {
                                        // Hidden Speed column, added when no matching Speed
                                        // reading exists.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Speed (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Speed",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = false,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }

                                    // Same test, for Angle readings from this device.
                                    if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Any(fm => fm.Measurements.Any(m => m.Type == MeasurementType.Angle && m.EZDevice_Type == device.Type && m.EZDevice_Serial == device.SerialNumber)))
                                    {
                                        // Visible Angle column, the last of the four suffixed
                                        // columns for this device.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Angle (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Angle",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = true,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }
                                    else
                                    {
                                        // Hidden Angle column. After it, the device's four columns
                                        // sit side by side in the order EnergyMeas, Force, Speed,
                                        // Angle.
                                        measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                                   Header = "E-Angle (" + device.SerialNumber + ")",
                                                                                   FieldName = device.Name + "Angle",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Decimal,
                                                                                   Visible = false,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });

                                    }

                                    // Curve is a single shared column, not one per device. It is
                                    // added after the first EZEnergy's result columns, so its
                                    // position depends on which device comes first. If no
                                    // EZEnergy is among the devices, this column never appears.
                                    if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "HasCurveData") == null)
                                    {
                                        // Not printable, 50 wide and read-only. It is bound to the
                                        // row's HasCurveData value rather than to a device field,
                                        // so it shows one value per row whichever device took the
                                        // reading.
                                        measurementGrid.Columns.Add(new GridColumn { AllowPrinting = false,
                                                                                   Header = "Curve",
                                                                                   FieldName = "HasCurveData",
                                                                                   ReadOnly = true,
                                                                                   UnboundType = UnboundColumnType.Bound,
                                                                                   Visible = true,
                                                                                   Width = 50,
                                                                                   AllowEditing = DefaultBoolean.False,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });
					                }

                                    // View is shared by the EZEnergy and EZPressure branches.
                                    // Whichever device is processed first adds it. It stays
                                    // editable so its cell can be used, while grouping and sorting
                                    // on it are disabled.
                                    if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "ShowCurve") == null)
				                    {
                                        // Bound to ShowCurve, with the same width and printing
                                        // setting as Curve.
                                        measurementGrid.Columns.Add(new GridColumn { AllowPrinting = false,
                                                                                   Header = "View",
                                                                                   FieldName = "ShowCurve",
                                                                                   AllowGrouping = DefaultBoolean.False,
                                                                                   AllowSorting = DefaultBoolean.False,
                                                                                   UnboundType = UnboundColumnType.Bound,
                                                                                   Visible = true,
                                                                                   Width = 50,
                                                                                   AllowEditing = DefaultBoolean.True,
                                                                                   VisibleIndex = measurementGrid.Columns.Count });
				                    }
                				}
                            }
                            // Ends the energy case; the loop moves on to the next distinct device
                            // name.
                            break;
                        // A pressure device gets three decimal value columns and possibly the
                        // shared View column. Unlike the energy columns, these are visible
                        // whatever readings the filtered set holds.
                        case EZMetrology.EZAnything.Data.DeviceType.EZPressure:
                            {
                                // Only the Peak field name is checked. When it is absent, Vacuum
                                // and Time Difference are added along with it, so the three are
                                // either added together in one pass or skipped together.
                                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == device.Name + "Peak") == null)
				                {
                                    // Peak column, always visible, with the device name as Tag and
                                    // the serial in the header.
                                    measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                               Header = "Peak (" + device.SerialNumber + ")",
                                                                               FieldName = device.Name + "Peak",
                                                                               ReadOnly = true,
                                                                               UnboundType = UnboundColumnType.Decimal,
                                                                               Visible = true,
                                                                               VisibleIndex = measurementGrid.Columns.Count });

                                    // Vacuum column, appended right after Peak.
                                    measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                               Header = "Vacuum (" + device.SerialNumber + ")",
                                                                               FieldName = device.Name + "Vacuum",
                                                                               ReadOnly = true,
                                                                               UnboundType = UnboundColumnType.Decimal,
                                                                               Visible = true,
                                                                               VisibleIndex = measurementGrid.Columns.Count });

                                    // The field name uses the Time suffix while the header reads
                                    // Time Difference; this field is separate from the shared
                                    // TimeStamp column.
                                    measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                               Header = "Time Difference (" + device.SerialNumber + ")",
                                                                               FieldName = device.Name + "Time",
                                                                               ReadOnly = true,
                                                                               UnboundType = UnboundColumnType.Decimal,
                                                                               Visible = true,
                                                                               VisibleIndex = measurementGrid.Columns.Count });
				                }

                                // This check stops a second View column when an EZEnergy or an
                                // earlier EZPressure has already added one.
                                if (measurementGrid.Columns.FirstOrDefault(c => c.FieldName == "ShowCurve") == null)
                                {
                                    // Same settings as the View column in the energy branch, so
                                    // the column looks the same whichever branch adds it.
                                    measurementGrid.Columns.Add(new GridColumn { AllowPrinting = false,
                                                                               Header = "View",
                                                                               FieldName = "ShowCurve",
                                                                               AllowGrouping = DefaultBoolean.False,
                                                                               AllowSorting = DefaultBoolean.False,
                                                                               UnboundType = UnboundColumnType.Bound,
                                                                               Visible = true,
                                                                               Width = 50,
                                                                               AllowEditing = DefaultBoolean.True,
                                                                               VisibleIndex = measurementGrid.Columns.Count });
				                }

                            }
                            // Ends the pressure case.
                            break;
                        // A speed device gets one visible decimal column and neither the Curve nor
                        // the View column.
                        case EZMetrology.EZAnything.Data.DeviceType.EZSpeed:
                            {
                                // Always visible, whether or not the filtered set holds speed
                                // readings from this device; the field name is the device name
                                // with no suffix.
                                measurementGrid.Columns.Add(new GridColumn { Tag = device.Name,
                                                                           Header = "Speed (" + device.SerialNumber + ")",
                                                                           FieldName = device.Name,
                                                                           ReadOnly = true,
                                                                           UnboundType = UnboundColumnType.Decimal,
                                                                           Visible = true,
                                                                           VisibleIndex = measurementGrid.Columns.Count });
                            }
                            // Ends the speed case; the loop then takes the next distinct device
                            // name, or the method returns after the last one.
                            break;
                    }
                }
            }
        }
    }
}
