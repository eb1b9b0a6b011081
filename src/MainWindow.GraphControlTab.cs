/*
 * Declares a private enum inside the MainWindow partial class that names the graph control tabs:
 * Default first, then eight EZ-prefixed kinds.
 */
using System.Data.SqlTypes;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using EZMetrology.EZAnything;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Xaml;
using Audit.Data.ViewModels;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using System.Data.OleDb;
using DevExpress.Data;
using System.Windows.Forms;


namespace Audit
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region Classes
        /// <summary>
        /// No values are assigned, so they count up from zero in declaration order: EZSpeedPoints
        /// is 1 and EZKineticPoints is 8, and reordering members changes these numbers.
        /// </summary>
        private enum GraphControlTab
        {
            /// <summary>
            /// Being 0, Default is also the value an unset field of this enum type holds.
            /// </summary>
            Default,
            EZSpeedPoints,
            EZPressureCurve,
            EZEnergyPoints,
            EZEnergyCurve,
            EZEnergySpeedPoints,
            EZEnergyForcePoint,
            EZEnergyAngleCurve,
            EZKineticPoints
        }
        #endregion
    }
}
