/*
 * Runs a speed check in two steps on a BackgroundWorker: an internet test, then a test against the
 * service's own servers, but only when the service switch read at load is on. On load the window
 * shows any results the two managers already hold, or a cached result that is still fresh, and
 * keeps the check button disabled while such results stand. A check clears the result fields,
 * greys the labels and starts DoWork. Progress reports drive the spinner text, and
 * RunWorkerCompleted shows the managers' current results, resets label colours and starts the
 * cache timer. When that timer ticks it clears both held results and enables the button again. The
 * window hides its owner while it is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalrolixExperienceCommon.Code;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Linq;
using GalleRex.Code;
using System.Configuration;
using MahApps.Metro.Controls;
using GalleRex.Resources.Utils;
using GalleRex.UI;
using System.Collections.Generic;
using GalleRex.Properties;

namespace GalleRex
{
    /// <summary>
    /// Logica di interazione per SpeedTest.xaml
    /// </summary>
    public partial class SpeedTest
    {
        /// <summary>
        /// One-shot cache timer. Its interval is set before each Start, and its Tick stops it, so
        /// it fires at most once per start.
        /// </summary>
        private DispatcherTimer dTimerCheckerSpeedCached;
        /// <summary>
        /// A single worker is reused for every check. RunWorkerAsync throws while the worker is
        /// busy, which the disabled button prevents during a run.
        /// </summary>
        private readonly BackgroundWorker _bgWorkerSpeedTest = new BackgroundWorker();
        /// <summary>
        /// Set on load from the service switch. It decides whether DoWork runs the service test and
        /// whether the spinner counts 1 or 2 steps. DoWork reads it from the worker thread.
        /// </summary>
        public bool KLEOSSPEEDTEST_STATUS { get; set; }
        private string _spinnerText = LocalizationManager.GetResourceText(EnKeyLocalization.WindowSpeedTest_CHECKINPROGRESS.ToString());
        /// <summary>
        /// Indexed by the progress value: 0 is the internet step and 1 is the service step.
        /// </summary>
        private readonly string[] _taskDescription = new string[2] { LocalizationManager.GetResourceText(EnKeyLocalization.WindowSpeedTest_Internet.ToString()), LocalizationManager.GetResourceText(EnKeyLocalization.WindowSpeedTest_Galrolix.ToString()) };
        /// <summary>
        /// Lower-case names of text blocks that SetControlForeground leaves alone, so the red
        /// marking of a low result survives the later reset to black. The match is on the
        /// lower-cased x:Name.
        /// </summary>
        private string[] labelNotConsider = new string[] { "textblocklabelconsidersimnote", "textblockspeedtestdownload", "textblockgalrolixdownload", "textblockspeedtestupload", "textblockgalrolixtestupload" };
        /// <summary>
        /// Cache period in minutes, read from resources. A negative or non-numeric value makes
        /// uint.Parse throw, so the window cannot be constructed.
        /// </summary>
        private int _NumberMinuteCaching = (int)uint.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
        /// <summary>
        /// Event handlers are attached here, but the first display waits for Loaded, because Loaded
        /// reads Owner and the service switch.
        /// </summary>
        public SpeedTest()
        {
            InitializeComponent();
            Loaded += SpeedTest_Loaded;
            Closing += SpeedTest_Closing;
            _SetTextWithLocalization();
            // ReportProgress throws unless this is true, so it must be set before the first
            // RunWorkerAsync.
            _bgWorkerSpeedTest.WorkerReportsProgress = true;
            _bgWorkerSpeedTest.ProgressChanged += _bgWorkerSpeedTest_ProgressChanged;
            _bgWorkerSpeedTest.DoWork += _bgWorkerSpeedTest_DoWork;
            _bgWorkerSpeedTest.RunWorkerCompleted += _bgWorkerSpeedTest_RunWorkerCompleted;
            Spinner.IsActive = false;
            dTimerCheckerSpeedCached = new DispatcherTimer();
            dTimerCheckerSpeedCached.Tick += dTimerCheckerSpeedCached_Tick;
            Icon = App.ICON_WINDOW;
        }

        /// <summary>
        /// Clearing the held results means a later Loaded or completed run shows nothing for them
        /// until a new test stores fresh values.
        /// </summary>
        void dTimerCheckerSpeedCached_Tick(object sender, EventArgs e)
        {
            BtnCheck.IsEnabled = true;
            KcSpeedTestManager.CurrentInfoResultSpeedTestInternet = null;
            KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix = null;
            dTimerCheckerSpeedCached.Stop();
        }
        /// <summary>
        /// Runs on the UI thread. Example with the switch on: ReportProgress(1) shows step 2 of 2
        /// with the service description.
        /// </summary>
        private void _bgWorkerSpeedTest_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The localized format takes the one-based step number, the step description and the
            // number of steps, which is 1 with the service test switched off.
            SpinnerText.Text = string.Format(_spinnerText, e.ProgressPercentage + 1, _taskDescription[e.ProgressPercentage], KLEOSSPEEDTEST_STATUS ? 2 : 1);
        }
        /// <summary>
        /// Starts a check from the button. The worker's handlers finish the work, and the button
        /// stays disabled until the cache timer ticks or the run fails.
        /// </summary>
        private void _ExecProc()
        {
            // The spinner, its text and this window are handed to UiServices before SetBusyState
            // is called.
            UiServices.SpinnerProgRing = Spinner;
            UiServices.SpinnerProgRingText = SpinnerText;
            UiServices.MainWindow = this;
            Activate();
            // The result fields show a dash until the run completes. They are in labelNotConsider,
            // so the gray below does not touch them and they keep their previous colour, red
            // included.
            TextBlockSpeedTestDownload.Text = "-";
            TextBlockSpeedTestUpload.Text = "-";
            TextBlockGalrolixDownload.Text = "-";
            TextBlockGalrolixTestUpload.Text = "-";
            SetControlForeground(Brushes.Gray);
            // Stays disabled until the cache timer ticks, which is started in RunWorkerCompleted
            // after a completed run, so a new check cannot start while results are still cached.
            BtnCheck.IsEnabled = false;
            // The previous test date no longer matches the fields, so it is hidden until
            // SetUIResultSpeedTest shows a new one.
            TextBlockTitle2.Visibility = System.Windows.Visibility.Hidden;

            UiServices.SetBusyState(true);
            _bgWorkerSpeedTest.RunWorkerAsync();
        }

        /// <summary>
        /// Recolours every TextBlock directly under GrdBody except the names in labelNotConsider. A
        /// TextBlock with no x:Name has an empty name, which is not in the list, so it is always
        /// recoloured.
        /// </summary>
        private void SetControlForeground(SolidColorBrush solidColorBrush)
        {
            IEnumerable<DependencyObject> childs = GrdBody.GetChildObjects(false);
            foreach (DependencyObject obj in childs)
            {
                TextBlock tB = obj as TextBlock;
                if (tB != null && !labelNotConsider.Contains(tB.Name.ToLower()))
                {
                    tB.Foreground = solidColorBrush;
                }
            }
        }
        
        /// <summary>
        /// Runs on the UI thread. The bool values in the result are not read here; the display
        /// comes from the managers' current results, which the test calls in DoWork leave behind.
        /// </summary>
        private void _bgWorkerSpeedTest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // The result is ignored when DoWork caught an exception and set Cancel. The user is
            // then told, and the button is enabled again instead of waiting for the cache timer.
            if (!e.Cancelled && e.Result != null && e.Result is bool[])
            {
                SetUIResultSpeedTest();
            }

            // Runs after the result fields are coloured. Those fields are excluded from this
            // reset, so their red or black survives.
            SetControlForeground(Brushes.Black);

            // Busy state is cleared before the error box, so the box is not shown under a busy
            // cursor.
            UiServices.SetBusyState(false);
            if (e.Cancelled)
            {
                BtnCheck.IsEnabled = true;
                MessageBox.Show(LocalizationManager.GetResourceText(EnKeyLocalization.WindowSpeedTest_Error.ToString()), Title);
                return;
            }
            // The button becomes usable again one whole cache period after a successful run.
            dTimerCheckerSpeedCached.Interval = new TimeSpan(0, _NumberMinuteCaching, 0);
            dTimerCheckerSpeedCached.Start();
        }
        /// <summary>
        /// Shows the results held by the two managers. Either one may be null, and then its pair of
        /// fields keeps its current text and colour. Called on load and after each successful run.
        /// </summary>
        private void SetUIResultSpeedTest()
        {
            //internet speed download and upload == TEXT COLOR RED
            InfoResultSpeedTestInternet infoResultTestSpeedInternet = KcSpeedTestManager.CurrentInfoResultSpeedTestInternet;
            if (infoResultTestSpeedInternet != null)
            {
                TextBlockSpeedTestDownload.Text = infoResultTestSpeedInternet.DownloadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                // These blocks are left out of the reset to black, so a good result sets black here.
                TextBlockSpeedTestDownload.Foreground = infoResultTestSpeedInternet.IsSpeedDownloadOk ? Brushes.Black : Brushes.Red;
                TextBlockSpeedTestUpload.Text = infoResultTestSpeedInternet.UploadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                TextBlockSpeedTestUpload.Foreground = infoResultTestSpeedInternet.IsSpeedUploadOk ? Brushes.Black : Brushes.Red;

                TextBlockTitle2.Visibility = System.Windows.Visibility.Visible;
                // The date is appended to the localized label as day/month/year with 24-hour time,
                // independent of the user's culture.
                TextBlockTitle2.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_SpeedTestExecutionDate.ToString()) + infoResultTestSpeedInternet.TestDateTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            //galrolix speed download && upload == TEXT COLOR RED  
            InfoResultSpeedTest infoResultTestSpeedGalrolix = KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix;
            if (infoResultTestSpeedGalrolix != null)
            {
                string tDL = infoResultTestSpeedGalrolix.DownloadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                // With the "0.0" format, zero prints as "0.0", which is shown as NA.
                TextBlockGalrolixDownload.Text = tDL == "0.0" ? "NA" : tDL;


                // NA is always black, even when the result is below the minimum, since a zero
                // speed is treated as no measurement.
                TextBlockGalrolixDownload.Foreground = !infoResultTestSpeedGalrolix.IsSpeedDownloadOk && tDL != "0.0" ? Brushes.Red : Brushes.Black;

                string tUL = infoResultTestSpeedGalrolix.UploadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                TextBlockGalrolixTestUpload.Text = tUL == "0.0" ? "NA" : tUL;

                TextBlockGalrolixTestUpload.Foreground = !infoResultTestSpeedGalrolix.IsSpeedUploadOk && tUL != "0.0" ? Brushes.Red : Brushes.Black;
            }
        }
        //restituisce true se la speedtest in cache è attuale rispetto all'orario min consentito
        private bool IsInfoSpeedTestCached(InfoResultSpeedTestInternet infoTestSpeedInternet)
        {
            bool result = false;

            // Only a null argument does any work, and Loaded passes null. A non-null argument
            // returns false and changes nothing.
            if (infoTestSpeedInternet == null)
            {
                // The object is passed in with its minimums set. After a true return, its speeds
                // and cache time are read from it.
                infoTestSpeedInternet = new InfoResultSpeedTestInternet();

                infoTestSpeedInternet.MIN_DOWNLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString()));
                infoTestSpeedInternet.MIN_UPLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString()));
                int cachedtime = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
                if (KcSpeedTestManager.CacheNotObsoleteInfoSpeedTest(infoTestSpeedInternet, cachedtime, AppConfigManager.FORDEV_NOENCRYPT))
                {
                    result = true;
                    TextBlockSpeedTestDownload.Text = infoTestSpeedInternet.DownloadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                    // Only the red case is set here. A good value keeps the colour the field
                    // already has.
                    if (!infoTestSpeedInternet.IsSpeedDownloadOk)
                    {
                        TextBlockSpeedTestDownload.Foreground = Brushes.Red;
                    }
                    TextBlockSpeedTestUpload.Text = infoTestSpeedInternet.UploadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                    if (!infoTestSpeedInternet.IsSpeedUploadOk)
                    {
                        TextBlockSpeedTestUpload.Foreground = Brushes.Red;
                    }

                    if (infoTestSpeedInternet.DateTimeCached != null)
                    {
                        TextBlockTitle2.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_SpeedTestExecutionDate.ToString()) + infoTestSpeedInternet.DateTimeCached.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        TextBlockTitle2.Visibility = System.Windows.Visibility.Visible;
                    }

                    // Remaining minutes of the cache. Example: a cache of 10 minutes and a result
                    // 3 min 40 s old gives 10 - 3 = 7. A result without a timestamp waits the whole
                    // cache period.
                    int execChkIn = _NumberMinuteCaching - (int)DateTime.Now.Subtract(infoTestSpeedInternet.DateTimeCached ?? DateTime.Now).TotalMinutes;
                    // Example: a cache of 10 minutes and a cached time 4 minutes old gives a
                    // 6-minute wait before the button returns.
                    dTimerCheckerSpeedCached.Interval = new TimeSpan(0, execChkIn, 0);
                    dTimerCheckerSpeedCached.Start();
                    // SetUIResultSpeedTest already ran before this call in Loaded, so storing the
                    // result does not redraw it. It only makes the result the one the timer tick
                    // later clears.
                    KcSpeedTestManager.CurrentInfoResultSpeedTestInternet = infoTestSpeedInternet;
                }

                //----galrolix infotestspeed-----------
                InfoResultSpeedTest infoTestSpeedGalrolix = new InfoResultSpeedTest("Speed Test Services Galrolix");

                infoTestSpeedGalrolix.MIN_DOWNLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString()));
                infoTestSpeedGalrolix.MIN_UPLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString()));
                // Both caches use the same period resource, so both results expire on the same
                // schedule.
                int cachedtimekleos = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
                if (KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(infoTestSpeedGalrolix, cachedtimekleos, AppConfigManager.FORDEV_NOENCRYPT))
                {

                    result = true;
                    string tDL = infoTestSpeedGalrolix.DownloadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                    TextBlockGalrolixDownload.Text = tDL == "0.0" ? "NA" : tDL;

                    if (!infoTestSpeedGalrolix.IsSpeedDownloadOk && tDL != "0.0")
                    {
                        TextBlockGalrolixDownload.Foreground = Brushes.Red;
                    }

                    string tUL = infoTestSpeedGalrolix.UploadSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                    TextBlockGalrolixTestUpload.Text = tUL == "0.0" ? "NA" : tUL;

                    if (!infoTestSpeedGalrolix.IsSpeedUploadOk && tUL != "0.0")
                    {
                        TextBlockGalrolixTestUpload.Foreground = Brushes.Red;
                    }
                    // As with the internet result, storing it here makes the tick clear it later.
                    KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix = infoTestSpeedGalrolix;
                    // The service result carries no timestamp, so when no internet cache timer runs
                    // the button waits one whole cache period.
                    if (!dTimerCheckerSpeedCached.IsEnabled)
                    {
                        dTimerCheckerSpeedCached.Interval = new TimeSpan(0, _NumberMinuteCaching, 0);
                        dTimerCheckerSpeedCached.Start();
                    }
                }
            }

            // True if either cache was fresh. Loaded then disables the button.
            return result;
        }

        #region Method thread result
        /// <summary>
        /// Runs on a worker thread and touches no controls; progress goes through ReportProgress.
        /// Each slot of the array stays false unless its test runs and returns true.
        /// </summary>
        private void _bgWorkerSpeedTest_DoWork(object sender, DoWorkEventArgs e)
        {
            App.log.Info("-----------------------------  DOWORK  START ------------------------------------");
            try
            { 
                bool[] bSpeedTest = new bool[2];
                // Step 0 is reported before the connectivity check, so the spinner shows the
                // internet step even when there is no connection.
                _bgWorkerSpeedTest.ReportProgress(0);
                if (KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
                {
                    // With no country configured, Germany is used.
                    string defaultCountry = ConfigurationManager.AppSettings["speedtestDefaultCountry"] ?? "Germany";
                    int minDown = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString()));
                    int minUp = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString()));
                    string urlConfig = ConfigurationManager.AppSettings["speedtestConfigUrl"];
                    string urlServer = ConfigurationManager.AppSettings["speedtestServerUrl"];
                    int cachedTime = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
                    bSpeedTest[0] = KcSpeedTestManager.IsMinimumSpeedTest(defaultCountry, minDown, minUp, urlConfig, urlServer, cachedTime, AppConfigManager.FORDEV_NOENCRYPT);
                }

                _bgWorkerSpeedTest.ReportProgress(1);
                // With the switch on but the web API service reported as disabled, the second slot
                // stays false. With the switch off, the second slot is forced to true.
                if (KLEOSSPEEDTEST_STATUS == true)
                {
                    if (KCWebAPIManager.IsEnabledWebAPIService(AppConfigManager.URLINFOSTATUSWAPI))
                    {
                        string urlGetKeyWebAPI = AppConfigManager.URLGETKEYWEBAPI;
                        string urlServerDownload = AppConfigManager.URLSPEEDTESTKLEOSSERVICEDOWNLOAD;
                        string urlServerUpload = AppConfigManager.URLSPEEDTESTKLEOSSERVICEUPLOAD;
                        int fileSizeDownload = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSSPEEDDOWNLOAD_SIZE.ToString()));
                        int fileSizeUpload = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSSPEEDUPLOAD_SIZE.ToString()));
                        int iTimeout = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTEST_TIMEOUT.ToString()));
                        int minDown = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString()));
                        int minUp = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString()));
                        int cachedTime = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
                        string machineName = ClientMachineInfo.GetMachineName();
                        string machineId = ClientMachineInfo.GetMachineId();
                        string forceNoEncryptKey = AppConfigManager.FORDEV_NOENCRYPT;
                        bSpeedTest[1] = KcGalrolixSpeedTestManager.IsMinimumSpeedTest(urlGetKeyWebAPI, urlServerDownload, urlServerUpload, fileSizeDownload, fileSizeUpload, iTimeout, minDown, minUp, cachedTime, machineName, machineId, forceNoEncryptKey);
                    }
                }
                else
                {
                    bSpeedTest[1] = true;
                }
                // Result is only set on success. On an exception it stays null and the completed
                // handler takes the error path.
                e.Result = bSpeedTest;

            }
            catch (Exception ex)
            {

                App.log.Error(ex);
                // Setting Cancel makes e.Cancelled true in RunWorkerCompleted, which then shows
                // the error and enables the button.
                e.Cancel = true;
            }
        }

        #endregion
        /// <summary>
        /// Called from the constructor after InitializeComponent, because the named controls must
        /// exist by then.
        /// </summary>
        void _SetTextWithLocalization()
        {
            Title = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_INTERNETSPEED.ToString());
            TextBlockTitle.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_INTERNETSPEED.ToString());
            TextBlockLabelMinimum.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSpeedTest_LabelMinimum.ToString());
            TextBlockLabelConsiderSimNote.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSpeedTest_LabelConsiderSimNote.ToString());
            BtnCheck.Content = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_BtnCheck.ToString());
        }

        /// <summary>
        /// First display of the window. It reads the switch, shows any held results and then any
        /// fresh cache, and the cached values overwrite the held ones on the same fields.
        /// </summary>
        void SpeedTest_Loaded(object sender, RoutedEventArgs e)
        {
            // The minimum labels show the service minimums (GALROLIX keys), not the internet ones.
            TextBlockMinSpeedTestDownload.Text = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString());
            TextBlockMinSpeedTestUpload.Text = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString());

            KLEOSSPEEDTEST_STATUS = KCWebAPIManager.KLEOSSPEEDTESTSWITCH_STATUS(AppConfigManager.URLINFOSTATUSWAPI);

            SetUIResultSpeedTest();
            Activate();
            // The button stays disabled when either the internet cache or the service cache is
            // still fresh.
            BtnCheck.IsEnabled = !IsInfoSpeedTestCached(null);

            // Hides the owner while this window is open. Owner must be set before Show, or this
            // throws. Closing the window makes the owner visible again.
            Owner.Visibility = Visibility.Collapsed;
        }

        void SpeedTest_Closing(object sender, CancelEventArgs e)
        {
            // Runs however the window is closed: the close button, Alt+F4 or the system menu.
            Owner.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closing this way also raises Closing, which shows the owner again.
        /// </summary>
        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void BtnCheck_OnClick(object sender, RoutedEventArgs e)
        {
            _ExecProc();
        }

        /// <summary>
        /// OverrideCursor applies to the whole application until it is cleared, so it needs the
        /// MouseLeave handler below.
        /// </summary>
        private void btn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        /// <summary>
        /// Setting null gives cursor control back to each element's own Cursor.
        /// </summary>
        private void btn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
