/*
 * Builds the main window's whole interface in code rather than from markup, then connects it to
 * its handlers. Field initializers create every control; InitializeComponent points mainWindow at
 * the window, calls ComposeWindow to name, register and arrange the controls, and only then
 * subscribes the event handlers. ComposeWindow nests small local helpers, each returning the
 * object it was given, so the ribbon, dock panes, settings grids, charts, data grids, status bar
 * and loading overlay can each be written as one expression. AddSettingsHeader then drops a
 * clickable header into row 0 of each settings grid, a row that ComposeWindow leaves empty for it.
 * AttachLegend gives each chart its own legend, and every legend shares one double-click handler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Audit.Converters;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using EZMetrology.EZAnything.Data;
using MoreLinq;

namespace Audit
{
    public partial class MainWindow : DXRibbonWindow
    {
        #region Named Elements

        /// <summary>
        /// Holds the window itself once InitializeComponent has run. It is assigned before
        /// ComposeWindow, so the naming loop there also names the window "mainWindow" and registers
        /// it in its own name scope.
        /// </summary>
        internal MainWindow mainWindow;
        /// <summary>
        /// Overlay placed in the same cell as RealAuditGrid and added after it, so when visible it
        /// draws on top of the whole audit interface.
        /// </summary>
        internal Grid LoadingGrid = new Grid();
        internal StackPanel loadingtxtandbtn = new StackPanel();
        internal Label lbltxtandbtn = new Label();
        internal Button btnCancelImport = new Button();
        internal StackPanel LoadingTxt = new StackPanel();
        internal Label lbljusttxt = new Label();
        /// <summary>
        /// Holds the ribbon, dock manager and both status bars, one per row, with the dock
        /// manager's row taking the leftover height.
        /// </summary>
        internal Grid RealAuditGrid = new Grid();

        /// <summary>
        /// The type is fully qualified because, inside this class, the bare name RibbonControl
        /// means the status bar field declared further down.
        /// </summary>
        internal DevExpress.Xpf.Ribbon.RibbonControl mainRibbonControl = new DevExpress.Xpf.Ribbon.RibbonControl();
        internal RibbonPage pgDevices = new RibbonPage();
        internal RibbonPageGroup searchRibbonGroup = new RibbonPageGroup();
        internal BarButtonItem searchForDevicesButton = new BarButtonItem();
        internal BarButtonItem addWifiDeviceButton = new BarButtonItem();
        internal BarButtonItem removeselected = new BarButtonItem();
        internal RibbonPageGroup connectionRibbonGroup = new RibbonPageGroup();
        internal BarButtonItem connectAllDevicesButton = new BarButtonItem();
        /// <summary>
        /// A check item, so it keeps an on/off state, unlike the plain button items around it.
        /// </summary>
        internal BarCheckItem barcodeReaderButton = new BarCheckItem();
        internal RibbonPage deviceRibbonPage = new RibbonPage();
        internal BarButtonItem createVehicleButton = new BarButtonItem();
        internal BarSubItem doorLocationMenu = new BarSubItem();
        internal BarButtonItem leftFrontButton = new BarButtonItem();
        internal BarButtonItem leftRearButton = new BarButtonItem();
        internal BarButtonItem rightFrontButton = new BarButtonItem();
        internal BarButtonItem rightRearButton = new BarButtonItem();
        internal BarButtonItem hoodButton = new BarButtonItem();
        internal BarButtonItem trunkButton = new BarButtonItem();
        internal BarButtonItem leftFrontWindowButton = new BarButtonItem();
        internal BarButtonItem leftRearWindowButton = new BarButtonItem();
        internal BarButtonItem rightFrontWindowButton = new BarButtonItem();
        internal BarButtonItem rightRearButtonWindow = new BarButtonItem();
        /// <summary>
        /// Also a check item; its caption is set once to "Start Session" in ComposeWindow.
        /// </summary>
        internal BarCheckItem toggleSessionButton = new BarCheckItem();
        internal BarButtonItem downloadDataButton = new BarButtonItem();
        internal BarCheckItem recordDataButton = new BarCheckItem();

        internal RibbonPage pgReporting = new RibbonPage();
        internal BarSubItem exportVehiclesButton = new BarSubItem();
        internal BarButtonItem exportVehiclesCsvButton = new BarButtonItem();
        internal BarButtonItem exportVehiclesExcelButton = new BarButtonItem();
        internal BarSubItem exportMeasurementsButton = new BarSubItem();
        internal BarButtonItem exportMeasurementsCsvButton = new BarButtonItem();
        internal BarButtonItem exportMeasurementsExcelButton = new BarButtonItem();
        internal BarSubItem exportCurrentGraphButton = new BarSubItem();
        internal BarButtonItem exportCurrentGraphPngButton = new BarButtonItem();
        internal BarButtonItem exportCurrnetGraphCopyButton = new BarButtonItem();
        internal BarButtonItem exportCurrnetGraphCsvButton = new BarButtonItem();
        internal BarButtonItem exportCurrnetGraphExcelButton = new BarButtonItem();

        internal RibbonPage pgDatabase = new RibbonPage();
        internal BarSubItem VehicleSelection = new BarSubItem();
        internal BarButtonItem selectAllVehiclesButton = new BarButtonItem();
        internal BarButtonItem deselectAllVehiclesButton = new BarButtonItem();
        internal BarButtonItem invertselectedvehicles = new BarButtonItem();
        internal BarSubItem ManageVehicles = new BarSubItem();
        internal BarButtonItem BtnEditSelectedVehicles = new BarButtonItem();
        internal BarButtonItem BtnExportSelectedVehicles = new BarButtonItem();
        internal BarButtonItem BtnArchiveSelectedVehicles = new BarButtonItem();
        internal BarButtonItem BtnDeleteSelectedVehicles = new BarButtonItem();
        internal BarButtonItem BtnImportVehicles = new BarButtonItem();
        internal BarSubItem MeasurementSelection = new BarSubItem();
        internal BarButtonItem btnSelectAllMeasurements = new BarButtonItem();
        internal BarButtonItem btnSelectNoMeasurements = new BarButtonItem();
        internal BarButtonItem btnInvertSelected = new BarButtonItem();
        internal BarSubItem managemeasurmentsbtn = new BarSubItem();
        internal BarButtonItem BtnEditSelectedMeasurements = new BarButtonItem();
        internal BarButtonItem BtnDeleteSelectedMeasurements = new BarButtonItem();

        internal RibbonPage pgView = new RibbonPage();
        internal BarButtonItem ToggleDevicesViewButton = new BarButtonItem();
        internal BarButtonItem ToggleVehiclesViewButton = new BarButtonItem();
        internal BarButtonItem ToggleMeasurementsViewButton = new BarButtonItem();
        internal BarButtonItem ToggleGraphsViewButton = new BarButtonItem();
        internal BarButtonItem ToggleActiveVehicleViewButton = new BarButtonItem();
        internal BarButtonItem setDefaultLayoutButton = new BarButtonItem();
        internal BarButtonItem ToggleshowActiveOnlyButton = new BarButtonItem();
        internal BarButtonItem viewNoneButton = new BarButtonItem();
        internal BarButtonItem viewAllButton = new BarButtonItem();
        internal BarButtonItem ToggleAutoUpdateMeasurementsButton = new BarButtonItem();

        internal RibbonPage pgSettings = new RibbonPage();
        internal BarButtonItem softwareButton = new BarButtonItem();
        internal BarButtonItem UserSettingsButton = new BarButtonItem();
        internal BarButtonItem aboutButton = new BarButtonItem();

        /// <summary>
        /// Root of the docking layout; ComposeWindow gives it DockLayout as its layout root,
        /// holding the five panes.
        /// </summary>
        internal DockLayoutManager dockManager = new DockLayoutManager();
        internal LayoutGroup DockLayout = new LayoutGroup();
        internal LayoutPanel ezDevicesDock = new LayoutPanel();
        internal DXTabControl devicesTabControl = new DXTabControl();
        internal DXTabItem devicesOverviewTab = new DXTabItem();
        /// <summary>
        /// Indeterminate and collapsed at start; ComposeWindow pins it to the top of the device
        /// list's cell.
        /// </summary>
        internal ProgressBar connectionProgressBar = new ProgressBar();
        internal TextBlock connectionMessageTextBlock = new TextBlock();
        internal ListView ezDevicesListView = new ListView();
        internal DXTabItem devicesSettingsTab = new DXTabItem();
        internal StackPanel mainSettingsGrid = new StackPanel();
        internal Grid generalGrid = new Grid();
        internal ComboBoxEdit connectionTypeComboBox = new ComboBoxEdit();
        internal CheckEdit hideSettingsCheckbox = new CheckEdit();

        internal Grid ezspeedSettingsGrid = new Grid();
        internal SpinEdit ezspeedUpperToleranceEditor = new SpinEdit();
        internal SpinEdit ezspeedUpperWarningToleranceEditor = new SpinEdit();
        internal SpinEdit ezspeedLowerWarningToleranceEditor = new SpinEdit();
        internal SpinEdit ezspeedLowerToleranceEditor = new SpinEdit();
        internal SpinEdit ezspeedGapToleranceEditor = new SpinEdit();
        internal ComboBoxEdit ezspeedUnitsCombobox = new ComboBoxEdit();

        internal Grid ezpressureSettingsGrid = new Grid();
        internal ComboBoxEdit ezpressureUnitsCombobox = new ComboBoxEdit();

        internal Grid ezenergySettingsGrid = new Grid();
        internal SpinEdit ezenergyUpperToleranceEditor = new SpinEdit();
        internal SpinEdit ezenergyUpperWarningToleranceEditor = new SpinEdit();
        internal SpinEdit ezenergyLowerWarningToleranceEditor = new SpinEdit();
        internal SpinEdit ezenergyLowerToleranceEditor = new SpinEdit();
        internal SpinEdit ezenergyMaxAngleEditor = new SpinEdit();
        internal SpinEdit ezenergyGapToleranceEditor = new SpinEdit();
        internal SpinEdit ezenergyRadiusEditor = new SpinEdit();
        internal SpinEdit ezEnergyMultimodeEditor = new SpinEdit();
        internal ComboBoxEdit ezenergyModeCombobox = new ComboBoxEdit();
        internal ComboBoxEdit ezenergyForceUnitsCombobox = new ComboBoxEdit();
        internal ComboBoxEdit ezenergySpeedUnitsCombobox = new ComboBoxEdit();

        internal LayoutPanel graphDock = new LayoutPanel();
        internal DXTabControl graphTabControl = new DXTabControl();
        internal DXTabItem defaulttab = new DXTabItem();
        internal Grid defaulttabgrid = new Grid();

        internal DXTabItem speedPointsGraphTab = new DXTabItem();
        internal Grid speedPointsGraphGrid = new Grid();
        internal ComboBoxEdit ezSpeedAxisOptionComboBox = new ComboBoxEdit();
        internal CheckEdit showToleranceLinesCheckbox = new CheckEdit();
        internal CheckEdit showActiveMeasurementsCheckbox = new CheckEdit();
        internal ChartControl ezSpeedChart = new ChartControl();
        internal AxisTitle speedTitle = new AxisTitle();
        /// <summary>
        /// Despite its name, this strip goes on the speed points chart's Y axis, as do the three
        /// ezEnergy constant lines below.
        /// </summary>
        internal Strip ezEnergyGapToleranceStrip = new Strip();
        internal ConstantLine upperToleranceSpeedLine = new ConstantLine();
        internal ConstantLine upperWarningSpeedLine = new ConstantLine();
        internal ConstantLine lowerWarningSpeedLine = new ConstantLine();
        internal ConstantLine lowerToleranceSpeedLine = new ConstantLine();
        internal ConstantLine ezEnergyCurrentGapLine = new ConstantLine();
        internal ConstantLine ezEnergyHighestNotClosedLine = new ConstantLine();
        internal ConstantLine ezEnergylowestClosedLine = new ConstantLine();
        /// <summary>
        /// The four speed point series are passed to Points in this order and named "Assumed
        /// Closed", "Closed", "Lowest Closed" and "Unclosed".
        /// </summary>
        internal PointSeries2D assumedclosedpointseries = new PointSeries2D();
        internal PointSeries2D closepointseries = new PointSeries2D();
        internal PointSeries2D lowestclosedpointseries = new PointSeries2D();
        internal PointSeries2D unclosedpointseries = new PointSeries2D();

        internal DXTabItem pressureCurveGraphTab = new DXTabItem();
        internal TextBlock pressureSeries1TextBlock = new TextBlock();
        internal PopupColorEdit pressureSeries1ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries2ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries3ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries4ColorPicker = new PopupColorEdit();
        internal CheckEdit togglePressureLinesCheckbox = new CheckEdit();
        internal Button ResetDefaulZoom = new Button();
        internal ChartControl ezPressureChart = new ChartControl();
        /// <summary>
        /// Kept as a field, unlike the points diagrams that Points creates, so the pressure axis,
        /// lines and series can be attached to it directly.
        /// </summary>
        internal XYDiagram2D pressureDiagram = new XYDiagram2D();
        internal AxisTitle pressureTitle = new AxisTitle();
        internal ConstantLine pressurePeak1Line = new ConstantLine();
        internal ConstantLine pressureVacuum1Line = new ConstantLine();
        internal ConstantLine pressurePeak2Line = new ConstantLine();
        internal ConstantLine pressureVacuum2Line = new ConstantLine();
        internal ConstantLine pressurePeak3Line = new ConstantLine();
        internal ConstantLine pressureVacuum3Line = new ConstantLine();
        internal ConstantLine pressurePeak4Line = new ConstantLine();
        internal ConstantLine pressureVacuum4Line = new ConstantLine();
        internal LineSeries2D pressureSeries1 = new LineSeries2D();
        internal LineSeries2D pressureSeries2 = new LineSeries2D();
        internal LineSeries2D pressureSeries3 = new LineSeries2D();
        internal LineSeries2D pressureSeries4 = new LineSeries2D();

        internal DXTabItem energyPointsGraphTab = new DXTabItem();
        internal ComboBoxEdit ezenergyEnergyAxisOptionComboBox = new ComboBoxEdit();
        internal CheckEdit showEnergyToleranceLinesCheckbox = new CheckEdit();
        internal CheckEdit showEnergyActiveMeasurementsCheckbox = new CheckEdit();
        internal ChartControl ezenergyEnergyChart = new ChartControl();
        internal Strip energyGapToleranceStrip = new Strip();
        internal ConstantLine upperToleranceEnergyLine = new ConstantLine();
        internal ConstantLine upperWarningEnergyLine = new ConstantLine();
        internal ConstantLine lowerWarningEnergyLine = new ConstantLine();
        internal ConstantLine lowerTolerenceEnergyLine = new ConstantLine();
        internal ConstantLine maxAngleEnergyLine = new ConstantLine();
        internal ConstantLine energyCurrentGapLine = new ConstantLine();
        internal ConstantLine energyHighestNotClosedLine = new ConstantLine();
        internal ConstantLine energyLowestClosedLine = new ConstantLine();
        internal PointSeries2D energyAssumedClosedSeries = new PointSeries2D();
        internal PointSeries2D energyClosedSeries = new PointSeries2D();
        internal PointSeries2D energyLowestClosedSeries = new PointSeries2D();
        internal PointSeries2D energyUnclosedSeries = new PointSeries2D();

        internal DXTabItem energyCurveGraphTab = new DXTabItem();
        internal SpinEdit averageForceSpeedEditor = new SpinEdit();
        internal Button btnresetforcecurvezoom = new Button();
        internal Label lblcurvetime = new Label();
        internal ComboBox cmbcurvetime = new ComboBox();
        /// <summary>
        /// Inside this class, Time and Angle name these two combo box items and not any type;
        /// ComposeWindow sets their text and selects Time.
        /// </summary>
        internal ComboBoxItem Time = new ComboBoxItem();
        internal ComboBoxItem Angle = new ComboBoxItem();
        internal ChartControl ezenergyEnergyForceChart = new ChartControl();
        internal XYDiagram2D energyForceDiagram = new XYDiagram2D();
        /// <summary>
        /// Second Y axis of the energy curve diagram, carrying the speed title; the force title
        /// stays on the primary axis.
        /// </summary>
        internal SecondaryAxisY2D speedAxis = new SecondaryAxisY2D();
        internal AxisTitle energySpeedTitle = new AxisTitle();
        internal AxisTitle forceTitle = new AxisTitle();
        internal AxisTitle bottomtitle = new AxisTitle();
        /// <summary>
        /// Assigned to the energy curve diagram's X axis to set how the crosshair labels that axis.
        /// </summary>
        internal CrosshairAxisLabelOptions crosshairEnergyCurve = new CrosshairAxisLabelOptions();
        internal LineSeries2D energyForceSeries = new LineSeries2D();
        internal LineSeries2D energySpeedSeries = new LineSeries2D();
        internal LineSeries2D averagedForceSeries = new LineSeries2D();
        internal LineSeries2D averageSpeedSeries = new LineSeries2D();

        internal DXTabItem energyspeedgraphtab = new DXTabItem();
        internal Grid energySpeedPointsGraphGrid = new Grid();
        internal ComboBoxEdit ezEnergySpeedAxisOptionComboBox = new ComboBoxEdit();
        internal CheckEdit showESActiveMeasurementsCheckbox = new CheckEdit();
        internal ChartControl ezEnergySpeedChart = new ChartControl();
        internal AxisTitle ezenergySpeedTitle = new AxisTitle();
        internal PointSeries2D ESassumedclosedpointseries = new PointSeries2D();
        internal PointSeries2D ESclosepointseries = new PointSeries2D();
        internal PointSeries2D ESlowestclosedpointseries = new PointSeries2D();
        internal PointSeries2D ESunclosedpointseries = new PointSeries2D();

        internal DXTabItem energyforcegraphtab = new DXTabItem();
        internal Grid energyForcePointsGraphGrid = new Grid();
        internal ComboBoxEdit ezEnergyForceAxisOptionComboBox = new ComboBoxEdit();
        internal CheckEdit showEFActiveMeasurementsCheckbox = new CheckEdit();
        internal ChartControl ezEnergyForceChart = new ChartControl();
        internal AxisTitle ezenergyForceTitle = new AxisTitle();
        internal PointSeries2D EFassumedclosedpointseries = new PointSeries2D();
        internal PointSeries2D EFclosepointseries = new PointSeries2D();
        internal PointSeries2D EFlowestclosedpointseries = new PointSeries2D();
        internal PointSeries2D EFunclosedpointseries = new PointSeries2D();

        internal LayoutPanel ActiveVehicleDock = new LayoutPanel();
        internal Image ActiveDoorImage = new Image();
        internal TextBlock ActiveDoorVehicle = new TextBlock();
        internal TextBlock ActiveDoorLocation = new TextBlock();
        internal Label lblUserMessage = new Label();

        internal LayoutPanel measurementsDock = new LayoutPanel();
        internal GridControl measurementGrid = new GridControl();
        /// <summary>
        /// Delete column of the measurement grid: it has no field name and no header, only the
        /// deleteMeasurementButton button.
        /// </summary>
        internal GridColumn colDelete = new GridColumn();
        internal ButtonInfo deleteMeasurementButton = new ButtonInfo();
        internal TableView measurementTableView = new TableView();

        internal LayoutPanel vehiclesDock = new LayoutPanel();
        internal GridControl locationsGrid = new GridControl();
        internal TableView locationTableView = new TableView();
        /// <summary>
        /// Edit settings, not a control: the last column of the locations grid uses them to show
        /// deleteLocationButton in every row.
        /// </summary>
        internal ButtonEditSettings deleteButton = new ButtonEditSettings();
        internal ButtonInfo deleteLocationButton = new ButtonInfo();

        /// <summary>
        /// The field's name matches a DevExpress type name, which is why that type must be written
        /// in full in this class.
        /// </summary>
        internal RibbonStatusBarControl RibbonControl = new RibbonStatusBarControl();
        /// <summary>
        /// Qualified to the WPF primitives StatusBar; ComposeWindow fills it with the status text
        /// and the three progress displays.
        /// </summary>
        internal System.Windows.Controls.Primitives.StatusBar StatusBarControl = new System.Windows.Controls.Primitives.StatusBar();
        internal TextBlock statusBarText = new TextBlock();
        internal StackPanel progressControl = new StackPanel();
        /// <summary>
        /// Spinner shown with progressTextblock inside progressControl, which starts collapsed.
        /// </summary>
        internal MahApps.Metro.Controls.ProgressRing progressRing = new MahApps.Metro.Controls.ProgressRing();
        internal TextBlock progressTextblock = new TextBlock();
        internal Grid progressBarGrid = new Grid();
        internal ProgressBar downloadProgressBar = new ProgressBar();
        internal TextBlock progressBarTextBlock = new TextBlock();
        /// <summary>
        /// Unlike progressControl and progressBarGrid, this grid is not collapsed by ComposeWindow,
        /// so the manual bar shows from the start.
        /// </summary>
        internal Grid manualBarGrid = new Grid();
        internal ProgressBar manualProgressBar = new ProgressBar();
        internal TextBlock manualBarTextBlock = new TextBlock();

        #endregion

        #region Event Wiring

        /// <summary>
        /// Every control is built by its field initializer, and those run before any constructor
        /// body, so every subscription below finds a live object. Calling this a second time would
        /// fail in ComposeWindow, whose resources and children are already in place.
        /// </summary>
        private void InitializeComponent()
        {
            mainWindow = this;
            ComposeWindow();
            mainWindow.Closing += DXRibbonWindow_Closing;
            mainWindow.KeyUp += mainWindow_KeyUp;
            mainWindow.Loaded += mainWindow_Loaded;

            btnCancelImport.Click += btnCancelImport_Click;

            mainRibbonControl.RibbonPopupMenuShowing += RibbonPopupWindowShow;

            // Devices page
            searchForDevicesButton.ItemClick += searchForDevicesButton_ItemClick;
            addWifiDeviceButton.ItemClick += addWifiDevice_ItemClick;
            removeselected.ItemClick += DeleteDeviceButton_Click;
            connectAllDevicesButton.ItemClick += connectAllDevicesButton_ItemClick;
            barcodeReaderButton.ItemClick += connectBarcodeReaderButton_ItemClick;

            // Vehicle page
            createVehicleButton.ItemClick += createVehicleButton_ItemClick;
            leftFrontButton.ItemClick += doorButton_ItemClick;
            leftRearButton.ItemClick += doorButton_ItemClick;
            rightFrontButton.ItemClick += doorButton_ItemClick;
            rightRearButton.ItemClick += doorButton_ItemClick;
            hoodButton.ItemClick += doorButton_ItemClick;
            trunkButton.ItemClick += doorButton_ItemClick;
            leftFrontWindowButton.ItemClick += doorButton_ItemClick;
            leftRearWindowButton.ItemClick += doorButton_ItemClick;
            rightFrontWindowButton.ItemClick += doorButton_ItemClick;
            rightRearButtonWindow.ItemClick += doorButton_ItemClick;
            toggleSessionButton.ItemClick += toggleSessionButton_ItemClick;
            downloadDataButton.ItemClick += downloadDataButton_ItemClick;
            recordDataButton.ItemClick += recordDataButton_ItemClick;

            // Reporting page
            exportVehiclesCsvButton.ItemClick += exportVehiclesCsvButton_ItemClick;
            exportVehiclesExcelButton.ItemClick += exportVehiclesExcelButton_ItemClick;
            exportMeasurementsCsvButton.ItemClick += exportMeasurementsCsvButton_ItemClick;
            exportMeasurementsExcelButton.ItemClick += exportMeasurementsExcelButton_ItemClick;
            exportCurrentGraphButton.ItemClick += exportCurrentGraphButton_ItemClick;
            exportCurrentGraphPngButton.ItemClick += exportCurrentGraphPngButton_ItemClick;
            exportCurrnetGraphCopyButton.ItemClick += exportCurrentGraphCopyButton_ItemClick;
            exportCurrnetGraphCsvButton.ItemClick += exportCurrentGraphCsvButton_ItemClick;
            exportCurrnetGraphExcelButton.ItemClick += exportCurrentGraphExcelButton_ItemClick;

            // Database page
            selectAllVehiclesButton.ItemClick += selectAllVehicles_Click;
            deselectAllVehiclesButton.ItemClick += selectNoVehicles_Click;
            invertselectedvehicles.ItemClick += invertSelectedVehicles_Click;
            BtnExportSelectedVehicles.ItemClick += ExportSelectedVehicles_Click;
            BtnArchiveSelectedVehicles.ItemClick += ArchiveSelectedVehicles_Click;
            BtnDeleteSelectedVehicles.ItemClick += DeleteSelectedVehicles_Click;
            BtnImportVehicles.ItemClick += ImportDatabaseFile_Click;
            BtnEditSelectedVehicles.ItemClick += btnEditSelectedVehicles_Click;
            btnSelectAllMeasurements.ItemClick += selectAllMeasurements_Click;
            btnSelectNoMeasurements.ItemClick += selectNoMeasurements_Click;
            btnInvertSelected.ItemClick += invertSelectedMeasurements_Click;
            BtnEditSelectedMeasurements.ItemClick += editSelectedMeasurements_Click;
            BtnDeleteSelectedMeasurements.ItemClick += deleteSelectedMeasurements_Click;

            // View page
            ToggleDevicesViewButton.ItemClick += ToggleDevicesButton_ButtonClick;
            ToggleVehiclesViewButton.ItemClick += ToggleVehiclesButton_ButtonClick;
            ToggleMeasurementsViewButton.ItemClick += ToggleMeasurementsButton_ButtonClick;
            ToggleGraphsViewButton.ItemClick += ToggleGraphsButton_ButtonClick;
            ToggleActiveVehicleViewButton.ItemClick += ToggleActiveVehiclesButton_ButtonClick;
            setDefaultLayoutButton.ItemClick += setDefaultLayoutButton_ItemClick;
            ToggleshowActiveOnlyButton.ItemClick += viewActiveButton_Click;
            viewNoneButton.ItemClick += viewNoneButton_Click;
            viewAllButton.ItemClick += viewAllButton_Click;
            ToggleAutoUpdateMeasurementsButton.ItemClick += autoUpdateButton_Click;

            // Settings page
            softwareButton.ItemClick += softwareButton_ItemClick;
            UserSettingsButton.ItemClick += UserSettingsButton_ItemClick;
            aboutButton.ItemClick += aboutButton_ItemClick;

            // Docking
            dockManager.ShowingMenu += GridContextMenuShowing;
            dockManager.DockItemHidden += dockManager_DockItemHidden;
            dockManager.DockItemClosed += dockManager_DockItemClosed;

            // Device list
            ezDevicesListView.MouseDoubleClick += DoubleClickEzDevice;

            // General device settings
            AddSettingsHeader(generalGrid, "General");
            connectionTypeComboBox.GotFocus += DeviceSettingsItems_GotFocus;
            connectionTypeComboBox.PopupClosed += ComboBoxEdit_PopupClosed;
            connectionTypeComboBox.EditValueChanged += ezpressureUnitsCombobox_EditValueChanged;
            connectionTypeComboBox.SelectedIndexChanged += connectionTypeComboBox_SelectedIndexChanged;
            hideSettingsCheckbox.EditValueChanged += hideSettingsCheckbox_EditValueChanged;

            // Speed settings
            AddSettingsHeader(ezspeedSettingsGrid, "EZ Speed");
            ezspeedUpperToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedUpperToleranceEditor.LostFocus += ezspeedUpperToleranceEditor_LostFocus;
            ezspeedUpperToleranceEditor.Spin += EditArrows_click;
            ezspeedUpperToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezspeedUpperToleranceEditor.CustomDisplayText += ezspeedToleranceEditor_CustomDisplayText;

            ezspeedUpperWarningToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedUpperWarningToleranceEditor.Spin += EditArrows_click;
            ezspeedUpperWarningToleranceEditor.LostFocus += ezspeedUpperWarningEditor_LostFocus;
            ezspeedUpperWarningToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezspeedUpperWarningToleranceEditor.CustomDisplayText += ezspeedToleranceEditor_CustomDisplayText;

            ezspeedLowerWarningToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedLowerWarningToleranceEditor.Spin += EditArrows_click;
            ezspeedLowerWarningToleranceEditor.LostFocus += ezspeedLowerWarningEditor_LostFocus;
            ezspeedLowerWarningToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezspeedLowerWarningToleranceEditor.CustomDisplayText += ezspeedToleranceEditor_CustomDisplayText;

            ezspeedLowerToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedLowerToleranceEditor.LostFocus += ezspeedLowerToleranceEditor_LostFocus;
            ezspeedLowerToleranceEditor.Spin += EditArrows_click;
            ezspeedLowerToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezspeedLowerToleranceEditor.CustomDisplayText += ezspeedToleranceEditor_CustomDisplayText;

            ezspeedGapToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedGapToleranceEditor.LostFocus += ezspeedGapToleranceEditor_LostFocus;
            ezspeedGapToleranceEditor.Spin += EditArrows_click;
            ezspeedGapToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezspeedGapToleranceEditor.EditValueChanged += ezspeedGapToleranceEditor_EditValueChanged;
            ezspeedGapToleranceEditor.CustomDisplayText += ezspeedToleranceEditor_CustomDisplayText;

            ezspeedUnitsCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezspeedUnitsCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezspeedUnitsCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezspeedUnitsCombobox.EditValueChanged += ezspeedUnitsCombobox_EditValueChanged;

            // Pressure settings
            AddSettingsHeader(ezpressureSettingsGrid, "EZ Pressure");
            ezpressureUnitsCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezpressureUnitsCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezpressureUnitsCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezpressureUnitsCombobox.EditValueChanged += ezpressureUnitsCombobox_EditValueChanged;

            // Energy settings
            AddSettingsHeader(ezenergySettingsGrid, "EZ Energy");
            ezenergyUpperToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyUpperToleranceEditor.LostFocus += ezenergyUpperToleranceEditor_LostFocus;
            ezenergyUpperToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyUpperToleranceEditor.EditValueChanged += ezenergyUpperToleranceEditor_EditValueChanged;
            ezenergyUpperToleranceEditor.CustomDisplayText += ezenergyToleranceEditor_CustomDisplayText;

            ezenergyUpperWarningToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyUpperWarningToleranceEditor.LostFocus += ezenergyUpperWarningEditor_LostFocus;
            ezenergyUpperWarningToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyUpperWarningToleranceEditor.EditValueChanged += ezenergyUpperWarningToleranceEditor_EditValueChanged;
            ezenergyUpperWarningToleranceEditor.CustomDisplayText += ezenergyToleranceEditor_CustomDisplayText;

            ezenergyLowerWarningToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyLowerWarningToleranceEditor.LostFocus += ezenergyLowerWarningEditor_LostFocus;
            ezenergyLowerWarningToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyLowerWarningToleranceEditor.EditValueChanged += ezenergyLowerWarningToleranceEditor_EditValueChanged;
            ezenergyLowerWarningToleranceEditor.CustomDisplayText += ezenergyToleranceEditor_CustomDisplayText;

            ezenergyLowerToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyLowerToleranceEditor.LostFocus += ezenergyLowerToleranceEditor_LostFocus;
            ezenergyLowerToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyLowerToleranceEditor.EditValueChanged += ezenergyLowerToleranceEditor_EditValueChanged;
            ezenergyLowerToleranceEditor.CustomDisplayText += ezenergyToleranceEditor_CustomDisplayText;

            ezenergyMaxAngleEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyMaxAngleEditor.LostFocus += ezenergyMaxAngleEditor_LostFocus;
            ezenergyMaxAngleEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyMaxAngleEditor.EditValueChanged += ezenergyMaxAngleEditor_EditValueChanged;
            ezenergyMaxAngleEditor.CustomDisplayText += ezenergyMaxAngleEditor_CustomDisplayText;

            ezenergyGapToleranceEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyGapToleranceEditor.LostFocus += ezenergyGapToleranceEditor_LostFocus;
            ezenergyGapToleranceEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyGapToleranceEditor.EditValueChanged += ezenergyGapToleranceEditor_EditValueChanged;
            ezenergyGapToleranceEditor.CustomDisplayText += ezenergyToleranceEditor_CustomDisplayText;

            ezenergyRadiusEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyRadiusEditor.EditValueChanged += ezenergyRadiusEditor_EditValueChanged;
            ezenergyRadiusEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezenergyRadiusEditor.CustomDisplayText += ezenergyRadiusEditor_CustomDisplayText;
            ezenergyRadiusEditor.LostFocus += ezenergyRadiusEditor_LostFocus;

            ezEnergyMultimodeEditor.GotFocus += DeviceSettingsItems_GotFocus;
            ezEnergyMultimodeEditor.EditValueChanged += ezenergyMultimodeEditor_EditValueChanged;
            ezEnergyMultimodeEditor.KeyDown += SpinEditTextBox_KeyDown;
            ezEnergyMultimodeEditor.CustomDisplayText += ezenergyMultimodeEditor_CustomDisplayText;
            ezEnergyMultimodeEditor.LostFocus += ezenergyMultimodeEditor_LostFocus;

            ezenergyModeCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyModeCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezenergyModeCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezenergyModeCombobox.EditValueChanged += ezenergyModeCombobox_EditValueChanged;
            ezenergyModeCombobox.SelectedIndexChanged += ezenergyModeCombobox_SelectedIndexChanged;

            ezenergyForceUnitsCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergyForceUnitsCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezenergyForceUnitsCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezenergyForceUnitsCombobox.EditValueChanged += ezenergyForceUnitsCombobox_EditValueChanged;

            ezenergySpeedUnitsCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezenergySpeedUnitsCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezenergySpeedUnitsCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezenergySpeedUnitsCombobox.EditValueChanged += ezenergySpeedUnitsCombobox_EditValueChanged;

            // Speed points graph
            ezSpeedAxisOptionComboBox.SelectedIndexChanged += ezSpeedAxisOptionComboBox_SelectedIndexChanged;
            showToleranceLinesCheckbox.Checked += showToleranceLinesCheckbox_Checked;
            showToleranceLinesCheckbox.Unchecked += showToleranceLinesCheckbox_Unchecked;
            showActiveMeasurementsCheckbox.Checked += showActiveMeasurementsCheckbox_Checked;
            showActiveMeasurementsCheckbox.Unchecked += showActiveMeasurementsCheckbox_Unchecked;
            AttachLegend(ezSpeedChart);

            // Pressure curve graph
            pressureSeries1ColorPicker.ColorChanged += pressureSeries1ColorPicker_ColorChanged;
            pressureSeries2ColorPicker.ColorChanged += pressureSeries2ColorPicker_ColorChanged;
            pressureSeries3ColorPicker.ColorChanged += pressureSeries3ColorPicker_ColorChanged;
            pressureSeries4ColorPicker.ColorChanged += pressureSeries4ColorPicker_ColorChanged;
            togglePressureLinesCheckbox.Checked += togglePressureLinesCheckbox_Checked;
            togglePressureLinesCheckbox.Unchecked += togglePressureLinesCheckbox_Unchecked;
            ResetDefaulZoom.Click += btnResetPressureCurveZoom_Click;
            AttachLegend(ezPressureChart);

            // Energy points graph
            ezenergyEnergyAxisOptionComboBox.SelectedIndexChanged += ezenergyEnergyAxisOptionComboBox_SelectedIndexChanged;
            showEnergyToleranceLinesCheckbox.Checked += showEnergyToleranceLinesCheckbox_Checked;
            showEnergyToleranceLinesCheckbox.Unchecked += showEnergyToleranceLinesCheckbox_Unchecked;
            showEnergyActiveMeasurementsCheckbox.Checked += showEnergyActiveMeasurementsCheckbox_Checked;
            showEnergyActiveMeasurementsCheckbox.Unchecked += showEnergyActiveMeasurementsCheckbox_Unchecked;
            AttachLegend(ezenergyEnergyChart);

            // Energy curve graph
            averageForceSpeedEditor.EditValueChanged += averageForceSpeedEditor_EditValueChanged;
            btnresetforcecurvezoom.Click += btnResetForceCurveZoom_Click;
            cmbcurvetime.SelectionChanged += cmbcurvetime_SelectionChanged;
            AttachLegend(ezenergyEnergyForceChart);
            energyForceDiagram.Zoom += energyForceDiagram_Zoom;
            energyForceDiagram.Scroll += energyForceDiagram_Scroll;

            // Energy speed graph
            ezEnergySpeedAxisOptionComboBox.SelectedIndexChanged += ezEnergySpeedAxisOptionComboBox_SelectedIndexChanged;
            showESActiveMeasurementsCheckbox.Checked += showEnergySpeedActiveMeasurementsCheckbox_Checked;
            showESActiveMeasurementsCheckbox.Unchecked += showEnergySpeedActiveMeasurementsCheckbox_unchecked;
            AttachLegend(ezEnergySpeedChart);

            // Energy force graph
            ezEnergyForceAxisOptionComboBox.SelectedIndexChanged += ezEnergyForceAxisOptionComboBox_SelectedIndexChanged;
            showEFActiveMeasurementsCheckbox.Checked += showEnergyForceActiveMeasurementsCheckbox_Checked;
            showEFActiveMeasurementsCheckbox.Unchecked += showEnergyForceActiveMeasurementsCheckbox_unchecked;
            AttachLegend(ezEnergyForceChart);

            // Measurement and location grids
            measurementGrid.CustomUnboundColumnData += measurementGrid_CustomUnboundColumnData;
            measurementGrid.CustomColumnDisplayText += measurementGrid_CustomColumnDisplayText;
            measurementTableView.CellValueChanging += measurementTableView_CellValueChanging;
            locationsGrid.CustomColumnDisplayText += locationsGrid_CustomColumnDisplayText;
            locationTableView.CellValueChanging += locationTableView_CellValueChanging;
        }

        /// <summary>
        /// Puts the named controls together as MainWindow.xaml would: each is registered under its
        /// field's name in the window's name scope, and the resources, content, ribbon, dock panels,
        /// settings grids, charts, grids and status bar are filled in. It runs before any handler
        /// is subscribed, so choosing the time curve here reaches no handler.
        /// </summary>
        private void ComposeWindow()
        {
            // Gives the window its own name scope before any RegisterName call, so the names
            // registered below can be found by FindName on the window.
            NameScope.SetNameScope(this, new NameScope());
            // Reads every non-public instance field declared on MainWindow, including those in its
            // other partial declarations. Fields holding null or an object that does not implement
            // IFrameworkInputElement are passed over.
            foreach (var field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(this) is IFrameworkInputElement element)
                {
                    // The element takes its field's name, so renaming a field also changes the
                    // name it is registered and found under. If two fields held the same object,
                    // it would be registered under both names but keep the later Name.
                    element.Name = field.Name;
                    RegisterName(field.Name, element);
                }
            }

            // Resources: the status text fades out after five seconds; the time cell shows the row's
            // time stamp.
            var hide = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(1)) { BeginTime = TimeSpan.FromSeconds(5) };
            // Only the target property is fixed: the storyboard animates the Opacity of whichever
            // element it is begun on, from 1 to 0 over one second after a five-second delay.
            Storyboard.SetTargetProperty(hide, new PropertyPath(OpacityProperty));
            // Stored under a string key, so code that looks the storyboard up must use exactly
            // "sbHideAnimation".
            Resources.Add("sbHideAnimation", new Storyboard { Children = { hide } });
            var timeStamp = new FrameworkElementFactory(typeof(TextBlock));
            // The binding has no source of its own, so it reads TimeStamp from the data context of
            // the cell it is drawn in.
            timeStamp.SetBinding(TextBlock.TextProperty, new Binding("TimeStamp"));
            Resources.Add("DateTimeCellTemplate", new DataTemplate { VisualTree = timeStamp });

            // Has no return value, so it can only be the outermost call. The helpers after it
            // return their argument, which lets them nest inside one another.
            void Add<T>(ICollection<T> to, params T[] items) => items.ForEach(to.Add);
            // Appends items directly to Items and returns the same control, so a filled
            // ItemsControl can be passed straight into Tab, Pane or another helper.
            TControl Items<TControl>(TControl control, params object[] items) where TControl : ItemsControl
            {
                items.ForEach(item => control.Items.Add(item));
                return control;
            }
            // A WPF element can have only one parent, so each named control must be handed to
            // Fill, Rows or With just once across this method.
            TPanel Fill<TPanel>(TPanel panel, params UIElement[] children) where TPanel : Panel
            {
                children.ForEach(child => panel.Children.Add(child));
                return panel;
            }
            // Horizontal strip used for the option controls above each chart.
            StackPanel Bar(params UIElement[] children) => Fill(new StackPanel { Orientation = Orientation.Horizontal }, children);
            TControl With<TControl>(TControl control, object content) where TControl : ContentControl
            {
                control.Content = content;
                return control;
            }
            // Child i goes in row i, and only the row numbered starRow takes the leftover height
            // while the others size to content. For example, Rows(grid, 1, bar, chart) gives the
            // bar an Auto row 0 and the chart a star row 1. Row indexes start at 0 while
            // definitions are appended, so the grid must have no rows beforehand.
            Grid Rows(Grid grid, int starRow, params UIElement[] rows)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = i == starRow ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
                    Grid.SetRow(rows[i], i);
                    grid.Children.Add(rows[i]);
                }
                return grid;
            }
            // Row 0 of a settings grid is left to the header that AddSettingsHeader adds.
            void Settings(Grid grid, params (string Label, UIElement Editor)[] rows)
            {
                // Column 0 holds the labels and column 1 the editors.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                foreach (var (label, editor) in rows)
                {
                    var text = new TextBlock { Text = label };
                    // Both row numbers are read before the matching definition is added, so they
                    // equal the index of the row about to be created. For generalGrid, Count is 1
                    // when "Connection" goes in row 1, then 2 when "Hide settings" goes in row 2,
                    // giving three rows in all.
                    Grid.SetRow(text, grid.RowDefinitions.Count);
                    Grid.SetRow(editor, grid.RowDefinitions.Count);
                    Grid.SetColumn(editor, 1);
                    grid.RowDefinitions.Add(new RowDefinition());
                    Fill(grid, text, editor);
                }
            }
            // Generic, so a BarCheckItem comes back as a BarCheckItem and can still be used where
            // that type is needed.
            TItem Text<TItem>(TItem item, string content) where TItem : BarItem
            {
                item.Content = content;
                return item;
            }
            // Fills the submenu before setting its caption, then returns it so it can sit inside a
            // ribbon group.
            BarSubItem Menu(BarSubItem menu, string content, params BarItem[] items)
            {
                Add(menu.Items, items);
                return Text(menu, content);
            }
            RibbonPageGroup Group(RibbonPageGroup group, string caption, params BarItem[] items)
            {
                group.Caption = caption;
                Add(group.Items, items);
                return group;
            }
            RibbonPage Page(RibbonPage page, string caption, params RibbonPageGroup[] groups)
            {
                page.Caption = caption;
                Add(page.Groups, groups);
                return page;
            }
            LayoutPanel Pane(LayoutPanel panel, string caption, object content)
            {
                panel.Caption = caption;
                return With(panel, content);
            }
            DXTabItem Tab(DXTabItem tab, string header, object content)
            {
                tab.Header = header;
                return With(tab, content);
            }
            // Sets the name the series shows under in its chart's legend.
            TSeries Named<TSeries>(TSeries series, string name) where TSeries : Series
            {
                series.DisplayName = name;
                return series;
            }
            // Writes the caption into the line's existing Title object rather than creating a new
            // title.
            ConstantLine Line(ConstantLine line, string title)
            {
                line.Title.Content = title;
                return line;
            }
            // Every points chart holds its four series in this order, under the names SetupChart
            // looks up.
            XYDiagram2D Points(AxisTitle title, PointSeries2D[] series, Strip strip = null, params ConstantLine[] lines)
            {
                // The nested initializer sets Title on the AxisY object the new diagram already
                // has, rather than creating an axis. A null title, as the energy points chart
                // passes, leaves the axis untitled.
                var diagram = new XYDiagram2D { AxisY = { Title = title } };
                // Series i takes names[i], so every call passes exactly four series; a fifth would
                // index past this array.
                var names = new[] { "Assumed Closed", "Closed", "Lowest Closed", "Unclosed" };
                for (int i = 0; i < series.Length; i++)
                {
                    // Point values come from each data item's ActualValue; no argument member is
                    // set here.
                    series[i].ValueDataMember = "ActualValue";
                diagram.Series.Add(Named(series[i], names[i]));
                }
                // Only the speed and energy points charts pass a strip; the energy speed and
                // energy force charts get neither a strip nor lines.
                if (strip != null)
                {
                    diagram.AxisY.Strips.Add(strip);
                }
                // With no lines passed, params gives an empty array and nothing is added.
                Add(diagram.AxisY.ConstantLines, lines);
                return diagram;
            }

            // Ribbon
            Add(mainRibbonControl.Pages,
                Page(pgDevices, "Devices",
                    Group(searchRibbonGroup, "Search", Text(searchForDevicesButton, "Search"), Text(addWifiDeviceButton, "Add Wi-Fi Device"), Text(removeselected, "Remove Device")),
                    Group(connectionRibbonGroup, "Connection", Text(connectAllDevicesButton, "Connect All"), Text(barcodeReaderButton, "Barcode Reader"))),
                Page(deviceRibbonPage, "Vehicle",
                    Group(new RibbonPageGroup(), "Vehicle", Text(createVehicleButton, "New Vehicle"),
                        Menu(doorLocationMenu, "Door Location", Text(leftFrontButton, "Left Front Door"), Text(leftRearButton, "Left Rear Door"),
                            Text(rightFrontButton, "Right Front Door"), Text(rightRearButton, "Right Rear Door"), Text(hoodButton, "Hood"), Text(trunkButton, "Trunk"),
                            Text(leftFrontWindowButton, "Left Front Window"), Text(leftRearWindowButton, "Left Rear Window"),
                            Text(rightFrontWindowButton, "Right Front Window"), Text(rightRearButtonWindow, "Right Rear Window")),
                        Text(toggleSessionButton, "Start Session"), Text(downloadDataButton, "Download Data"), Text(recordDataButton, "Record Data"))),
                Page(pgReporting, "Reporting",
                    Group(new RibbonPageGroup(), "Export",
                        Menu(exportVehiclesButton, "Export Vehicles", Text(exportVehiclesCsvButton, "CSV"), Text(exportVehiclesExcelButton, "Excel")),
                        Menu(exportMeasurementsButton, "Export Measurements", Text(exportMeasurementsCsvButton, "CSV"), Text(exportMeasurementsExcelButton, "Excel")),
                        Menu(exportCurrentGraphButton, "Export Graph", Text(exportCurrentGraphPngButton, "Image"), Text(exportCurrnetGraphCopyButton, "Copy"),
                            Text(exportCurrnetGraphCsvButton, "CSV"), Text(exportCurrnetGraphExcelButton, "Excel")))),
                Page(pgDatabase, "Database",
                    Group(new RibbonPageGroup(), "Vehicles",
                        Menu(VehicleSelection, "Select Vehicles", Text(selectAllVehiclesButton, "All"), Text(deselectAllVehiclesButton, "None"), Text(invertselectedvehicles, "Invert")),
                        Menu(ManageVehicles, "Manage Vehicles", Text(BtnEditSelectedVehicles, "Manage Locations"), Text(BtnExportSelectedVehicles, "Export"),
                            Text(BtnArchiveSelectedVehicles, "Archive"), Text(BtnDeleteSelectedVehicles, "Delete"), Text(BtnImportVehicles, "Import"))),
                    Group(new RibbonPageGroup(), "Measurements",
                        Menu(MeasurementSelection, "Select Measurements", Text(btnSelectAllMeasurements, "All"), Text(btnSelectNoMeasurements, "None"), Text(btnInvertSelected, "Invert")),
                        Menu(managemeasurmentsbtn, "Manage Measurements", Text(BtnEditSelectedMeasurements, "Reassign"), Text(BtnDeleteSelectedMeasurements, "Delete")))),
                Page(pgView, "View",
                    Group(new RibbonPageGroup(), "Panels", Text(ToggleDevicesViewButton, "Devices"), Text(ToggleVehiclesViewButton, "Vehicles"),
                        Text(ToggleMeasurementsViewButton, "Measurements"), Text(ToggleGraphsViewButton, "Graphs"), Text(ToggleActiveVehicleViewButton, "Active Vehicle"),
                        Text(setDefaultLayoutButton, "Default Layout")),
                    Group(new RibbonPageGroup(), "Measurements", Text(ToggleshowActiveOnlyButton, "Active Door"), Text(viewNoneButton, "None"), Text(viewAllButton, "All"),
                        Text(ToggleAutoUpdateMeasurementsButton, "Auto Update"))),
                Page(pgSettings, "Settings",
                    Group(new RibbonPageGroup(), "Settings", Text(softwareButton, "Software"), Text(UserSettingsButton, "Theme"), Text(aboutButton, "About"))));

            // Devices panel: the settings grids, with combo box items in the order of the enums
            // their indexes are cast to, and the device list, with the connection progress above it
            // and the message below
            Items(connectionTypeComboBox, ConnectionTypes.Bluetooth, ConnectionTypes.Wifi);
            // Position matters: here index 0 is Mm, 1 is M and 2 is Feet. The energy speed list
            // below repeats these and adds Deg at index 3.
            Items(ezspeedUnitsCombobox, UnitsOfMeasurement.Mm, UnitsOfMeasurement.M, UnitsOfMeasurement.Feet);
            Items(ezpressureUnitsCombobox, UnitsOfMeasurement.Mbar, UnitsOfMeasurement.Pascal, UnitsOfMeasurement.Mmhg, UnitsOfMeasurement.MmH2O);
            // Mode indexes run from 0 for Displacement to 4 for CoF.
            Items(ezenergyModeCombobox, DeviceMode.Displacement, DeviceMode.Thickness, DeviceMode.Speed, DeviceMode.Energy, DeviceMode.CoF);
            Items(ezenergyForceUnitsCombobox, UnitsOfMeasurement.Newton, UnitsOfMeasurement.LbForce, UnitsOfMeasurement.KgForce);
            Items(ezenergySpeedUnitsCombobox, UnitsOfMeasurement.Mm, UnitsOfMeasurement.M, UnitsOfMeasurement.Feet, UnitsOfMeasurement.Deg);
            // Puts Connection in row 1 and Hide settings in row 2 of the general grid.
            Settings(generalGrid, ("Connection", connectionTypeComboBox), ("Hide settings", hideSettingsCheckbox));
            // The speed grid gets six editor rows, 1 to 6, with the units box last.
            Settings(ezspeedSettingsGrid, ("Upper tolerance", ezspeedUpperToleranceEditor), ("Upper warning", ezspeedUpperWarningToleranceEditor),
                ("Lower warning", ezspeedLowerWarningToleranceEditor), ("Lower tolerance", ezspeedLowerToleranceEditor), ("Gap tolerance", ezspeedGapToleranceEditor),
                ("Units", ezspeedUnitsCombobox));
            Settings(ezpressureSettingsGrid, ("Units", ezpressureUnitsCombobox));
            // The energy grid gets eleven editor rows, 1 to 11, ending with the two unit boxes.
            Settings(ezenergySettingsGrid, ("Upper tolerance", ezenergyUpperToleranceEditor), ("Upper warning", ezenergyUpperWarningToleranceEditor),
                ("Lower warning", ezenergyLowerWarningToleranceEditor), ("Lower tolerance", ezenergyLowerToleranceEditor), ("Max angle", ezenergyMaxAngleEditor),
                ("Gap tolerance", ezenergyGapToleranceEditor), ("Radius", ezenergyRadiusEditor), ("Multimode angle", ezEnergyMultimodeEditor), ("Mode", ezenergyModeCombobox),
                ("Force units", ezenergyForceUnitsCombobox), ("Speed units", ezenergySpeedUnitsCombobox));
            // The bar only signals activity, with no percentage, and shares one grid cell with the
            // message and the device list.
            connectionProgressBar.IsIndeterminate = true;
            connectionProgressBar.Height = 35;
            connectionProgressBar.VerticalAlignment = VerticalAlignment.Top;
            connectionMessageTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            // Both start collapsed, so the device list has the cell to itself until they are
            // shown.
            connectionProgressBar.Visibility = connectionMessageTextBlock.Visibility = Visibility.Collapsed;
            // The 35-unit bottom margin leaves room in the shared cell for the message block,
            // which is aligned to the bottom. The progress bar, aligned to the top, sits over the
            // list's first rows.
            ezDevicesListView.Margin = new Thickness(0, 0, 0, 35);
            // Each listed device shows its Name and its ConnectionStatus in two columns.
            ezDevicesListView.View = new GridView
            {
                Columns =
                {
                    new GridViewColumn { Header = "Device", DisplayMemberBinding = new Binding("Name") },
                    new GridViewColumn { Header = "Status", DisplayMemberBinding = new Binding("ConnectionStatus") }
                }
            };
            // Fill, not Rows, is used here, so the three children overlap in one cell and are
            // placed only by their alignment and margins.
            Items(devicesTabControl,
                Tab(devicesOverviewTab, "Devices", Fill(new Grid(), connectionProgressBar, connectionMessageTextBlock, ezDevicesListView)),
                Tab(devicesSettingsTab, "Settings", new ScrollViewer { Content = Fill(mainSettingsGrid, generalGrid, ezspeedSettingsGrid, ezpressureSettingsGrid, ezenergySettingsGrid) }));

            // Charts
            ezSpeedChart.Diagram = Points(speedTitle, new[] { assumedclosedpointseries, closepointseries, lowestclosedpointseries, unclosedpointseries },
                ezEnergyGapToleranceStrip, Line(upperToleranceSpeedLine, "Upper Tolerance"), Line(upperWarningSpeedLine, "Upper Warning"),
                Line(lowerWarningSpeedLine, "Lower Warning"), Line(lowerToleranceSpeedLine, "Lower Tolerance"), ezEnergyCurrentGapLine, ezEnergyHighestNotClosedLine, ezEnergylowestClosedLine);
            // Unlike the speed chart, which carries ezEnergyGapToleranceStrip and the three
            // ezEnergy lines, this chart takes the energy-named strip and lines, adds a Max Angle
            // line, and passes no axis title.
            ezenergyEnergyChart.Diagram = Points(null, new[] { energyAssumedClosedSeries, energyClosedSeries, energyLowestClosedSeries, energyUnclosedSeries },
                energyGapToleranceStrip, Line(upperToleranceEnergyLine, "Upper Tolerance"), Line(upperWarningEnergyLine, "Upper Warning"),
                Line(lowerWarningEnergyLine, "Lower Warning"), Line(lowerTolerenceEnergyLine, "Lower Tolerance"), Line(maxAngleEnergyLine, "Max Angle"),
                energyCurrentGapLine, energyHighestNotClosedLine, energyLowestClosedLine);
            ezEnergySpeedChart.Diagram = Points(ezenergySpeedTitle, new[] { ESassumedclosedpointseries, ESclosepointseries, ESlowestclosedpointseries, ESunclosedpointseries });
            ezEnergyForceChart.Diagram = Points(ezenergyForceTitle, new[] { EFassumedclosedpointseries, EFclosepointseries, EFlowestclosedpointseries, EFunclosedpointseries });
            // The four pressure series take their gauges' names when a curve is shown.
            pressureDiagram.AxisY.Title = pressureTitle;
            // Two untitled lines per gauge, a peak line followed by a vacuum line, for gauges 1 to
            // 4 in turn.
            Add(pressureDiagram.AxisY.ConstantLines, pressurePeak1Line, pressureVacuum1Line, pressurePeak2Line, pressureVacuum2Line,
                pressurePeak3Line, pressureVacuum3Line, pressurePeak4Line, pressureVacuum4Line);
            Add(pressureDiagram.Series, pressureSeries1, pressureSeries2, pressureSeries3, pressureSeries4);
            ezPressureChart.Diagram = pressureDiagram;
            // The only axis title given text in this method; the other titles are left empty here.
            forceTitle.Content = "Force";
            speedAxis.Title = energySpeedTitle;
            // No series is assigned to this secondary axis in this method.
            energyForceDiagram.SecondaryAxesY.Add(speedAxis);
            energyForceDiagram.AxisX.Title = bottomtitle;
            energyForceDiagram.AxisX.CrosshairAxisLabelOptions = crosshairEnergyCurve;
            energyForceDiagram.AxisY.Title = forceTitle;
            // These names become the legend entries of the energy curve chart.
            Add(energyForceDiagram.Series, Named(energyForceSeries, "Force"), Named(energySpeedSeries, "Speed"),
                Named(averagedForceSeries, "Average Force"), Named(averageSpeedSeries, "Average Speed"));
            ezenergyEnergyForceChart.Diagram = energyForceDiagram;
            // The curve series plot the GraphValue that UpdateCharts computes against Time, which
            // holds the angle in an angle curve.
            foreach (var curve in new[] { pressureSeries1, pressureSeries2, pressureSeries3, pressureSeries4, energyForceSeries, energySpeedSeries, averagedForceSeries, averageSpeedSeries })
            {
                curve.ArgumentDataMember = "Time";
                curve.ValueDataMember = "GraphValue";
            }

            // Graphs panel: the tabs in the order the export handlers number them
            foreach (var axisOption in new[] { ezSpeedAxisOptionComboBox, ezenergyEnergyAxisOptionComboBox, ezEnergySpeedAxisOptionComboBox, ezEnergyForceAxisOptionComboBox })
            {
                // Every axis option box gets index 0 "Vehicle" and index 1 "Location".
                Items(axisOption, "Vehicle", "Location");
            }
            // Items returns the combo box, so SelectedIndex 0 selects the Time item.
            Items(cmbcurvetime, With(Time, "Time"), With(Angle, "Angle")).SelectedIndex = 0;
            // The tolerance lines start shown, so their boxes start ticked: a saved "off" then raises
            // Unchecked.
            showToleranceLinesCheckbox.IsChecked = showEnergyToleranceLinesCheckbox.IsChecked = true;
            pressureSeries1TextBlock.Text = "Series colors";
            // The tab order fixes each tab's index: 0 is the empty "Graphs" tab, 1 Speed, 2
            // Pressure Curve, 3 Energy, 4 Energy Curve, 5 Energy Speed and 6 Energy Force.
            Items(graphTabControl,
                Tab(defaulttab, "Graphs", Fill(defaulttabgrid, new TextBlock { Text = "No data to graph" })),
                Tab(speedPointsGraphTab, "Speed", Rows(speedPointsGraphGrid, 1,
                    Bar(ezSpeedAxisOptionComboBox, With(showToleranceLinesCheckbox, "Tolerance lines"), With(showActiveMeasurementsCheckbox, "Active door only")), ezSpeedChart)),
                Tab(pressureCurveGraphTab, "Pressure Curve", Rows(new Grid(), 1,
                    Bar(pressureSeries1TextBlock, pressureSeries1ColorPicker, pressureSeries2ColorPicker, pressureSeries3ColorPicker, pressureSeries4ColorPicker,
                        With(togglePressureLinesCheckbox, "Peak and vacuum lines"), With(ResetDefaulZoom, "Reset zoom")), ezPressureChart)),
                Tab(energyPointsGraphTab, "Energy", Rows(new Grid(), 1,
                    Bar(ezenergyEnergyAxisOptionComboBox, With(showEnergyToleranceLinesCheckbox, "Tolerance lines"), With(showEnergyActiveMeasurementsCheckbox, "Active door only")),
                    ezenergyEnergyChart)),
                Tab(energyCurveGraphTab, "Energy Curve", Rows(new Grid(), 1,
                    Bar(new TextBlock { Text = "Moving average" }, averageForceSpeedEditor, With(btnresetforcecurvezoom, "Reset zoom"), With(lblcurvetime, "Curve by"), cmbcurvetime),
                    ezenergyEnergyForceChart)),
                Tab(energyspeedgraphtab, "Energy Speed", Rows(energySpeedPointsGraphGrid, 1,
                    Bar(ezEnergySpeedAxisOptionComboBox, With(showESActiveMeasurementsCheckbox, "Active door only")), ezEnergySpeedChart)),
                Tab(energyforcegraphtab, "Energy Force", Rows(energyForcePointsGraphGrid, 1,
                    Bar(ezEnergyForceAxisOptionComboBox, With(showEFActiveMeasurementsCheckbox, "Active door only")), ezEnergyForceChart)));

            // Measurement and location grids. The delete columns have no header, so the column
            // visibility passes, which skip headerless columns, never hide them.
            measurementGrid.View = measurementTableView;
            colDelete.Name = "colDelete";
            // The column has no field name, so each cell shows only the delete button.
            colDelete.EditSettings = new ButtonEditSettings { Buttons = { deleteMeasurementButton } };
            // Leaves the button column out of printed output.
            colDelete.AllowPrinting = false;
            measurementGrid.Columns.Add(colDelete);
            var active = new FrameworkElementFactory(typeof(RadioButton));
            // OneWay means ticking the radio button never writes back to IsActive; only the click
            // handler acts on the user's choice.
            active.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsActive") { Mode = BindingMode.OneWay });
            // Selecting follows the click, so a row drawn with IsActive already set does not run it.
            active.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ActiveVehicle_Selected));
            // Unchecked is raised whenever IsChecked turns false, so, unlike the click handler,
            // this one also runs when the bound IsActive becomes false.
            active.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(ActiveVehicle_Unselected));
            var viewedIcon = new FrameworkElementFactory(typeof(Image));
            // The converter turns the row's IsViewed flag into the icon the button shows.
            viewedIcon.SetBinding(Image.SourceProperty, new Binding("IsViewed") { Converter = new BoolToIconConverter() });
            var viewed = new FrameworkElementFactory(typeof(Button));
            viewed.AppendChild(viewedIcon);
            // The button has no command or binding of its own; the click handler is the only thing
            // it does.
            viewed.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(IsViewed_Clicked));
            deleteButton.Buttons.Add(deleteLocationButton);
            locationsGrid.View = locationTableView;
            // Columns appear in this order. "Vehicle.Name" reads through the row's Vehicle, and
            // the Active and Viewed columns draw their cells from the templates above instead of
            // the default editors.
            Add(locationsGrid.Columns,
                new GridColumn { FieldName = "IsSelected", Header = "Selected" },
                new GridColumn { FieldName = "IsActive", Header = "Active", CellTemplate = new DataTemplate { VisualTree = active } },
                new GridColumn { FieldName = "IsViewed", Header = "Viewed", CellTemplate = new DataTemplate { VisualTree = viewed } },
                new GridColumn { FieldName = "Vehicle.Name", Header = "Vehicle" },
                new GridColumn { FieldName = "Name", Header = "Door" },
                new GridColumn { FieldName = "TimeStamp", Header = "Date" },
                new GridColumn { FieldName = "LowestClosedSpeedCopy", Header = "Lowest Closed Speed" },
                new GridColumn { FieldName = "SpeedGapValueCopy", Header = "Speed Gap" },
                new GridColumn { FieldName = "LowestClosedEnergyCopy", Header = "Lowest Closed Energy" },
                new GridColumn { FieldName = "EnergyGapValueCopy", Header = "Energy Gap" },
                new GridColumn { EditSettings = deleteButton, AllowPrinting = false });

            // Dock panels
            ActiveDoorVehicle.Text = "No Active Vehicle";
            // Placeholder text shown before any vehicle or door is active.
            ActiveDoorLocation.Text = "No Active Door";
            // The five panes sit in one layout group in this order: Devices, Graphs, Active
            // Vehicle, Measurements, Vehicles.
            dockManager.LayoutRoot = Items(DockLayout,
                Pane(ezDevicesDock, "Devices", devicesTabControl),
                Pane(graphDock, "Graphs", graphTabControl),
                Pane(ActiveVehicleDock, "Active Vehicle", Fill(new StackPanel(), ActiveDoorImage, ActiveDoorVehicle, ActiveDoorLocation, lblUserMessage)),
                Pane(measurementsDock, "Measurements", measurementGrid),
                Pane(vehiclesDock, "Vehicles", locationsGrid));

            // Status bar: the message, then the three progress displays; the code shows the
            // first two while it works.
            progressControl.Orientation = Orientation.Horizontal;
            // Both start collapsed; manualBarGrid is left visible.
            progressControl.Visibility = progressBarGrid.Visibility = Visibility.Collapsed;
            progressBarGrid.Width = manualBarGrid.Width = 200;
            // The status bar shows, in order, the text, the ring with its text, the download bar
            // with its text, and the manual bar with its text. In each progress grid the bar and
            // its text share one cell, so the text sits over the bar.
            Items(StatusBarControl, statusBarText, Fill(progressControl, progressRing, progressTextblock),
                Fill(progressBarGrid, downloadProgressBar, progressBarTextBlock), Fill(manualBarGrid, manualProgressBar, manualBarTextBlock));

            // Content: the loading overlay over the audit grid (ribbon, docks, status bars)
            LoadingGrid.Visibility = Visibility.Hidden;
            // Hidden, not Collapsed, so the overlay keeps its size in the outer grid but is
            // neither drawn nor able to take input.
            loadingtxtandbtn.Visibility = LoadingTxt.Visibility = Visibility.Collapsed;
            loadingtxtandbtn.VerticalAlignment = LoadingTxt.VerticalAlignment = VerticalAlignment.Center;
            // Both panels share one cell and are centred, one with a cancel button and one with
            // text only; their Visibility decides which is seen.
            Fill(LoadingGrid, Fill(loadingtxtandbtn, lbltxtandbtn, With(btnCancelImport, "Cancel Import")), Fill(LoadingTxt, lbljusttxt));
            // The outer grid has one cell. RealAuditGrid is added first and LoadingGrid second, so
            // the overlay draws above it. Inside RealAuditGrid, row 1, the dock manager, takes the
            // leftover height.
            Content = Fill(new Grid(), Rows(RealAuditGrid, 1, mainRibbonControl, dockManager, StatusBarControl, RibbonControl), LoadingGrid);
        }

        /// <summary>
        /// Each call adds one new header TextBlock, in a Border as the grid's last child, so a grid
        /// gets one header per call. The Border sits in row 0 across both columns, the row that
        /// ComposeWindow keeps free for it.
        /// </summary>
        private void AddSettingsHeader(Grid settingsGrid, string text)
        {
            // A new TextBlock is built on every call, so each settings grid has a header of its
            // own.
            var header = new TextBlock { Text = text };
            // Mouse-up on any of the four settings headers goes to this one handler, so anything
            // specific to a grid has to come from the sender. It toggles the grid's rows only for
            // a header held in a Border whose parent is the grid.
            header.MouseUp += RowDefinition_MouseUp;
            // Wrapping the header in a Border makes the Border the grid's child, not the
            // TextBlock.
            var border = new Border { Child = header };
            // No row is set, so the Border stays in row 0, spanning the label and editor columns.
            Grid.SetColumnSpan(border, 2);
            settingsGrid.Children.Add(border);
        }

        /// <summary>
        /// Replaces any legend the chart already has with a new one. All six charts share the one
        /// double-click handler, so it must tell them apart by sender.
        /// </summary>
        private void AttachLegend(ChartControl chart)
        {
            var legend = new Legend();
            legend.MouseDoubleClick += Legend_OnMouseDoubleClick;
            chart.Legend = legend;
        }

        #endregion
    }
}
