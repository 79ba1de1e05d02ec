/*
 * Runs a system check window in two background stages. On load a pre-check worker tests the OS
 * base requirement, asks whether the logon and index rows should show, and reads stored user info
 * from the client config. When it completes, the window either shows an incompatibility message
 * and stops, or it sets up the credential rows and the index display and then starts the main
 * worker. The main worker runs the prerequisites, improvements and versions checks, reporting
 * progress for each step. Its completion fills the grid rows, the speed-test row from cached
 * results and the credential labels, and it may open a modal logon. The heights of grid rows 0 and
 * 1 act as shared state: later code acts only when they are Auto.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalrolixExperienceCommon.Code;
using GalleRex.Code;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Properties;
using MahApps.Metro.Controls;

namespace GalleRex
{
    /// <summary>
    /// Interaction logic for galrolixPerformanceMonitor.xaml
    /// </summary>
    public partial class GalrolixPerformanceMonitor : Window
    {
        #region properties
        /// <summary>
        /// The OK and KO images are the status icons for the prerequisites, speed-test and versions
        /// rows; each use builds a new BitmapImage from these pack URIs.
        /// </summary>
        public const string PathImgOk = "pack://application:,,,/Resources/Images/OK.png";
        public const string PathImgKo = "pack://application:,,,/Resources/Images/KO.png";
        public const string PathImgProhibition = "pack://application:,,,/Resources/Images/yellow-lock-icon.png";
        public const string PathImgSuggestions = "pack://application:,,,/Resources/Images/yellow-balloon-plus-icon.png";
        
        /// <summary>
        /// ViewLogonKei is written once by the pre-worker completion and read after every
        /// main-worker completion to decide whether to prompt for logon.
        /// </summary>
        private UISettingsPerformanceMonitor _UISettingsPerformanceMonitor = new UISettingsPerformanceMonitor();
        /// <summary>
        /// Indexed by ProgressPercentage in worker_ProgressChanged, so the order must match the
        /// ReportProgress calls in worker_DoWork: 0 prerequisites, 1 improvements, 2 versions. A
        /// progress value above 2 would throw IndexOutOfRangeException.
        /// </summary>
        private readonly string[] _taskDescription =
        {
            GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString()),
            GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString()),
            GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_KLEOSVERSIONS.ToString())
        };

        /// <summary>
        /// Used as a string.Format pattern that receives the 1-based step number and the step
        /// description from _taskDescription.
        /// </summary>
        private string _spinnerText = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_CHECKINPROGRESS.ToString());

        /// <summary>
        /// Shared by the three timed steps in worker_DoWork; each Stop is followed by Reset, so
        /// each logged time covers one step only.
        /// </summary>
        private readonly Stopwatch _processTimer = new Stopwatch();
        /// <summary>
        /// Runs once from Window_Loaded and neither reports progress nor supports cancellation; its
        /// DoWork cancels itself only through e.Cancel on an exception.
        /// </summary>
        private readonly BackgroundWorker _pre_worker;
        /// <summary>
        /// Can be started again through the check button; progress drives the spinner text during
        /// each run.
        /// </summary>
        private readonly BackgroundWorker _worker;
        #endregion

        #region constructor
        /// <summary>
        /// Every handler is attached before any RunWorkerAsync call, which happens only later from
        /// Window_Loaded or a button.
        /// </summary>
        public GalrolixPerformanceMonitor()
        {
            InitializeComponent();

            _pre_worker = new BackgroundWorker
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false
            };
            _pre_worker.DoWork += pre_worker_DoWork;
            _pre_worker.RunWorkerCompleted += pre_worker_RunWorkerCompleted;

            _worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            // Must follow InitializeComponent because it writes to named XAML elements.
            _SetTextWithLocalization();

            Icon = App.ICON_WINDOW;

            App.log.Info(this + " - Created");

            // GotMouseCapture fires when the link is pressed, so the link turns blue from the
            // first press on.
            HyperlinkChangeCredential.GotMouseCapture += HyperlinkChangeCredential_GotMouseCapture;
        }

        private void HyperlinkChangeCredential_GotMouseCapture(object sender, MouseEventArgs e)
        {
            HyperlinkChangeCredential.Foreground = Brushes.Blue;
        }
        #endregion constructor
        #region Background Workers
        // PRE WORKER COMPLETED
        private void pre_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The Cancelled test comes first because reading e.Result on a cancelled run throws
            // InvalidOperationException. On cancellation or a null result the whole block is
            // skipped and control falls through to _ExecProc, so the main checks still run.
            if ((!e.Cancelled) && (e.Result != null))
            {
                object[] result = e.Result as object[];
                if (result != null)
                {
                    // result[0] is true when the OS base requirement fails. The body stays hidden,
                    // the message and close button are shown, busy state is cleared, and the
                    // return skips _ExecProc, so the main checks never run.
                    if (((bool)result[0]))
                    {
                        grdBody.Visibility = Visibility.Hidden;
                        TxtNoReqSystemIsNotCompatibleWithGalrolix.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoOS.ToString());
                        TxtNoReqSystemIsNotCompatibleWithGalrolix.Visibility = Visibility.Visible;
                        BtnNoReqClose.Visibility = Visibility.Visible;
                        TextBlockTitle.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());
                        BtnNoReqClose.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_BtnClose.ToString());
                        UiServices.SetBusyState(false);
                        return;
                    }
                    // result[1] comes from UiServices.VisibleLogonKei on the worker thread.
                    _UISettingsPerformanceMonitor.ViewLogonKei = ((bool)result[1]);
                    if (!_UISettingsPerformanceMonitor.ViewLogonKei)
                    {
                        // Zero heights collapse the credential rows. These heights are read later:
                        // _SetKeiValueUI acts only when row 1 is Auto, and the main-worker
                        // completion refreshes the change-credential link only when row 0 is Auto.
                        grdBody.RowDefinitions[0].Height = new GridLength(0);
                        TextBlockHyperLinkChangeCredential.Visibility = Visibility.Hidden;
                        grdBody.RowDefinitions[1].Height = new GridLength(0);
                        TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        grdBody.RowDefinitions[0].Height = GridLength.Auto;
                        grdBody.RowDefinitions[1].Height = GridLength.Auto;
                    }

                    // result[2] is filled only when ClientInfo.CurrentInfoGalrolix was null during
                    // DoWork; otherwise it stays null, the cast yields null and ClientInfo is left
                    // untouched.
                    GalleRex.Code.InfoGalrolix infoGalrolix = result[2] as GalleRex.Code.InfoGalrolix;
                    // Both Office and UserName must be non-empty before the stored info is copied
                    // into ClientInfo.
                    if (infoGalrolix != null && !string.IsNullOrEmpty(infoGalrolix.Office)
                        && !string.IsNullOrEmpty(infoGalrolix.UserName))
                    {
                        ClientInfo.CurrentInfoGalrolix = infoGalrolix;
                        ClientInfo.CurrentGalrolixOffice = infoGalrolix.Office;
                        ClientInfo.CurrentGalrolixUserName = infoGalrolix.UserName;
                        // Runs after the row heights above are set, so the row-1 check inside
                        // _SetKeiValueUI sees this run's layout.
                        _SetKeiValueUI(infoGalrolix.InfoKeiValue.KeiValue);
                    }
                }
            }
            // Reached on the normal path and on cancellation or a null result; only the OS failure
            // branch returns before it.
            _ExecProc();

        }
        // PRE WORK
        private void pre_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            // Runs on a thread-pool thread and touches no controls; it only fills an array: [0] OS
            // check failed, [1] logon rows visible, [2] stored info or null.
            App.log.Info("-----------------------------  PRE - DOWORK  START ------------------------------------");
            try
            {
                var result = new object[3];
                GalrolixRequisiteInfoOperatingSystem resultInfoOs = GalrolixPrerequisitesManager.GetInfoOs();
                // Negated so that true means the system does not meet the base requirement.
                result[0] = !resultInfoOs.IsRespected_WinBase();
                result[1] = UiServices.VisibleLogonKei();
                if (ClientInfo.CurrentInfoGalrolix == null)
                {
                    result[2] = ClientMachineGalrolixInfo.GetInfoGalrolixFromClientConfigXML();
                }
                e.Result = result;
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
                // Setting e.Cancel makes the completion handler see Cancelled, which skips the
                // result handling but still starts the main check.
                e.Cancel = true;
            }
            App.log.Info("----------------------------- PRE - DOWORK  END ------------------------------------");
        }


        /// <summary>
        /// Fills every static label from the localization resources. The four details buttons share
        /// one localized label.
        /// </summary>
        private void _SetTextWithLocalization()
        {
            this.Title = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());
            this.TextBlockTitle.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());
            this.lbETOffice.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_Office.ToString());
            this.lbETUserName.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_UserName.ToString()) ;

            var runHyperlink = new Run(GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.LinkChangeCredentials.ToString()));
            // Inlines are cleared before the Run is added, so the hyperlink holds exactly one text
            // run instead of appending to the XAML text.
            HyperlinkChangeCredential.Inlines.Clear();
            HyperlinkChangeCredential.Inlines.Add(runHyperlink);

            BtnCheck.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_CheckAgain.ToString());

            btnPrereqDetail.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());
            btnGalrolixVersionsDetails.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());
            btnSpeedTest.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());
            btnSuggDetail.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Details.ToString());

            TxtLbGalleRex.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_KEI.ToString());
            TxtLBPrerequisites.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString());
            TxtLBSpeedTest.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_INTERNETSPEED.ToString());
            TxtLBImprovements.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString());
            TxNoInternetConnection.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoInternetConnection.ToString());
            SpinnerText2.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_SpinnerText2.ToString());
            SpinnerText.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_SpinnerTextBottom.ToString());

            var runHyperlinkInsertCredentials = new Run(GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_Title.ToString()));
            HyperlinkInsertCredentials.Inlines.Clear();
            HyperlinkInsertCredentials.Inlines.Add(runHyperlinkInsertCredentials);
        }

        /// <summary>
        /// Shows the index only when row 1 is Auto, meaning the credential rows are visible. A
        /// value of 0 or more is shown as bars plus the number; negative values are codes: -1 gives
        /// a wrong-credentials or user-data message depending on CurrentCredentialFromXML, -2 a
        /// machine-data message, and -500 collapses the credential rows.
        /// </summary>
        private void _SetKeiValueUI(int keiValue)
        {
            if (grdBody.RowDefinitions[1].Height == GridLength.Auto)
            {
                TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                if (keiValue > -1)
                {
                    #region KeiValue > -1

                    progressItemsControl1.Visibility = Visibility.Visible;
                    progressItemsControl1.SetItemSource();
                    // For example, keiValue 7 sets Value to 70.
                    progressItemsControl1.Value = keiValue * 10; //multiple by 10 because the number of horizontal bars is 10
                    TxValueKei.Text = keiValue.ToString();
                    TxValueKei.FontWeight = FontWeights.Normal;
                    TxValueKei.Background = Brushes.Transparent;

                    #endregion KeiValue > -1
                }
                else
                {
                    #region KeiValue <= -1

                    progressItemsControl1.Visibility = Visibility.Collapsed; //collapsed, to have space in the cell
                    // Cleared first, so a negative value that matches no branch below, such as -3,
                    // leaves an empty bold field.
                    TxValueKei.Text = string.Empty;
                    TxValueKei.Background = Brushes.White;
                    TxValueKei.FontWeight = FontWeights.Bold;
                    TxValueKei.Visibility = Visibility.Visible;
                    TxValueKei.FontSize = 13;

                    if ((keiValue == -1) && (!ClientInfo.CurrentCredentialFromXML))
                    {
                        TxValueKei.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_WrongCredentials.ToString());
                    }
                    else if ((keiValue == -1) && (ClientInfo.CurrentCredentialFromXML))
                    {
                        TxValueKei.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_DataUnavailable_User.ToString());
                    }
                    else if (keiValue == -2)
                    {
                        TxValueKei.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_DataUnavailable_Machine.ToString());
                    }
                    else if (keiValue == -500)
                    {
                        // Once rows 0 and 1 are zero, later calls to this method do nothing,
                        // because only the pre-worker completion sets row 1 back to Auto.
                        grdBody.RowDefinitions[0].Height = new GridLength(0);
                        TextBlockHyperLinkChangeCredential.Visibility = Visibility.Hidden;
                        grdBody.RowDefinitions[1].Height = new GridLength(0);
                    }

                    #endregion
                }
            }
        }

        #region WORKER METHODS
        // WORK COMPLETED
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run shows the interruption message and close button; grdBody stays
            // hidden because it is re-shown only in the non-cancelled branch below. Busy state is
            // still cleared and the logon prompt can still appear.
            if (e.Cancelled)
            {
                TxtNoReqSystemIsNotCompatibleWithGalrolix.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_UnexpectedInterruption.ToString());
                TxtNoReqSystemIsNotCompatibleWithGalrolix.Visibility = Visibility.Visible;
                BtnNoReqClose.Visibility = Visibility.Visible;
            }

            // Short-circuit order again avoids reading Result on a cancelled run.
            if ((!e.Cancelled) && (e.Result != null))
            {
                object[] result = e.Result as object[];
                if (result != null)
                {
                    // Uses the slots filled by worker_DoWork: [1] prerequisites met, [3]
                    // suggestions result, [4] versions result.
                    grdBody.RowDefinitions[2].Height = GridLength.Auto;
                    TxtLBPrerequisites.Foreground = Convert.ToBoolean(result[1]) ? Brushes.Black : Brushes.Red;
                    ImgPre.Source = new BitmapImage(new Uri(Convert.ToBoolean(result[1]) ? PathImgOk : PathImgKo));
                    _SetRowSpeedTest();
                    // The improvements row collapses when result[3] is true. The details button
                    // visibility is then read back from that same height, so the two always agree.
                    grdBody.RowDefinitions[4].Height = (Convert.ToBoolean(result[3])) ? new GridLength(0) : GridLength.Auto;
                    btnSuggDetail.Visibility = (grdBody.RowDefinitions[4].Height == GridLength.Auto) ? Visibility.Visible : Visibility.Hidden;
                    grdBody.RowDefinitions[5].Height = GridLength.Auto;
                    btnGalrolixVersionsDetails.Visibility = Visibility.Hidden;

                    // Three branches. If result[4] is true, the first listed version is shown as
                    // installed. Otherwise, more than one listed version gives a message with a
                    // details button, and a product that is not installed gives a red KO line.
                    // When none match, the label keeps its previous text.
                    if (Convert.ToBoolean(result[4]))
                    {
                        // Indexing [0] requires the version list to be non-empty whenever
                        // result[4] is true.
                        GalrolixVersions galrolixVersion = GalrolixVersionsManager.GetListGalrolixVersions()[0];
                        TxtLBGalrolixVersions.Text = galrolixVersion.ProductName + " " + galrolixVersion.Country + " " + galrolixVersion.Version + " " +
                                                  GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Installed.ToString());
                        ImgGalrolixInstalled.Visibility = Visibility.Visible;
                        ImgGalrolixInstalled.Source = new BitmapImage(new Uri(PathImgOk));
                    }
                    else if (!Convert.ToBoolean(result[4]) && GalrolixVersionsManager.GetListGalrolixVersions().Count > 1)
                    {
                        TxtLBGalrolixVersions.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_GalrolixInstalledVersions.ToString());
                        btnGalrolixVersionsDetails.Visibility = Visibility.Visible;
                        ImgGalrolixInstalled.Visibility = Visibility.Hidden;
                    }
                    else if (!Convert.ToBoolean(result[4]) && !ClientMachineGalrolixInfo.IsGalrolixInstalled())
                    {
                        TxtLBGalrolixVersions.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_GalrolixNotInstalled.ToString());
                        TxtLBGalrolixVersions.Foreground = Brushes.Red;
                        ImgGalrolixInstalled.Visibility = Visibility.Visible;
                        ImgGalrolixInstalled.Source = new BitmapImage(new Uri(PathImgKo));
                    }
                }

                // Re-shows the body and check button that _ExecProc hid before starting the
                // worker.
                grdBody.Visibility = Visibility.Visible;
                BtnCheck.Visibility = Visibility.Visible;

                // When not authenticated, the user and office labels are blanked and collapsed.
                // HyperlinkChangeCredential_OnClick later relies on this blank text to tell
                // whether any credentials are shown.
                if (!ClientInfo.IsAuthenticated())
                {
                    TextBlockUserName.Text = string.Empty;
                    TextBlockOffice.Text = string.Empty;

                    TextBlockUserName.Visibility = Visibility.Collapsed;
                    TextBlockOffice.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TextBlockUserName.Text = ClientInfo.CurrentGalrolixUserName;
                    TextBlockOffice.Text = ClientInfo.CurrentGalrolixOffice;

                    TextBlockUserName.Visibility = Visibility.Visible;
                    TextBlockOffice.Visibility = Visibility.Visible;
                }
                // The link is hidden when IsMaxWrongAttemptGetKeiAchieved returns true for the
                // attempt window and the maximum count read from resources.
                if (grdBody.RowDefinitions[0].Height == GridLength.Auto)
                {
                    int incorrectAttemptNumberMinutes = Convert.ToInt32(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.INCORRECTATTEMPTNUMBERMINUTES.ToString()));
                    int maxNumberIncorrectAttempt = Convert.ToInt32(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.MAXNUMBERINCORRECTATTEMPT.ToString()));
                    TextBlockHyperLinkChangeCredential.Visibility = ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(AppConfigManager.FORDEV_NOENCRYPT, incorrectAttemptNumberMinutes, maxNumberIncorrectAttempt) ? Visibility.Hidden : Visibility.Visible;
                }
            }
            // Cleared before the modal LogOn below, which blocks here until the dialog closes.
            UiServices.SetBusyState(false);
            // Prompts only when nobody is authenticated and the pre-worker enabled the logon rows.
            if (!ClientInfo.IsAuthenticated() && _UISettingsPerformanceMonitor.ViewLogonKei)
            {
                grdCredential.Visibility = Visibility.Hidden;
                var login = new LogOn() { Owner = this };
                login.ShowDialog();
                login.Activate();
                // A true DialogResult shows the new credentials and recomputes the index. A false
                // or missing result leaves the insert-credentials prompt visible.
                if (login.DialogResult.HasValue)
                {
                    if (login.DialogResult.Value)
                    {
                        grdCredential.Visibility = Visibility.Visible;

                        TextBlockUserName.Text = ClientInfo.CurrentGalrolixUserName;
                        TextBlockOffice.Text = ClientInfo.CurrentGalrolixOffice;

                        TextBlockUserName.Visibility = Visibility.Visible;
                        TextBlockOffice.Visibility = Visibility.Visible;

                        UpdateKeiUIFromLogon();

                        TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TextBlockInsertCredentials.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    TextBlockInsertCredentials.Visibility = Visibility.Visible;
                }
            }
            // Called directly with null arguments on every completion, including cancelled runs,
            // to refresh the system version control.
            UcSystemVersion.UCSystemVersion_Loaded(null, null);
        }

        /// <summary>
        /// The row is always made visible. With checkInternet true and no connection, the method
        /// shows the message, disables the button and returns, so the cached result is not applied.
        /// Otherwise a true cache result shows OK, false shows KO and null hides the icon. Callers
        /// pass false after the speed-test dialog to skip the connectivity probe.
        /// </summary>
        private void _SetRowSpeedTest(bool checkInternet=true)
        {
            // Read before the connectivity check, so it is computed even when the early return
            // discards it.
            bool? resCache = _GetInfoResultCacheSpeedTest();
            grdBody.RowDefinitions[3].Height = GridLength.Auto;
            if (checkInternet && !KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
            {
                TxtLBSpeedTestNoInternet.Text = "(" + GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoInternetConnection.ToString()) + ")";
                TxtLBSpeedTestNoInternet.Visibility = Visibility.Visible;
                btnSpeedTest.IsEnabled = false;
                btnSpeedTest.Background = Brushes.DarkGray;
                return;
            }
            TxtLBSpeedTestNoInternet.Text = string.Empty;
            TxtLBSpeedTestNoInternet.Visibility = Visibility.Hidden;
            btnSpeedTest.IsEnabled = true;
            // Re-enables and restyles the button in case an earlier pass without internet disabled
            // it.
            btnSpeedTest.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#007ac3");
            if (resCache != null)
            {
                if (resCache.Value)
                { 
                    _setSpeedTestOK();
                }
                else
                { 
                    _setSpeedTestKo();
                }
            }
            else //Last result null (not tested yet)
            {
                _setSpeedTestNothing();
            }
        }

        /// <summary>
        /// The three helpers below cover the three cached outcomes: failed (red text, KO icon),
        /// passed (black text, OK icon) and untested (black text, no icon).
        /// </summary>
        private void _setSpeedTestKo()
        {
            TxtLBSpeedTest.Foreground = Brushes.Red;
            ImgSpeedTest.Visibility = Visibility.Visible;
            ImgSpeedTest.Source = new BitmapImage(new Uri(PathImgKo));
        }
        private void _setSpeedTestOK()
        { 
            TxtLBSpeedTest.Foreground = Brushes.Black;
            ImgSpeedTest.Visibility = Visibility.Visible;
            ImgSpeedTest.Source = new BitmapImage(new Uri(PathImgOk));
        }
        private void _setSpeedTestNothing()
        {
            TxtLBSpeedTest.Foreground = Brushes.Black;
            ImgSpeedTest.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on the UI thread. For example, ProgressPercentage 1 formats step number 2 with
        /// _taskDescription[1], the improvements label.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SpinnerText.Text = string.Format(_spinnerText, (e.ProgressPercentage + 1), _taskDescription[e.ProgressPercentage]);
        }

        /// <summary>
        /// Combines two cached tests into one tri-state result. The internet test is used only if
        /// its cache is fresh, and the Galrolix test then overrides it: a fresh failure always
        /// gives false. Examples: stale internet cache and Galrolix passed gives true; internet
        /// passed and Galrolix failed gives false.
        /// </summary>
        private bool? _GetInfoResultCacheSpeedTest()
        {
            bool? isResultOK = null;
            var infoResultSpeedTest = new InfoResultSpeedTestInternet();
            int numberMinutesCacheSpeedTest = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
            // The minimum thresholds are assigned only after the freshness check succeeds, and the
            // OK flags are read after that.
            if (KcSpeedTestManager.CacheNotObsoleteInfoSpeedTest(infoResultSpeedTest, numberMinutesCacheSpeedTest, AppConfigManager.FORDEV_NOENCRYPT))
            {
                // int.Parse throws if a resource string is missing or not a number.
                infoResultSpeedTest.MIN_DOWNLOAD = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString()));
                infoResultSpeedTest.MIN_UPLOAD = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString()));
                if (!infoResultSpeedTest.IsSpeedDownloadOk || !infoResultSpeedTest.IsSpeedUploadOk)
                {
                    isResultOK = false;
                }
                else
                {
                    isResultOK = true;
                }

            }

            // When both caches are fresh, a passed Galrolix test keeps a failed internet result.
            // null means neither cache is fresh and nothing has been tested.
            var infoResultSpeedTestGalrolix = new InfoResultSpeedTest("");
            // Both caches are judged against the same NUMBERMINUTESCACHESPEEDTEST window.
            int numberMinutesCacheSpeedTestGalrolix = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));
            if (KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(infoResultSpeedTestGalrolix, numberMinutesCacheSpeedTestGalrolix, AppConfigManager.FORDEV_NOENCRYPT))
            {
                // The Galrolix test uses its own threshold keys, separate from the internet
                // test's.
                infoResultSpeedTestGalrolix.MIN_DOWNLOAD = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString()));
                infoResultSpeedTestGalrolix.MIN_UPLOAD = int.Parse(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString()));
                if (!infoResultSpeedTestGalrolix.IsSpeedDownloadOk || !infoResultSpeedTestGalrolix.IsSpeedUploadOk)
                {
                    isResultOK = false;
                }
                else
                {
                    isResultOK = isResultOK ?? true;
                }

            }
            return isResultOK;
        }
        #endregion WORKER METHODS

        //WOKER WORK
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread. Before each step it reports progress, so the spinner
            // text names the step about to run. Only slots 1, 3 and 4 of the result array are
            // filled.
            App.log.Info("-----------------------------  DOWORK  START ------------------------------------");
            try //some functions may be generating Exceptions
            {
                var result = new object[5];
                _worker.ReportProgress(0);  //required to show text while preloading
                _worker.ReportProgress(0);  //required to show text while loading
                // ElapsedMilliseconds / 1000 is integer division, so a step of 2999 ms logs as 2
                // seconds.
                _processTimer.Start();
                result[1] = GalrolixPrerequisitesManager.IsMinimumRequirements();
                _processTimer.Stop();
                App.log.Info("GalrolixPrerequisites time: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
                _processTimer.Reset();
                // Progress 1 announces the improvements step before it starts.
                _worker.ReportProgress(1);
                _processTimer.Start();
                result[3] = GalrolixSuggestionsManager.IsMinimumSuggestions();
                _processTimer.Stop();
                App.log.Info("GalrolixImprovement time: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
                _processTimer.Reset();
                // Progress 2 announces the versions step; it is the last valid index into
                // _taskDescription.
                _worker.ReportProgress(2);
                _processTimer.Start();
                result[4] = GalrolixVersionsManager.IsOneGalrolixVersion();
                _processTimer.Stop();
                App.log.Info("GalrolixVersion time: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
                _processTimer.Reset();

                e.Result = result;
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
                // Any exception in a step abandons the whole result, and the completion handler
                // shows the interruption message.
                e.Cancel = true;
            }
            App.log.Info("-----------------------------  DOWORK  END ------------------------------------");
        }
        #endregion Background Workers

        #region buttons manager

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.log.Info("CLOSING TOOL = " + App.TYPE_TOOL);
            Close();
        }

        /// <summary>
        /// Re-runs only the main checks, not the pre-check. BtnCheck is hidden while a run is in
        /// progress, which keeps RunWorkerAsync from being called on a busy worker, where it would
        /// throw.
        /// </summary>
        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            _ExecProc();
        }


        /// <summary>
        /// Registers this window's spinner controls with the static UiServices before turning busy
        /// state on, so SetBusyState drives these controls.
        /// </summary>
        private void _ExecPre_Proc()
        {
            UiServices.SpinnerProgRing = Spinner;
            UiServices.SpinnerProgRingText = SpinnerText;
            UiServices.SpinnerProgRingTextBottom = SpinnerText2;
            UiServices.MainWindow = this;
            grdBody.Visibility = Visibility.Hidden;
            BtnCheck.Visibility = Visibility.Hidden;
            UiServices.SetBusyState(true);

            _pre_worker.RunWorkerAsync();
        }
        /// <summary>
        /// Same setup as _ExecPre_Proc, plus Activate to bring the window forward, since it is also
        /// called from the pre-worker completion.
        /// </summary>
        private void _ExecProc()
        {
            Activate();
            UiServices.SpinnerProgRing = Spinner;
            UiServices.SpinnerProgRingText = SpinnerText;
            UiServices.SpinnerProgRingTextBottom = SpinnerText2;
            UiServices.MainWindow = this;
            grdBody.Visibility = Visibility.Hidden;
            BtnCheck.Visibility = Visibility.Hidden;
            UiServices.SetBusyState(true);

            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Starting point of the chain: pre-worker, then its completion, then the main worker.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _ExecPre_Proc();
        }
       

        #region details windows
        private void BtnSuggDetail_OnClick(object sender, RoutedEventArgs e)
        {
            _showDetailsSuggestions();
        }

        private void BtnVersionsDetail_OnClick(object sender, RoutedEventArgs e)
        {
            _showDetailsVersions();
        }
        private void _showDetailsVersions()
        {
            // Each details window is modal and owned by this window, so it blocks here until it
            // closes.
            var versionsWindow = new Versions();
            versionsWindow.Owner = this;
            versionsWindow.ShowDialog();

        }

        private void _showDetailsSuggestions()
        {
            var suggestionsWindow = new Suggestions();
            suggestionsWindow.Owner = this;
            suggestionsWindow.ShowDialog();
        }

        private void BtnPrereqDetail_OnClick(object sender, RoutedEventArgs e)
        {
            _showDetailsPrerequisites();
        }

        private void _showDetailsPrerequisites()
        {
            var prerequisitesWindow = new Prerequisites();
            prerequisitesWindow.Owner = this;
            prerequisitesWindow.ShowDialog();
        }

        private void progressItemsControl1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the index bars opens the experience index window modally.
            new ExperienceIndex { Owner = this }.ShowDialog();
        }
        #endregion


        private void btn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole app, so every enter must be matched by a leave
            // that clears it.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void btn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Setting null removes the app-wide override so element cursors apply again.
            Mouse.OverrideCursor = null;
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            App.log.Info("CLOSING TOOL = " + App.TYPE_TOOL);
            Close();
        }


        /// <summary>
        /// Runs the same LogOn flow as the main-worker completion, and also hides the link once the
        /// wrong-attempt limit is reached. On a false or missing result, the insert-credentials
        /// prompt shows only when both the user and office labels are empty; otherwise the
        /// credentials already shown stay visible.
        /// </summary>
        private void HyperlinkChangeCredential_OnClick(object sender, RoutedEventArgs e)
        {
            var login = new LogOn() { Owner = this };
            login.ShowDialog();
            login.Activate();
            if (login.DialogResult.HasValue)
            {
                if (login.DialogResult.Value)
                {
                    grdCredential.Visibility = Visibility.Visible;

                    TextBlockUserName.Text = ClientInfo.CurrentGalrolixUserName;
                    TextBlockOffice.Text = ClientInfo.CurrentGalrolixOffice;

                    TextBlockUserName.Visibility = Visibility.Visible;
                    TextBlockOffice.Visibility = Visibility.Visible;

                    UpdateKeiUIFromLogon();

                    TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                    // Resource strings go through Convert.ToInt32, as in
                    // worker_RunWorkerCompleted, giving the attempt window and the maximum count.
                    int incorrectAttemptNumberMinutes = Convert.ToInt32(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.INCORRECTATTEMPTNUMBERMINUTES.ToString()));
                    int maxNumberIncorrectAttempt = Convert.ToInt32(GalleRex.Properties.Resources.ResourceManager.GetString(EnKeyResource.MAXNUMBERINCORRECTATTEMPT.ToString()));
                    if (ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(AppConfigManager.FORDEV_NOENCRYPT, incorrectAttemptNumberMinutes, maxNumberIncorrectAttempt))
                    {
                        TextBlockHyperLinkChangeCredential.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // Relies on the labels being blanked whenever no user is authenticated, so
                    // empty text means no credentials are shown.
                    if (string.IsNullOrEmpty(TextBlockUserName.Text) && string.IsNullOrEmpty(TextBlockOffice.Text))
                    {
                        TextBlockInsertCredentials.Visibility = Visibility.Visible;
                        grdCredential.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                        grdCredential.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(TextBlockUserName.Text) && string.IsNullOrEmpty(TextBlockOffice.Text))
                {
                    TextBlockInsertCredentials.Visibility = Visibility.Visible;
                    grdCredential.Visibility = Visibility.Hidden;
                }
                else
                {
                    TextBlockInsertCredentials.Visibility = Visibility.Hidden;
                    grdCredential.Visibility = Visibility.Visible;
                }
            }
        }

        private void UpdateKeiUIFromLogon()
        {
            // Recomputes the index from the ClientInfo values set by the logon dialog.
            // _SetKeiValueUI ignores the result if row 1 has been collapsed.
            int keiValue = GalleRexCalculator.GetIndex(
                ClientInfo.CurrentGalrolixCountryCode,
                ClientInfo.CurrentGalrolixOffice,
                ClientInfo.CurrentGalrolixUserName,
                ClientInfo.CurrentMachineId);
            _SetKeiValueUI(keiValue);
        }

        private void BtnSpeedTest_OnClick(object sender, RoutedEventArgs e)
        {
            _showDetailsSpeedTest();
        }
        private void _showDetailsSpeedTest()
        {
            // After the dialog closes, the row is refreshed from the cache without a second
            // connectivity probe.
            var speedTestWindow = new SpeedTest();
            speedTestWindow.Owner = this;
            speedTestWindow.ShowDialog();
            _SetRowSpeedTest(false);
        }
        #endregion buttons manager
    }
}
