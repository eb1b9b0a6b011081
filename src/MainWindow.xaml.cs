/*
 * Code-behind for the application's DevExpress ribbon main window. The constructor builds the
 * MainViewModel, prepares directories, the splash screen, the device ribbon, licensing and timers,
 * then routes the view model's Connect events to handlers on the view model or on this window.
 * After that it binds the settings grid, registers delete commands and connects the barcode
 * scanner. Status messages reach the user through a status-bar text block and a popup label; both
 * replay the same hide animation and echo the text to the console.
 */
namespace Audit
{
    using DevExpress.Xpf.Ribbon;
    using Color = System.Windows.Media.Color;
    using ColorConverter = System.Windows.Media.ColorConverter;
    using ListViewItem = System.Windows.Controls.ListViewItem;
    using MessageBox = System.Windows.MessageBox;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Audit.Data;
    using EZMetrology.EZAnything.Data;
    using EZMetrology;
    using EZMetrology.EZAnything;
    using MahApps.Metro.Controls;
    using System.Windows.Markup;
    using EZMetrology.DRM;
    using static EZMetrology.DRM.EzKey;
    using System.IO.Ports;
    using System.Windows.Forms;
    using Path = System.IO.Path;
    using System.Collections.Concurrent;
    using System.Timers;
    using System.Collections.ObjectModel;
    using MoreLinq;
    using Audit.Data.Models;
    using System.Threading;
    using Audit.Data.ViewModels;
    using DevExpress.Xpf.Charts;
    using DevExpress.Utils;
    using DevExpress.Xpf.Editors;
    using ComboBoxEdit = DevExpress.Xpf.Editors.ComboBoxEdit;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXRibbonWindow
    {
        #region BooleansAndDefinitions

        /// <summary>
        /// The grid and dock layout files sit under the machine-wide CommonDocuments folder, so
        /// every Windows user on the PC shares the same saved layouts.
        /// </summary>
        private readonly string locationGridLayoutPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\Audit\\location_grid_layout.data";
        private readonly string measurementGridLayoutPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\Audit\\measurement_grid_layout.data";
        private readonly string dockLayoutPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\Audit\\dock_layout.xml";

        private readonly MainViewModel mainViewModel;
        private readonly RoutedCommand deleteMeasurementCommand = new RoutedCommand();
        private readonly RoutedCommand deleteLocationCommand = new RoutedCommand();
        private bool canDelete = true;
        /// <summary>
        /// Excel export options that write cell values as text rather than typed values.
        /// </summary>
        private readonly DevExpress.XtraPrinting.XlsxExportOptions xlsxPrintOptions = new DevExpress.XtraPrinting.XlsxExportOptions(DevExpress.XtraPrinting.TextExportMode.Text, false);
        /// <summary>
        /// CSV export options with comma separators and cell values written as text.
        /// </summary>
        private readonly DevExpress.XtraPrinting.CsvExportOptions csvPrintOptions = new DevExpress.XtraPrinting.CsvExportOptions() { Separator = ",", TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text };
        private bool firstTry = true;
        private bool continueCheckingHasp = true;
        private bool startup = true;
        System.Timers.Timer alertTimer = null;
        private bool windowLoaded = false;
    

        /// <summary>
        /// Public so that code outside this class can queue alerts; the constructor's failure path
        /// also adds a startup error here.
        /// </summary>
        public Queue<AlertInfo> AlertQueue = new Queue<AlertInfo>();
        
        public bool SetToClose = false;

        /// <summary>
        /// A bright green brush parsed from a hex string; the warning and error brushes use the
        /// built-in yellow and red.
        /// </summary>
        public SolidColorBrush PositiveColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#92f700");
        public SolidColorBrush WarningColor = Brushes.Yellow;
        public SolidColorBrush ErrorColor = Brushes.Red;
        
        private DeviceConnectionManager DeviceManager = new DeviceConnectionManager();

        private Guid lastenergymeasurement;
        private Guid lastpressuremeasurement;

        /// <summary>
        /// Timer with a 1000 ms interval; it is only created here, and nothing in this part of the
        /// class starts it.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(1000);

        private CountDownWindow countdownWin;

        public bool IsManual = false;
        private int abc = 0;
        private int numConnectedDevices = 0;

        private bool autoupdate = true;
        string locationViewMode = "active";

        private bool PermaSplashScreen = false;

        List<AuditFeature> listLicTypes = new List<AuditFeature>();
        List<EZSimpleDevice> connectedInPast = new List<EZSimpleDevice>();
        private EzKeyStatus productStatus;
        #endregion
        private int lmnop = 0;
        /// <summary>
        /// The chart axis range fields all start at zero.
        /// </summary>
        private double xAxisRangeMax = 0;
        private double xAxisRangeMin = 0;
        private double yAxisRangeMax = 0;
        private double yAxisRangeMin = 0;
        private double anglexAxisRangeMax = 0;
        private double anglexAxisRangeMin = 0;
        private double angleyAxisRangeMax = 0;
        private double angleyAxisRangeMin = 0;

        public ObservableCollection<EZSimpleDevice> SpeedList = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> EnergyList = new ObservableCollection<EZSimpleDevice>();
        public ObservableCollection<EZSimpleDevice> PressureList = new ObservableCollection<EZSimpleDevice>();

        private IInputElement lastRefocusedElement;

        public bool NoDevices = false;

        private System.Windows.Forms.Timer ConnectionCheckTimer;
        private int activecount;


        #region Initialization

        /// <summary>
        /// The startup steps in the try block run in order; if any step throws, the window does not
        /// carry on half-built.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();

                Utility.FixDirectories();
                
                EnableSplashScreenWithText(true, "Welcome");

                mainViewModel = new MainViewModel();
                
                SetUpBottomLeftDeviceRibbon();
                
                UpdateSoftwareLicence();

                BottomRibbonTimerActivate();
                
                
                CheckActiveDoorLocation();

            }
            catch (Exception ex)
            {
                // On failure the error is logged as fatal and queued as a "Startup Error" alert,
                // then the process exits with code 1. The dispatcher call runs synchronously, so
                // the event wiring below runs only when the try block succeeds. That matters
                // because mainViewModel is readonly and is assigned only inside the try.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Logger.Log("constructor", LogType.Fatal, ex);
                    AlertQueue.Enqueue(
                        new AlertInfo
                        {
                            Title = "Startup Error",
                            Caption = ex.Message,
                            ButtonOptions = MessageBoxButton.OK,
                        });
                    Environment.Exit(1);
                }));
                
            }

            // Connect events are split: data download, error and sending-state events go to view
            // model listeners, while measurement, property-change, ready and session-end events go
            // to handlers on this window.
            mainViewModel.Connect.CurrentlySendingAndReceivingChanged += mainViewModel.CurrentlySendingAndReceivingListener;
            mainViewModel.Connect.PropertyChanged += Connect_PropertyChanged;
            mainViewModel.Connect.Measurement += OnMeasurement;
            // Collection changes fire two handlers in the order they were added: the view model's
            // first, then the window's.
            mainViewModel.Connect.MeasurementsOnCollectionChanged += mainViewModel.DeviceMeasurements_CollectionChanged;
            mainViewModel.Connect.MeasurementsOnCollectionChanged += this.DeviceMeasurements_CollectionChanged;
            mainViewModel.Connect.Error += mainViewModel.ErrorListener;
            mainViewModel.Connect.DataDownloadedReady += mainViewModel.Connect_DownloadDataReady;
            mainViewModel.Connect.DataDownloaded += mainViewModel.DataDownloadListener_PropertyChanged;
            mainViewModel.Connect.DataDownloadedError += mainViewModel.DataDownloadErrorListener;
            mainViewModel.Connect.Ready += Connect_Ready;
            mainViewModel.Connect.SessionEnd += Connect_SessionEnd;

            // The settings grid binds directly to the shared App.SessionSettings instance, so
            // edits in the grid change the settings for the whole session.
            mainSettingsGrid.DataContext = App.SessionSettings;

            mainViewModel.NotifyUserAddedVinTwice += NotifyUserAddedVinTwice;

            PopulateSettingsPanel();
            

            // These two lines run after PopulateSettingsPanel and overwrite any stored mode. Each
            // start therefore uses batch collection for pressure and peaking for speed.
            App.SessionSettings.EZPressureMode = DeviceMode.BatchCollection;
            App.SessionSettings.EZSpeedMode = DeviceMode.Peaking;
            SetupUi();
            mainViewModel.UpdateStatus += UpdateStatus;
            mainViewModel.UpdateDownloadStatus += DownloadDataDoneStatus;
            mainViewModel.UpdateDBSaveStatus += UpdateDBSaveStatus;
            // Both delete commands share CanExecuteDeleteCommand, so the same condition enables or
            // disables both buttons.
            CommandBindings.Add(new CommandBinding(deleteMeasurementCommand, ExecutedDeleteMeasurementCommand, CanExecuteDeleteCommand));
            deleteMeasurementButton.Command = deleteMeasurementCommand;

            CommandBindings.Add(new CommandBinding(deleteLocationCommand, ExecutedDeleteLocationCommand, CanExecuteDeleteCommand));
            deleteLocationButton.Command = deleteLocationCommand;

            ConnectBarcodeScanner();

            UpdateToggleButtons();

            mainViewModel.ThemeChanged += Theme_Changed;
            SetStatusChangeLocationsButton();
        }

        /// <summary>
        /// Runs on each Measurement event from Connect. It reloads the locations grid so its rows
        /// show the new reading.
        /// </summary>
        public void OnMeasurement(object sender, MeasurementEventArgs e)
        {
            locationsGrid.RefreshData();
        }

        #endregion
        #region AlertUserStuff

        /// <summary>
        /// The inlines are cleared before the new Run is added, so the status bar shows only the
        /// latest message, coloured with the given brush. The "sbHideAnimation" storyboard comes
        /// from the window resources and is started on this text block.
        /// </summary>
        private void SetStatusText(SolidColorBrush color, String content)
        {
            statusBarText.Inlines.Clear();
            statusBarText.Inlines.Add(new Run(content) { Foreground = color });
            ((Storyboard)Resources["sbHideAnimation"]).Begin(statusBarText);
            Console.WriteLine(content);
        }

        /// <summary>
        /// Shows the message on the popup label at a fixed font size of 22 and starts the same hide
        /// storyboard on the label instead of the status bar.
        /// </summary>
        private void SetPopup(SolidColorBrush color, String content)
        {
            lblUserMessage.Content = content;
            lblUserMessage.Foreground = color;
            lblUserMessage.FontSize = 22;
            ((Storyboard)Resources["sbHideAnimation"]).Begin(lblUserMessage);
            Console.WriteLine(content);
        }

        #endregion
        #region Connect_SessionEnd&Connect_Ready

        /// <summary>
        /// Subscribed to Connect.SessionEnd in the constructor; its body takes no action when a
        /// session ends.
        /// </summary>
        private void Connect_SessionEnd(object sender, SessionEndEventArgs e)
        {

        }
        #endregion
    }
}
