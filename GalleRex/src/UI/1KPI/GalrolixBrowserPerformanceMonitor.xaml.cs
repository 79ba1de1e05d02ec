/*
 * Shows a window that runs two checks on a BackgroundWorker, browser prerequisites and improvement
 * suggestions, and then shows a pass or fail mark for each. Loading the window or pressing the
 * check button calls ExecProc, which hides the results, points UiServices at this window's spinner
 * controls and starts the worker. DoWork runs the two checks in order and reports progress 0 and
 * then 1, which ProgressChanged turns into spinner text. RunWorkerCompleted then fills the result
 * grid and clears the busy state. The middle grid row, internet speed, is built from cached
 * speed-test results instead of the worker, and it is rebuilt after the speed-test dialog closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalrolixExperienceCommon.Code;
using GalleRex.Code;
using GalleRex.Properties;
using GalleRex.Resources.Utils;

namespace GalleRex.UI._1KPI
{
    public partial class GalrolixBrowserPerformanceMonitor
    {
        private const string PathImgOk = "pack://application:,,,/Resources/Images/OK.png";
        private const string PathImgKo = "pack://application:,,,/Resources/Images/KO.png";

        private readonly BackgroundWorker _worker;
        private readonly Stopwatch _processTimer = new Stopwatch();
        /// <summary>
        /// Format string for the spinner text: argument 0 is the one-based step number and argument
        /// 1 is the matching entry of _taskDescription.
        /// </summary>
        private string _spinnerText = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_CHECKINPROGRESS.ToString());

        /// <summary>
        /// Indexed by the progress value DoWork reports: 0 for prerequisites and 1 for
        /// improvements.
        /// </summary>
        private readonly string[] _taskDescription =
        {
            LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString()),
            LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString())
        };
        public GalrolixBrowserPerformanceMonitor()
        {
            InitializeComponent();

            // DoWork runs on a pool thread, while ProgressChanged and RunWorkerCompleted run on
            // the UI thread that called RunWorkerAsync. That is why only the latter two handlers
            // touch controls.
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            SetTextWithLocalization();

            Icon = App.ICON_WINDOW;

            App.log.Info(this + " - Created");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ExecProc();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs eventArgs)
        {
            App.log.Info(
                "-----------------------------  DOWORK  START ------------------------------------");

            try
            {
                // Slot 0 holds the prerequisite result and slot 1 the suggestion result.
                // RunWorkerCompleted reads them back by these positions.
                object[] arrRes = new object[2];

                _worker.ReportProgress(0);

                _worker.ReportProgress(0);
                _processTimer.Start();
                arrRes[0] = GalrolixPrerequisitesManager.IsGalrolixBrowserMinimumRequirements();
                _processTimer.Stop();
                // Integer division truncates, so 1999 ms is logged as 1 second.
                App.log.Info("GalrolixBrowserPrerequisites time: " + (_processTimer.ElapsedMilliseconds / 1000) + " seconds");
                // Reset puts the elapsed time back to zero, so the next Start measures only the
                // next check instead of adding to this one.
                _processTimer.Reset();

                _worker.ReportProgress(1);
                _processTimer.Start();
                arrRes[1] = GalrolixSuggestionsManager.IsMinimumSuggestions();
                _processTimer.Stop();
                App.log.Info("GalrolixImprovement time: " + (_processTimer.ElapsedMilliseconds / 1000) + " seconds");
                _processTimer.Reset();

                eventArgs.Result = arrRes;
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
                // Setting Cancel makes RunWorkerCompleted see Cancelled as true, so a failure in
                // either check is shown as an interruption instead of as results.
                eventArgs.Cancel = true;
            }

            App.log.Info(
                "-----------------------------  DOWORK  END ------------------------------------");
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            // For example, progress 1 formats the text with step 2 and the improvements
            // description.
            SpinnerText.Text = string.Format(_spinnerText, eventArgs.ProgressPercentage + 1, _taskDescription[eventArgs.ProgressPercentage]);
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs eventArgs)
        {
            if (eventArgs.Cancelled)
            {
                TxtNoReqSystemIsNotCompatibleWithGalrolix.Text =
                    LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_UnexpectedInterruption.ToString());
                TxtNoReqSystemIsNotCompatibleWithGalrolix.Visibility = Visibility.Visible;
                BtnNoReqClose.Visibility = Visibility.Visible;
            }

            // Cancelled is tested first because reading Result after a cancelled run throws
            // InvalidOperationException.
            if (!eventArgs.Cancelled && eventArgs.Result != null)
            {
                var arrRes = eventArgs.Result as object[];

                if (arrRes != null)
                {
                    // Row 0 holds prerequisites, row 1 the speed test and row 2 the improvements.
                    // A row is hidden by giving it zero height.
                    gridBody.RowDefinitions[0].Height = GridLength.Auto;

                    TxtLBPrerequisites.Foreground = Convert.ToBoolean(arrRes[0]) ? Brushes.Black : Brushes.Red;
                    ImgPre.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Convert.ToBoolean(arrRes[0]) ? PathImgOk : PathImgKo));

                    _SetRowSpeedTest(true);

                    // The improvements row and its detail button appear only when the suggestion
                    // check returned false.
                    gridBody.RowDefinitions[2].Height = !Convert.ToBoolean(arrRes[1]) ? GridLength.Auto : new GridLength(0);
                    btnSuggDetail.Visibility = gridBody.RowDefinitions[2].Height == GridLength.Auto ? Visibility.Visible : Visibility.Hidden;
                }

                gridBody.Visibility = Visibility.Visible;
                BtnCheck.Visibility = Visibility.Visible;
            }

            // Reached on both the cancelled path and the completed path, so the busy indicator is
            // cleared either way.
            UiServices.SetBusyState(false);
        }

        private void ExecProc()
        {
            // The UiServices spinner references are static, so every run points them back at this
            // window's controls.
            Activate();
            UiServices.SpinnerProgRing = Spinner;
            UiServices.SpinnerProgRingText = SpinnerText;
            UiServices.SpinnerProgRingTextBottom = SpinnerText2;
            UiServices.MainWindow = this;

            // The results and the check button stay hidden while the worker runs, so the button
            // cannot start a second run while one is active. RunWorkerAsync would throw on a busy
            // worker.
            gridBody.Visibility = Visibility.Hidden;
            BtnCheck.Visibility = Visibility.Hidden;
            UiServices.SetBusyState();

            _worker.RunWorkerAsync();
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.log.Info("CLOSING TOOL = " + App.TYPE_TOOL);
            Close();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            App.log.Info("CLOSING TOOL = " + App.TYPE_TOOL);
            Close();
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            ExecProc();
        }

        private void BtnPrereqDetail_OnClick(object sender, RoutedEventArgs e)
        {
            new Prerequisites(true) { Owner = this }.ShowDialog();
        }

        private void BtnSpeedTest_OnClick(object sender, RoutedEventArgs e)
        {
            new SpeedTest() { Owner = this }.ShowDialog();
            // Rebuilds the speed row from the cache the dialog may have updated. The connectivity
            // check is not repeated here.
            _SetRowSpeedTest();
        }

        private void BtnSuggDetail_OnClick(object sender, RoutedEventArgs e)
        {
            new Suggestions() { Owner = this }.ShowDialog();
        }

        private void SetTextWithLocalization()
        {
            btnPrereqDetail.Content = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());
            btnSpeedTest.Content = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());
            btnSuggDetail.Content = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());

            TxtLBPrerequisites.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString());
            TxtLBSpeedTest.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_INTERNETSPEED.ToString());
            TxtLBImprovements.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString());

            TxNoInternetConnection.Text =
                LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoInternetConnection.ToString());

            SpinnerText2.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_SpinnerText2.ToString());
            SpinnerText.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_SpinnerTextBottom.ToString());
        }

        /// <summary>
        /// If checkInternet is true and there is no connection, the row shows a no-connection note
        /// and disables the detail button, whatever the cache says. Otherwise the button is
        /// re-enabled and the mark follows the cached result: true gives the OK image, false gives
        /// the KO image and a red label, and null hides the image.
        /// </summary>
        private void _SetRowSpeedTest(bool checkInternet = false)
        {
            bool? internetOk = _GetInfoResultCacheSpeedTest();

            gridBody.RowDefinitions[1].Height = GridLength.Auto;

            if (checkInternet && !KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
            {
                TxtLBSpeedTestNoInternet.Text = "(" + LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoInternetConnection.ToString()) + ")";
                TxtLBSpeedTestNoInternet.Visibility = Visibility.Visible;

                btnSpeedTest.IsEnabled = false;
                btnSpeedTest.Background = Brushes.DarkGray;
            }
            else
            {
                TxtLBSpeedTestNoInternet.Text = string.Empty;
                TxtLBSpeedTestNoInternet.Visibility = Visibility.Hidden;

                btnSpeedTest.IsEnabled = true;
                btnSpeedTest.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#007ac3");

                if (internetOk == true)
                {
                    _setSpeedTestOK();
                }
                else
                {
                    if (internetOk == false)
                    {
                        _setSpeedTestKo();
                    }
                    else
                    {
                        _setSpeedTestNothing();
                    }
                }
            }
        }

        private void _setSpeedTestKo()
        {
            TxtLBSpeedTest.Foreground = Brushes.Red;
            ImgSpeedTest.Visibility = Visibility.Visible;
            ImgSpeedTest.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(PathImgKo));
        }

        private void _setSpeedTestOK()
        {
            TxtLBSpeedTest.Foreground = Brushes.Black;
            ImgSpeedTest.Visibility = Visibility.Visible;
            ImgSpeedTest.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(PathImgOk));
        }

        private void _setSpeedTestNothing()
        {
            TxtLBSpeedTest.Foreground = Brushes.Black;
            ImgSpeedTest.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns null when neither cache is fresh. When both are fresh, a failed service result
        /// gives false, and a passed one keeps a failed internet result.
        /// </summary>
        private bool? _GetInfoResultCacheSpeedTest()
        {
            bool? inetOk = null;

            InfoResultSpeedTestInternet info = new InfoResultSpeedTestInternet();
            // The cache age limit in minutes comes from a resource string, and int.Parse throws if
            // it is not a whole number. The minimums are set only after the cache is found fresh,
            // and before the Ok flags are read.
            int numMinutesCache = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
            if (KcSpeedTestManager.CacheNotObsoleteInfoSpeedTest(info, numMinutesCache, AppConfigManager.FORDEV_NOENCRYPT))
            {
                info.MIN_DOWNLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString()));
                info.MIN_UPLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString()));

                if (!info.IsSpeedDownloadOk || !info.IsSpeedUploadOk)
                {
                    inetOk = false;
                }
                else
                {
                    inetOk = true;
                }
            }

            // The Galrolix cache uses the same age limit in minutes, but its own download and
            // upload minimums.
            InfoResultSpeedTest infoKL = new InfoResultSpeedTest("");
            int numMinutesCacheKl = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
            if (KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(infoKL, numMinutesCacheKl, AppConfigManager.FORDEV_NOENCRYPT))
            {
                infoKL.MIN_DOWNLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString()));
                infoKL.MIN_UPLOAD = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString()));

                if (!infoKL.IsSpeedDownloadOk || !infoKL.IsSpeedUploadOk)
                {
                    inetOk = false;
                }
                else
                {
                    // A passed Galrolix test keeps a failed internet result.
                    inetOk = inetOk ?? true;
                }
            }

            return inetOk;
        }
    }
}
