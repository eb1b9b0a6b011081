/*
 * Fills the unbound cells of the measurement grid with numbers taken from the filtered measurement
 * list, converted to the session's display units. The grid raises the handler for each unbound
 * cell, which finds that row's record and picks a branch from substrings of the column's
 * FieldName. It then looks up the matching measurement by the device label stored in the column's
 * Tag. Pressure branches share ConvertRawPressure, and the other branches use UnitConverters or
 * the stored value unchanged. A value is written only when it is non-zero, and any exception ends
 * the handler without writing one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Ribbon;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using Audit.Data.ViewModels;
using Audit.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Audit.Converters;

namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region Methods

        #region GridControl Methods

        #region Speed conversion

        /// <summary>
        /// e.ListSourceRowIndex is used directly as an index into FilteredMeasurements, so the rows
        /// the grid shows must come from that list in the same order. When IsGetData is false (the
        /// grid is writing a value back), nothing is done.
        /// </summary>
        private void measurementGrid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // With an empty filtered list no cell is filled, and the handler never indexes into
            // the list.
            if (e.IsGetData && mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements.Any())
            {  try{ 
                // Rows whose record has no measurements keep whatever the grid already holds for
                // the cell.
                if (mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[e.ListSourceRowIndex].Measurements.Any())
                {
                    double pr = 0;
                    CompleteMeasurement c = mainViewModel.CompleteMeasurementsViewModel.FilteredMeasurements[e.ListSourceRowIndex];
                    // A column with no Tag gets an empty label here instead of throwing on
                    // ToString.
                    string name = e.Column.Tag?.ToString() ?? string.Empty;
                    Measurement m = null;
                    // The tests run in order and the first match wins; they are plain Contains
                    // checks, so a FieldName holding both "Peak" and "Vacuum" takes this branch.
                    // The Peak column converts the measurement's RawValue.
                    if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Peak") && c != null)
                    {
                        // The label is "EZ ", the device type name without its first two
                        // characters, a space, then the serial. For example, EZEnergy with serial
                        // 123 gives "EZ Energy 123". If several measurements match, the first in
                        // list order is used.
                        m = c.Measurements.Where(m1 => ($"EZ {m1.EZDevice_Type.ToString().Substring(2)} {m1.EZDevice_Serial.ToString()}" == name) && m1.Type == MeasurementType.Pressure).FirstOrDefault();
                        
                        if (m != null)
                            pr = ConvertRawPressure(m.RawValue);
                    }
                    else if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Vacuum") && c != null)
                    {
                        // Same label lookup as the Peak column, but the value converted is
                        // RawHighestUnclosedValue.
                        m = c.Measurements.Where(m1 => ($"EZ {m1.EZDevice_Type.ToString().Substring(2)} {m1.EZDevice_Serial.ToString()}" == name) && m1.Type == MeasurementType.Pressure).FirstOrDefault();

                        if (m != null)
                            pr = ConvertRawPressure(m.RawHighestUnclosedValue);
                    }
                    else if (e.Column.FieldName.Contains("EZ Pressure") && e.Column.FieldName.Contains("Time") && c != null)
                    {
                        // The Time column shows LowestClosedValue as stored, with no pressure-unit
                        // conversion.
                        m = c.Measurements.Where(m1 => ($"EZ {m1.EZDevice_Type.ToString().Substring(2)} {m1.EZDevice_Serial.ToString()}" == name) && m1.Type == MeasurementType.Pressure).FirstOrDefault();

                        if (m != null)
                            pr = m.LowestClosedValue;
                    }                    
                    else if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("EnergyMeas") && c != null)
                    {
                        // Device.Name is read for each measurement in turn until one matches, so a
                        // measurement with no Device before the match throws
                        // NullReferenceException and sends the lookup to the serial-based path
                        // below.
                        try
                        {
                            m = c.Measurements.Where(m1 => m1.Device.Name == name && m1.Type == MeasurementType.Energy).FirstOrDefault();
                        }
                        catch (NullReferenceException)
                        {
                            string EZ = "";
                            // Example: Tag "EZ Energy 123" gives Substring(10) = "123" and
                            // Substring(3) = "Energy 123", so dataserial is "EZEnergy 123". The
                            // first EZEnergy measurement with serial 123 yields EZ = "EZEnergy
                            // 123", the two match, and the first Energy measurement with serial
                            // 123 is taken. A Tag shorter than ten characters throws here and is
                            // caught by the outer handler.
                            if (c.Measurements.Any(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)))
                            {
                                EZ = $"{c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Type.ToString()} {c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Serial.ToString()}";
                            }
                            string dataserial = $"EZ{name.Substring(3)}";
                            // The serial match is accepted only when "EZ" plus the Tag from index
                            // 3 equals the EZEnergy device's type and serial joined by a space.
                            if (EZ == dataserial)
                            {
                                // This final lookup filters on serial and measurement type only,
                                // not on device type.
                                m = c.Measurements.Where(m1 => m1.EZDevice_Serial == name.Substring(10) && m1.Type == MeasurementType.Energy).FirstOrDefault();
                            }
                        }
                        if (m != null)
                        {
                            // Energy values are shown as ActualValue without unit conversion.
                            if (m.Type == MeasurementType.Energy)
                            {
                                pr = m.ActualValue;
                            }
                        }
                    }
                    else if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Force") && c != null)
                    {
                        try
                        {
                            // Same two-step lookup as the energy column, for Force measurements.
                            m = c.Measurements.Where(m1 => m1.Device.Name == name && m1.Type == MeasurementType.Force).FirstOrDefault();
                        }
                        catch (NullReferenceException)
                        {
                            string EZ = "";
                            if (c.Measurements.Any(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)))
                            {
                                EZ = $"{c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Type.ToString()} {c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Serial.ToString()}";
                            }
                            string dataserial = $"EZ{name.Substring(3)}";
                            if (EZ == dataserial)
                            {
                                m = c.Measurements.Where(m1 => m1.EZDevice_Serial == name.Substring(10) && m1.Type == MeasurementType.Force).FirstOrDefault();
                            }
                        }
                        if (m != null)
                        {
                            if (m.Type == MeasurementType.Force)
                            {
                                // Force uses RawValue and the energy force units from the session
                                // settings.
                                pr = UnitConverters.ConvertForceUnits(m.RawValue, App.SessionSettings.EnergyForceUnits);
                            }
                        }
                    }
                    else if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Speed") && c != null)
                    {
                        try
                        {
                            // Same two-step lookup, for Speed measurements from the energy device.
                            m = c.Measurements.Where(m1 => m1.Device.Name == name && m1.Type == MeasurementType.Speed).FirstOrDefault();
                        }
                        catch (NullReferenceException)
                        {
                            string EZ = "";
                            if (c.Measurements.Any(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)))
                            {
                                EZ = $"{c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Type.ToString()} {c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Serial.ToString()}";
                            }
                            string dataserial = $"EZ{name.Substring(3)}";
                            if (EZ == dataserial)
                            {
                                m = c.Measurements.Where(m1 => m1.EZDevice_Serial == name.Substring(10) && m1.Type == MeasurementType.Speed).FirstOrDefault();
                            }
                        }
                        if (m != null)
                        {
                            if (m.Type == MeasurementType.Speed)
                            {
                                // This speed column uses EnergySpeedUnits, not the SpeedUnits
                                // setting used by the EZ Speed column further down.
                                pr = UnitConverters.ConvertSpeedUnits(m.RawValue, App.SessionSettings.EnergySpeedUnits);
                            }
                        }
                    }
                    else if (e.Column.FieldName.Contains("EZ Energy") && e.Column.FieldName.Contains("Angle") && c != null)
                    {
                        try
                        {
                            // Same two-step lookup, for Angle measurements.
                            m = c.Measurements.Where(m1 => m1.Device.Name == name && m1.Type == MeasurementType.Angle).FirstOrDefault();
                        }
                        catch (NullReferenceException)
                        {
                            string EZ = "";
                            if (c.Measurements.Any(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)))
                            {
                                EZ = $"{c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Type.ToString()} {c.Measurements.Where(m1 => m1.EZDevice_Type == DeviceType.EZEnergy && m1.EZDevice_Serial == name.Substring(10)).FirstOrDefault().EZDevice_Serial.ToString()}";
                            }
                            string dataserial = $"EZ{name.Substring(3)}";
                            if (EZ == dataserial)
                            {
                                m = c.Measurements.Where(m1 => m1.EZDevice_Serial == name.Substring(10) && m1.Type == MeasurementType.Angle).FirstOrDefault();
                            }
                        }
                        if (m != null)
                        {
                            if (m.Type == MeasurementType.Angle)
                            {
                                // Angle values are shown as ActualValue without unit conversion.
                                pr = m.ActualValue;
                            }
                        }
                    }
                    else if (e.Column.FieldName.Contains("EZ Kinetic") && c != null)
                    {
                        // Kinetic columns match on Device.Name alone, with no type filter and no
                        // serial fallback. A measurement with no Device ahead of the match throws,
                        // and the outer catch leaves the cell unset.
                        m = c.Measurements.Where(m1 => m1.Device.Name == name).FirstOrDefault();

                        if (m != null)
                            pr = m.ActualValue;
                    }
                    else if (e.Column.FieldName.Contains("EZ Speed") && c != null)
                    {
                        // Uses the same "EZ <type minus first two chars> <serial>" label as the
                        // pressure columns but does not filter on measurement type, so the first
                        // measurement with that label in list order is taken.
                        m = c.Measurements.Where(m1 => $"EZ {m1.EZDevice_Type.ToString().Substring(2)} {m1.EZDevice_Serial.ToString()}" == name).FirstOrDefault();

                        if (m != null)
                        {
                            // Converts RawValue with the general SpeedUnits setting.
                            pr = UnitConverters.ConvertSpeedUnits(m.RawValue, App.SessionSettings.SpeedUnits);
                        }
                    }
                    // Zero doubles as "nothing found", so a real reading of exactly 0, or an
                    // unhandled pressure unit, also leaves the cell unset.
                    if (pr != 0)
                    {
                        e.Value = pr;
                    }
                }
                 }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Scales a raw pressure reading (mbar) by the session pressure units. Mbar and Pascal results
        /// are not rounded, while Mmhg and MmH2O results are rounded to two decimals. For example,
        /// raw 2.5 gives 250 for Pascal and 1.88 for Mmhg (1.87515…).
        /// </summary>
        private double ConvertRawPressure(double rawpressure)
        {

            // Pressure is stored in mbar; each case scales from that base.
            switch (App.SessionSettings.PressureUnits)
            {
                case UnitsOfMeasurement.Mbar:
                    {
                       // Mbar is the stored unit, so the value passes through unchanged.
                       return rawpressure;
                    }
                case UnitsOfMeasurement.Pascal:
                    {
                        // One mbar is 100 Pa; for example, 2.5 mbar gives 250 Pa, with no
                        // rounding.
                        return rawpressure*100;
                    }
                case UnitsOfMeasurement.Mmhg:
                    {
                        return Math.Round(rawpressure*0.75006157584566,2);
                    }
                case UnitsOfMeasurement.MmH2O:
                    {
                        return Math.Round(rawpressure * 10.197162129779,2);
                    }
                default:
                    {
                        // Any other unit yields 0, which the grid handler treats as no value and
                        // leaves the cell unset.
                        return 0;
                    }
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
