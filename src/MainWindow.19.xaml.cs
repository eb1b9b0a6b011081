using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;

namespace Audit
{
    public partial class MainWindow : DXRibbonWindow
    {
        #region Named Elements

        /// <summary>
        /// Set to this in InitializeComponent and null until that runs.
        /// </summary>
        internal MainWindow mainWindow;
        internal Grid LoadingGrid = new Grid();
        internal StackPanel loadingtxtandbtn = new StackPanel();
        internal Label lbltxtandbtn = new Label();
        internal Button btnCancelImport = new Button();
        internal StackPanel LoadingTxt = new StackPanel();
        internal Label lbljusttxt = new Label();
        internal Grid RealAuditGrid = new Grid();

        internal DevExpress.Xpf.Ribbon.RibbonControl mainRibbonControl = new DevExpress.Xpf.Ribbon.RibbonControl();
        internal RibbonPage pgDevices = new RibbonPage();
        internal RibbonPageGroup searchRibbonGroup = new RibbonPageGroup();
        internal BarButtonItem searchForDevicesButton = new BarButtonItem();
        internal BarButtonItem addWifiDeviceButton = new BarButtonItem();
        internal BarButtonItem removeselected = new BarButtonItem();
        internal RibbonPageGroup connectionRibbonGroup = new RibbonPageGroup();
        internal BarButtonItem connectAllDevicesButton = new BarButtonItem();
        internal BarCheckItem barcodeReaderButton = new BarCheckItem();
        internal RibbonPage deviceRibbonPage = new RibbonPage();
        internal BarButtonItem createVehicleButton = new BarButtonItem();
        /// <summary>
        /// All ten entries share doorButton_ItemClick, which must tell them apart by the clicked
        /// item. A new closure point needs both a button and that subscription.
        /// </summary>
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
        /// toggleSessionButton, barcodeReaderButton and recordDataButton are check items, so their
        /// ItemClick handlers run both when the item is checked and when it is unchecked.
        /// </summary>
        internal BarCheckItem toggleSessionButton = new BarCheckItem();
        internal BarButtonItem downloadDataButton = new BarButtonItem();
        internal BarCheckItem recordDataButton = new BarCheckItem();

        internal RibbonPage pgReporting = new RibbonPage();
        /// <summary>
        /// exportVehiclesButton and exportMeasurementsButton are sub-menus with no handler of their
        /// own. Of the three sub-menus, only exportCurrentGraphButton also gets an ItemClick
        /// subscription.
        /// </summary>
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

        /// <summary>
        /// dockManager handles both DockItemHidden and DockItemClosed, so a panel that leaves the
        /// layout either way reaches a handler.
        /// </summary>
        internal DockLayoutManager dockManager = new DockLayoutManager();
        internal LayoutGroup DockLayout = new LayoutGroup();
        internal LayoutPanel ezDevicesDock = new LayoutPanel();
        internal DXTabControl devicesTabControl = new DXTabControl();
        internal DXTabItem devicesOverviewTab = new DXTabItem();
        internal ProgressBar connectionProgressBar = new ProgressBar();
        internal TextBlock connectionMessageTextBlock = new TextBlock();
        internal ListView ezDevicesListView = new ListView();
        internal DXTabItem devicesSettingsTab = new DXTabItem();
        internal StackPanel mainSettingsGrid = new StackPanel();
        internal Grid generalGrid = new Grid();
        /// <summary>
        /// Both EditValueChanged and SelectedIndexChanged are handled, so one selection can raise
        /// two handlers.
        /// </summary>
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
        /// <summary>
        /// Each energy editor has both an EditValueChanged and a LostFocus handler, so typing a
        /// value and then leaving the field raises both for one edit. Because CustomDisplayText
        /// decides what is shown, the displayed text need not equal the stored value.
        /// </summary>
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
        internal Strip ezEnergyGapToleranceStrip = new Strip();
        internal ConstantLine upperToleranceSpeedLine = new ConstantLine();
        internal ConstantLine upperWarningSpeedLine = new ConstantLine();
        internal ConstantLine lowerWarningSpeedLine = new ConstantLine();
        internal ConstantLine lowerToleranceSpeedLine = new ConstantLine();
        internal ConstantLine ezEnergyCurrentGapLine = new ConstantLine();
        internal ConstantLine ezEnergyHighestNotClosedLine = new ConstantLine();
        internal ConstantLine ezEnergylowestClosedLine = new ConstantLine();
        /// <summary>
        /// Each points chart carries the same four series in this order: assumed closed, closed,
        /// lowest closed and unclosed.
        /// </summary>
        internal PointSeries2D assumedclosedpointseries = new PointSeries2D();
        internal PointSeries2D closepointseries = new PointSeries2D();
        internal PointSeries2D lowestclosedpointseries = new PointSeries2D();
        internal PointSeries2D unclosedpointseries = new PointSeries2D();

        internal DXTabItem pressureCurveGraphTab = new DXTabItem();
        /// <summary>
        /// Series, color pickers, and peak and vacuum lines pair up by their number 1 to 4, and
        /// each picker has its own handler. A fifth series would need a line pair, a picker and a
        /// handler of its own.
        /// </summary>
        internal TextBlock pressureSeries1TextBlock = new TextBlock();
        internal PopupColorEdit pressureSeries1ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries2ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries3ColorPicker = new PopupColorEdit();
        internal PopupColorEdit pressureSeries4ColorPicker = new PopupColorEdit();
        /// <summary>
        /// Checked and Unchecked are wired separately here and on the other checkboxes. Without
        /// either one, the option would only react when switched in one direction.
        /// </summary>
        internal CheckEdit togglePressureLinesCheckbox = new CheckEdit();
        internal Button ResetDefaulZoom = new Button();
        internal ChartControl ezPressureChart = new ChartControl();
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
        internal ComboBoxItem Time = new ComboBoxItem();
        internal ComboBoxItem Angle = new ComboBoxItem();
        internal ChartControl ezenergyEnergyForceChart = new ChartControl();
        /// <summary>
        /// Both Zoom and Scroll on this diagram are handled, so panning reaches a handler as well
        /// as zooming.
        /// </summary>
        internal XYDiagram2D energyForceDiagram = new XYDiagram2D();
        internal SecondaryAxisY2D speedAxis = new SecondaryAxisY2D();
        internal AxisTitle energySpeedTitle = new AxisTitle();
        internal AxisTitle forceTitle = new AxisTitle();
        internal AxisTitle bottomtitle = new AxisTitle();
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
        /// <summary>
        /// CustomUnboundColumnData supplies the values of unbound columns whenever the grid asks
        /// for a cell, so it runs once for each such cell rather than once per load.
        /// </summary>
        internal GridControl measurementGrid = new GridControl();
        internal GridColumn colDelete = new GridColumn();
        internal ButtonInfo deleteMeasurementButton = new ButtonInfo();
        /// <summary>
        /// CellValueChanging fires while an edit is in progress, before the new value is committed
        /// to the row.
        /// </summary>
        internal TableView measurementTableView = new TableView();

        internal LayoutPanel vehiclesDock = new LayoutPanel();
        internal GridControl locationsGrid = new GridControl();
        internal TableView locationTableView = new TableView();
        internal ButtonEditSettings deleteButton = new ButtonEditSettings();
        internal ButtonInfo deleteLocationButton = new ButtonInfo();

        /// <summary>
        /// Despite its name, this field is the status bar. The ribbon itself is mainRibbonControl.
        /// </summary>
        internal RibbonStatusBarControl RibbonControl = new RibbonStatusBarControl();
        internal System.Windows.Controls.Primitives.StatusBar StatusBarControl = new System.Windows.Controls.Primitives.StatusBar();
        internal TextBlock statusBarText = new TextBlock();
        /// <summary>
        /// progressControl, progressBarGrid and manualBarGrid are three separate progress displays
        /// in the status bar, each with its own text block.
        /// </summary>
        internal StackPanel progressControl = new StackPanel();
        internal MahApps.Metro.Controls.ProgressRing progressRing = new MahApps.Metro.Controls.ProgressRing();
        internal TextBlock progressTextblock = new TextBlock();
        internal Grid progressBarGrid = new Grid();
        internal ProgressBar downloadProgressBar = new ProgressBar();
        internal TextBlock progressBarTextBlock = new TextBlock();
        internal Grid manualBarGrid = new Grid();
        internal ProgressBar manualProgressBar = new ProgressBar();
        internal TextBlock manualBarTextBlock = new TextBlock();

        #endregion

        #region Event Wiring

        /// <summary>
        /// Every control is built by its field initializer, and those run before any constructor
        /// body, so every subscription below finds a live object. Calling this a second time would
        /// subscribe every handler twice, add a second header to each settings grid and replace
        /// every chart legend.
        /// </summary>
        private void InitializeComponent()
        {
            mainWindow = this;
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

            // Docking
            dockManager.ShowingMenu += GridContextMenuShowing;
            dockManager.DockItemHidden += Trythishandler;
            dockManager.DockItemClosed += dockManager_DockItemClosed;

            // General device settings
            AddSettingsHeader(generalGrid);
            connectionTypeComboBox.GotFocus += DeviceSettingsItems_GotFocus;
            connectionTypeComboBox.PopupClosed += ComboBoxEdit_PopupClosed;
            connectionTypeComboBox.EditValueChanged += ezpressureUnitsCombobox_EditValueChanged;
            connectionTypeComboBox.SelectedIndexChanged += connectionTypeComboBox_SelectedIndexChanged;
            hideSettingsCheckbox.EditValueChanged += hideSettingsCheckbox_EditValueChanged;

            // Speed settings
            AddSettingsHeader(ezspeedSettingsGrid);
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
            AddSettingsHeader(ezpressureSettingsGrid);
            ezpressureUnitsCombobox.GotFocus += DeviceSettingsItems_GotFocus;
            ezpressureUnitsCombobox.PopupClosed += ComboBoxEdit_PopupClosed;
            ezpressureUnitsCombobox.KeyDown += ComboBoxEdit_KeyDown;
            ezpressureUnitsCombobox.EditValueChanged += ezpressureUnitsCombobox_EditValueChanged;

            // Energy settings
            AddSettingsHeader(ezenergySettingsGrid);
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
            cmbcurvetime.SelectionChanged += cmbangletime_changed;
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
        /// Each call adds one new, empty header TextBlock as the grid's last child, so a grid gets
        /// one header per call. With no Grid.Row or Grid.Column set, it sits in row 0, column 0 and
        /// shares that cell with any other child placed there.
        /// </summary>
        private void AddSettingsHeader(Grid settingsGrid)
        {
            var header = new TextBlock();
            // Mouse-up on any of the four settings headers goes to this one handler, so anything
            // specific to a grid has to come from the sender.
            header.MouseUp += RowDefinition_MouseUp;
            settingsGrid.Children.Add(header);
        }

        /// <summary>
        /// Replaces whatever legend the chart had with a new one, so legend settings made before
        /// this call are lost.
        /// </summary>
        private void AttachLegend(ChartControl chart)
        {
            var legend = new Legend();
            // One double-click handler serves all five charts, so it has to find its chart from
            // the sender.
            legend.MouseDoubleClick += Legend_OnMouseDoubleClick;
            chart.Legend = legend;
        }

        #endregion
    }
}
