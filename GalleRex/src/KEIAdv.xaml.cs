/*
 * Drives a window that first builds a diagnostic zip archive in the background as soon as it
 * loads, then asks for a five-digit numeric token and, on a second background worker, checks that
 * token and uploads the archive. The two workers run in order: _worker writes the archive path
 * into _fileNameGenerated, and _workerSender later reads it from there. Keyboard, mouse and focus
 * handlers make the token box act like a hint field, with a localized placeholder that cannot be
 * edited and only digits accepted. Each completed handler clears the busy state and picks the
 * final layout: the token form, a success label, or a red message with a link to the archive or
 * log folder.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Linq;
using log4net;
using GalrolixExperienceCommon.Code;
using GalleRex.Code;
using GalleRex.Resources.Utils;
using GalleRex.Properties;
using System.IO;
using System.Windows.Media;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace GalleRex
{
    public partial class KEIAdv : Window
    {

        /// <summary>
        /// Builds the archive. It reports progress to worker_ProgressChanged, and ReportManager and
        /// KCZIPDataArchive also hold a reference to it.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Checks the token and uploads the archive. It takes the token text as its argument and
        /// returns a bool pair, or nothing.
        /// </summary>
        private BackgroundWorker _workerSender;

        /// <summary>
        /// Localized text shown in TxToken when the field is empty. The handlers compare Text
        /// against it to tell the placeholder from real input, so a typed value equal to it would
        /// be treated as empty.
        /// </summary>
        private string _PLACEHOLDER = LocalizationManager.GetResourceText(EnKeyLocalization.Token.ToString());
        /// <summary>
        /// The pattern is unanchored, so IsMatch is true for any text holding at least one digit,
        /// e.g. "a1" matches and "ab" does not.
        /// </summary>
        private static readonly Regex _REGEXNumber = new Regex("[0-9]+");
        /// <summary>
        /// Caret-moving and deleting keys that are blocked while the placeholder is shown, so the
        /// hint text cannot be edited or partly erased.
        /// </summary>
        private static readonly Key[] _KEYNOTWANTED = new Key[] { Key.Right, Key.Left, Key.Up, Key.Down, Key.Back, Key.End, Key.Delete };
        /// <summary>
        /// Full path of the zip. worker_DoWork sets it, either to a cached archive or to a new one,
        /// and worker_DoWorkSender reads it to upload the file.
        /// </summary>
        private String _fileNameGenerated = string.Empty;
        
        /// <summary>
        /// Wires both workers, hands the spinner controls and this window to UiServices, and hides
        /// the token form until an archive exists. Nothing starts running until the Loaded event
        /// fires.
        /// </summary>
        public KEIAdv(bool includeOfficeAnalisys)
        {

            InitializeComponent();
            _worker = new BackgroundWorker() { WorkerReportsProgress = true };
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += this.worker_DoWork;
            _worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;

            _workerSender = new BackgroundWorker() { WorkerReportsProgress = false };
            _workerSender.DoWork += this.worker_DoWorkSender;
            _workerSender.RunWorkerCompleted += this.worker_RunWorkerSenderCompleted;

            // These are static assignments, so UiServices.SetBusyState and any other code using
            // UiServices act on this window's spinner.
            UiServices.SpinnerProgRing = Spinner;
            UiServices.SpinnerProgRingText = SpinnerText;
            UiServices.SpinnerProgRingTextBottom = SpinnerTextBottom;
            UiServices.MainWindow = this;

            // The send button starts disabled. TxToken_PreviewKeyUp enables it only once a valid
            // five-digit token has been typed.
            BtnSend.Visibility = Visibility.Hidden;
            BtnSend.MouseEnter += Eh_MouseEnter;
            BtnSend.MouseLeave += Eh_MouseLeave;
            TxToken.Visibility = Visibility.Hidden;
            LbSendedOk.Visibility = Visibility.Hidden;
            BtnSend.IsEnabled = false;
            TxToken.Text = _PLACEHOLDER;
            TxToken.LostFocus += TxTokenOnLostFocus;
            TxToken.PreviewKeyDown += TxToken_PreviewKeyDown;
            TxToken.PreviewKeyUp += TxToken_PreviewKeyUp;
            TxToken.PreviewTextInput += TxToken_PreviewTextInput;
            TxToken.PreviewMouseLeftButtonDown += TxToken_PreviewMouseLeftButtonDown;
            TxToken.PreviewMouseRightButtonDown += TxToken_PreviewMouseRightButtonDown;
            TxToken.MouseRightButtonDown += TxToken_MouseRightButtonDown;
            TxToken.MouseRightButtonUp += TxToken_MouseRightButtonUp;
            // With no context menu, pasting is only possible through the keyboard command path.
            TxToken.ContextMenu = null;

            ReportManager.INCLUDEOFFICEANALISYS = includeOfficeAnalisys;
            ReportManager.RUNASADMINISTRATOR = ClientMachineInfo.IsAdministrator();
            ReportManager.SwitchONSpeedTestGalrolix = KCWebAPIManager.KLEOSSPEEDTESTSWITCH_STATUS(AppConfigManager.URLINFOSTATUSWAPI);
            // Internet speed testing is switched on only when the FORDEV_WITHOUT_SPEEDTEST setting
            // is null.
            ReportManager.SwitchONSpeedTestInternet = AppConfigManager.FORDEV_WITHOUT_SPEEDTEST == null;

            // Sharing _worker lets code in these classes report progress that reaches
            // worker_ProgressChanged.
            ReportManager._BackgroundWorker = _worker;
            KCZIPDataArchive._BackgroundWorker= _worker;

            _SetTextWithLocalization();
            this.Icon = App.ICON_WINDOW; // Application Logo

            // Archive creation is deferred to Loaded, so the spinner controls exist before
            // SetBusyState(true) and the worker run.
            Loaded += KEIAdv_Loaded;
        }

        /*
         * Get from Dictionary Localization's Value from a Key
         */
        private void _SetTextWithLocalization() {

            // The window caption and the in-window title use the same localization key.
            this.Title                              = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            TextBlockTitle.Text                     = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            BtnSend.Content                         = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_BtnCheck.ToString());
            LbIntro.Content                         = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_LbIntro.ToString());
            SpinnerTextBottom.Text                  = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_SpinnerTextBottom.ToString());
            SpinnerText2.Text                       = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_SpinnerText2.ToString());
            TextBlockDescriptionOtp_TextBlock.Text  = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_DescriptionProcessOTP.ToString());
        }

        private void KEIAdv_Loaded(object sender, RoutedEventArgs e)
        {
            // This is the only place _worker is started, so the archive is built once each time
            // the window loads.
            _ExeCreateArchiveZip();
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
            // Runs on the UI thread. A report of 100, as sent on a cache hit, shows "100%".
            SpinnerText.Text = e.ProgressPercentage.ToString() + "%";
        }

        #region Event TxToken
        /// <summary>
        /// This handler and the three that follow share one body. While the placeholder is shown,
        /// they swallow the click and pin the caret at index 0, so the hint cannot be selected or
        /// split.
        /// </summary>
        private void TxToken_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {

            if (((TextBox)sender).Text.Equals(this._PLACEHOLDER))
            {
                e.Handled = true;
                TxToken.CaretIndex = 0;
            }
        }

        private void TxToken_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (((TextBox)sender).Text.Equals(this._PLACEHOLDER))
            {
                e.Handled = true;
                TxToken.CaretIndex = 0;
            }
        }

        private void TxToken_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (((TextBox)sender).Text.Equals(this._PLACEHOLDER))
            {
                e.Handled = true;
                TxToken.CaretIndex = 0;
            }
        }

        private void TxToken_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (((TextBox)sender).Text.Equals(this._PLACEHOLDER))
            {
                e.Handled = true;
                TxToken.CaretIndex = 0;
            }
        }

        /// <summary>
        /// Cancels a paste unless the whole clipboard text parses as an int. For example, "12345"
        /// is pasted, while "12a45" and "" are not.
        /// </summary>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            int textIntValue;

            if (e.Command == ApplicationCommands.Paste && !int.TryParse(Clipboard.GetText(), out textIntValue))
            {
                e.Handled = true;
            }
        }

        private void TxToken_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // By operator precedence this reads (placeholder and blocked key) or Space, so Space
            // is blocked at all times, even once real digits are typed.
            if (((TextBox)sender).Text.Equals(this._PLACEHOLDER) && _IsKeyNotWantedWithPlaceholder(e)
                || e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }

        private void ClickButtonSend()
        {
            // Raises the button's Click through its automation Invoke pattern, so Return runs the
            // same BtnSend_Click path as a mouse click.
            ButtonAutomationPeer peer = new ButtonAutomationPeer(this.BtnSend);
            IInvokeProvider button = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;

            if (button != null)
            {
                button.Invoke();
            }
        }

        private void TxToken_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input event whose text has no digit. Since typed input usually arrives
            // one character at a time, this in effect lets only digits in.
            if (!_REGEXNumber.IsMatch(e.Text) || string.IsNullOrWhiteSpace(e.Text))
            {
                e.Handled = true;
                return;
            }

            // The first accepted digit clears the placeholder and switches the text from the gray
            // hint color to black before the digit is inserted.
            if (this.TxToken.Text.Equals(this._PLACEHOLDER))
            {
                this.TxToken.Text = string.Empty;
                this.TxToken.Foreground = Brushes.Black;
            }
        }

        private void TxToken_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Tab is left alone so focus can leave the box without the button state being changed.
            if (e.Key == Key.Tab)
                return;

            int    textIntValue;
            bool   isTokenNumeric          = Int32.TryParse( TxToken.Text, out textIntValue);

            // If the text is not numeric, for instance still the placeholder, the button state set
            // earlier is kept as is.
            if (!TxToken.Text.Equals(this._PLACEHOLDER) && isTokenNumeric)
            {
                int numberMinutesIncorrectAttempt = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.INCORRECTATTEMPTNUMBERMINUTES2.ToString()));
                int maxNumberIncorrectAttempt     = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.MAXNUMBERINCORRECTATTEMPT2.ToString()));

                // Enabled only for exactly five characters and while the cached wrong-attempt
                // count is under the limit in the resource settings. For example, "12345" enables
                // the button unless the limit has been hit, and "1234" disables it.
                this.BtnSend.IsEnabled = ((TextBox)sender).Text.Length == 5 
                                                && !ConfigurationCacheManager.IsMaxAttemptValidToken( AppConfigManager.FORDEV_NOENCRYPT, 
                                                                                                      numberMinutesIncorrectAttempt, 
                                                                                                      maxNumberIncorrectAttempt);   
                LbSendedOk.Visibility = Visibility.Hidden;                                                                    
            }
            // Return submits only when the check above left the button enabled.
            if (e.Key == Key.Return && BtnSend.IsEnabled)
            {
                ClickButtonSend();
                return;
            }
        }
        private bool _IsKeyNotWantedWithPlaceholder(KeyEventArgs e)
        {
            // None of the listed key names contain a digit, so for them isNumeric is false and the
            // result is simply whether the key is in the list.
            var isKeyNotWanted = KEIAdv._KEYNOTWANTED.Contains(e.Key);
            var isNumeric   = _REGEXNumber.IsMatch(e.Key.ToString());

            return (isKeyNotWanted && !isNumeric);
        }

        private void TxTokenOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // An empty or whitespace-only field goes back to the gray placeholder, which the other
            // handlers then recognize as "no input".
            if (string.IsNullOrWhiteSpace(this.TxToken.Text))
            {
                this.TxToken.Foreground = Brushes.DarkGray;
                this.TxToken.Text       = this._PLACEHOLDER;
            }
        }

        #endregion

        /**
         * Generate Archive
         */      
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            // Finnish Operation
            if (!e.Cancelled)
            {
                // A true result means an archive path is ready in _fileNameGenerated, so the token
                // form is shown. Any other result means no archive.
                if (Convert.ToBoolean(e.Result))
                {
                    App.log.Info("Report and Archive Completed");
                    UiServices.SetBusyState(false);

                    BtnSend.Visibility = Visibility.Visible;
                    TxToken.Visibility = Visibility.Visible;
                    LbSendedOk.Visibility = Visibility.Hidden;
                    TxToken.Focus();                    
                    // The button text changes to the second localized label once the archive is
                    // ready.
                    BtnSend.Content=  LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_BtnCheck2.ToString());
                    SpinnerTextBottom.Text = string.Empty;
                    SpinnerText.Text = string.Empty;

                    // if the WebAPI has been desabled, the Form with the input text box need to be hidden
                    if (KCWebAPIManager.IsEnabledWebAPIService(AppConfigManager.URLINFOSTATUSWAPI) == false)
                    {
                        // With the web API off, the token cannot be checked, so the user is
                        // instead pointed at the archive folder to get the file by hand.
                        App.log.Debug("Service API Disabled");
                        this.HideFormToken();
                        ViewLinkToErrorLogArchive();
                    }
                }
                else
                {
                    // Without an archive there is nothing to upload, so only the log folder link
                    // is offered.
                    UiServices.SetBusyState(false);
                    this.HideFormToken();
                    ViewLinkToLogDir();
                }
            }
            // Runs even when the work was cancelled, bringing the window to the front after the
            // long-running step.
            this.Activate();
        }
        private void ViewLinkToLogDir()
        {
            App.log.Debug(" - ViewLinkToLogDir");
            HyperlinkClick.Cursor = System.Windows.Input.Cursors.Hand;
            // Builds a file URI from a local directory path. HyperlinkClick_RequestNavigate later
            // opens that path.
            HyperlinkClick.NavigateUri = new Uri(ProgramPath.LogDir);
            Run textPopUp = new System.Windows.Documents.Run(LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIAdv_UnableToGenerateArchive.ToString()));
            HyperlinkClick.Inlines.Clear();
            HyperlinkClick.Inlines.Add(textPopUp);
            TextBlockLinkArchive.Visibility = Visibility.Visible;
        }
        private void ViewLinkToErrorLogArchive(){
            App.log.Debug(" - ViewLinkToErrorLogArchive");
            HyperlinkClick.Cursor = System.Windows.Input.Cursors.Hand;
            // Same link as the log-folder one, but it points at the archive directory and uses the
            // "view error logs archive" text.
            HyperlinkClick.NavigateUri = new Uri(ProgramPath.ArchiveDir);
            Run textPopUp = new System.Windows.Documents.Run(LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIAdv_ViewErrorLogsArchive.ToString()));
            HyperlinkClick.Inlines.Clear();
            HyperlinkClick.Inlines.Add(textPopUp);
            TextBlockLinkArchive.Visibility = Visibility.Visible;
           
        }
        private void HyperlinkClick_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Sets the hand cursor for the whole application while the pointer is over the link.
            // MouseLeave resets it to null, restoring normal cursor handling.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }
        private void HyperlinkClick_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
        private void HyperlinkClick_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try {
                // A URI with an empty path is ignored.
                if (!string.IsNullOrEmpty(e.Uri.AbsolutePath))
                {
                    // The original string, the directory path given to the Uri, is passed to
                    // Process.Start, which opens it through the shell, normally in a file browser.
                    var folderPath = e.Uri.OriginalString;
                    App.log.Debug(" - Starting " + folderPath);
                    Process.Start(folderPath);
                }
            }
            catch (Exception ex)
            {
                // A failure to open the folder is only logged, and the window stays as it was.
                App.log.Error(ex);
            }
        }
        
        /// <summary>
        /// Hide the token input form
        /// </summary>
        private void HideFormToken()
        {
            // Only the button and the box are hidden. LbSendedOk and the link keep whatever
            // visibility they already have.
            App.log.Debug( "Class:" + this + " - HideFormToken");
            this.BtnSend.Visibility = Visibility.Hidden;
            this.TxToken.Visibility = Visibility.Hidden;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _fileNameGenerated = string.Empty;
                bool HasCreatedArchive = false;
                // The cache lookup is skipped only when the FORDEV_NOCACHEZIP setting is non-null.
                if (AppConfigManager.FORDEV_NOCACHEZIP == null)
                {
                    var numberMinutesArchiveInCache = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.NUMBERMINUTESARCHIVELIVE.ToString()));
                    // If a zip in the archive folder is younger than the configured number of
                    // minutes, its path is reused and no new report is built.
                    if (KCZIPDataArchive.ExistRecentZipErrorLogs(out _fileNameGenerated, numberMinutesArchiveInCache, ProgramPath.ArchiveDir))
                    {
                        e.Result = true;
                        _worker.ReportProgress(100);
                        return;
                    }
                }
                // The HTML info report is created before the zip, presumably so it can be included
                // in the archive.
                ReportManager.CreateHtmlInfo();
              
                // Encryption is skipped whenever the FORDEV_NOENCRYPT setting is non-null. The
                // same flag is passed on to the crash-directory step below.
                bool skipEncrypt    = AppConfigManager.FORDEV_NOENCRYPT != null;
                string zipPassword  = Properties.Resources.ResourceManager.GetString(EnKeyResource.SYS_ZIPPASSWORD.ToString());
                var config = new DataArchiveConfig()
                {
                    MachineInfo     = ClientMachineInfo.GetMachineName(),
                    AppDataPath     = App.AppdataPath,
                    ArchiveDir      = ProgramPath.ArchiveDir,
                    SkipEncryption  = skipEncrypt,                   
                    ZipPassword     = zipPassword,                    
                    GalrolixSetupPath  = App.GalrolixSetupPath,
                    OffCatLogDir    = ProgramPath.OffCatLogDir,
                    LogDir          = ProgramPath.LogDir,
                    WinSatPathFile  = ProgramPath.WinSatPathFile(),
                    LogFileName     = AppConfigManager.LogFileName,
                    TempPath        = App.TempPath,
                    AppCrashIncluded   = true,
                };

                GalrolixAssistantInfo galrolixInfo = new GalrolixAssistantInfoWindows();
                // Sets _fileNameGenerated to the new zip's path and returns whether it was
                // created. That bool becomes the worker's result.
                HasCreatedArchive = KCZIPDataArchive.CreateZipErrorLogs(out _fileNameGenerated,config,galrolixInfo);

                // Adds application crash data to the zip just created, using the same encryption
                // choice and password.
                WindowsErrorInfoManager.AddAppCrashDir(_fileNameGenerated,skipEncrypt,zipPassword);

                e.Result = HasCreatedArchive;

            }
            catch (Exception ex)
            {
                App.log.Error(ex);
                // A failure counts as an archive not created, so the completed handler clears the
                // busy state and shows the link to the log directory.
                e.Result = false;
            }
        }

        private void worker_DoWorkSender(object sender, DoWorkEventArgs e)
        {
            try
            {
                var machineName = ClientMachineInfo.GetMachineName();
                var machineId = ClientMachineInfo.GetMachineId();              
                // The token comes from the argument passed in _ExecProcSendDataCollection. A null
                // response leaves e.Result unset, which the completed handler shows as an error
                // link.
                var resp = KCWebAPIManager.IsValidToken(e.Argument.ToString(), AppConfigManager.URLGETKEYWEBAPI, AppConfigManager.URLVALIDTOKEN, machineName, machineId);               
                if (resp.HasValue && resp == true)
                {
                    App.log.Info("Token is Valid");
                    // Reads the whole archive into memory for the upload, so this depends on
                    // worker_DoWork having set _fileNameGenerated.
                    byte[] fileBytesGenerated = File.ReadAllBytes(_fileNameGenerated);
                    string fileNameWithoutPath = Path.GetFileName(_fileNameGenerated);
                    bool uploadedArchive = KCWebAPIManager.SendErrorsArchive(Properties.Resources.ResourceManager.GetString(EnKeyResource.SYS_ZIPPASSWORD.ToString()), fileBytesGenerated, fileNameWithoutPath,
                                                        e.Argument.ToString(), AppConfigManager.URLGETKEYWEBAPI, AppConfigManager.URLPOSTERRORSARCHIVE, machineName, machineId);
                    // Element 0 says the token was accepted and element 1 says the upload
                    // succeeded.
                    e.Result = new bool[2] { true, uploadedArchive };
                }
                else
                {
                    if (resp.HasValue)
                    {
                        App.log.Info("Token is Not Valid");
                        // A rejected token gives {false, false}. Only this case counts as a wrong
                        // attempt.
                        e.Result = new bool[2] { false, false };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception leaves e.Result null, which the completed handler shows as the
                // error-link layout.
                App.log.Error(ex);
            }
        }

        void worker_RunWorkerSenderCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result is null when the token check had no value or an exception was thrown.
            var inputResult = e.Result as bool[];

            UiServices.SetBusyState(false);
            if (inputResult != null)
            {
                if (!inputResult[0])
                {
                    App.log.Info("Inserted Token is not Valid");
                    var maxNumberIncorrectAttempt = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.MAXNUMBERINCORRECTATTEMPT2.ToString()));
                    // Records one wrong attempt in the configuration cache. The enabled check
                    // below then reads this updated count.
                    ConfigurationCacheManager.SetOneWrongAttemptTokenInCache(AppConfigManager.FORDEV_NOENCRYPT, maxNumberIncorrectAttempt);
                    LbSendedOk.Visibility = Visibility.Visible;
                    LbSendedOk.Content = LocalizationManager.GetResourceText(EnKeyLocalization.InvalidToken.ToString());
                    LbSendedOk.Foreground = Brushes.Red;
                    LbSendedOk.Margin = new System.Windows.Thickness(17, 75, 200, 20);
                    LbSendedOk.FontWeight = FontWeights.Normal;
                    BtnSend.Visibility = Visibility.Visible;
                    TxToken.Visibility = Visibility.Visible;
                    // Puts the caret at position 5, the end of a five-digit token, so the user can
                    // correct it right away.
                    TxToken.CaretIndex = 5;
                    TxToken.Focus();
                    var numberMinutesIncorrectAttempt = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.INCORRECTATTEMPTNUMBERMINUTES2.ToString()));
                    // Once the limit is reached, the button stays disabled for this session's
                    // display.
                    BtnSend.IsEnabled = !ConfigurationCacheManager.IsMaxAttemptValidToken(AppConfigManager.FORDEV_NOENCRYPT, numberMinutesIncorrectAttempt, maxNumberIncorrectAttempt);
                }
                else
                {
                    // The token was accepted but the upload failed, so the user gets the archive
                    // folder link to collect the file by hand.
                    if (!inputResult[1])
                    {
                        App.log.Error("Unable to Collect Archive");
                        DisplayLinkToErrorLogArchive();
                    }
                    else
                    {
                        App.log.Info("Archive Collected");
                        // On success the form is hidden and the label is enlarged and centered,
                        // filling the space the form used.
                        BtnSend.Visibility                      = Visibility.Hidden;
                        TxToken.Visibility                      = Visibility.Hidden;
                        LbSendedOk.Content                      = LocalizationManager.GetResourceText(EnKeyLocalization.SendGalrolixLogsOK.ToString());
                        LbSendedOk.Visibility                   = Visibility.Visible;
                        LbSendedOk.FontSize                     = 22;
                        LbSendedOk.Height                       = 201;
                        LbSendedOk.HorizontalContentAlignment   = System.Windows.HorizontalAlignment.Center;
                        LbSendedOk.Margin                       = new System.Windows.Thickness(0, 0, 0, 0);
                        LbSendedOk.Foreground                   = Brushes.Green;

                    }
                }
            }
            else
            {
                DisplayLinkToErrorLogArchive();
            }
        }

        /// <summary>
        /// Shared failure layout for a failed upload or a missing result: a red label, the form
        /// hidden, and a link to the archive folder.
        /// </summary>
        private void DisplayLinkToErrorLogArchive()
        {
            App.log.Debug("Show Archive Link");
            LbSendedOk.Visibility   = Visibility.Visible;
            LbSendedOk.Content      = LocalizationManager.GetResourceText(EnKeyLocalization.UnableToCollectGalrolixLogs.ToString());
            LbSendedOk.Foreground   = Brushes.Red;
            LbSendedOk.Margin       = new System.Windows.Thickness(45, 0, 21, 97);
            this.HideFormToken();
            ViewLinkToErrorLogArchive();
        }       
        
        private void CloseButtonMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            App.log.Debug("User closing Window");
            this.Close();
        }

        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        
        private void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            App.log.Debug("User Clicked on COLLECT");
            _ExecProcSendDataCollection();
        }


        private void _ExecProcSendDataCollection()
        {
            // The form is hidden and busy state is set before the worker starts, so no second
            // submit can start while the first one runs.
            BtnSend.Visibility              = Visibility.Hidden;
            TxToken.Visibility              = Visibility.Hidden;
            LbSendedOk.Visibility           = Visibility.Hidden;
            SpinnerText2.Visibility         = Visibility.Hidden;
            UiServices.SetBusyState(true);
            App.log.Debug("Collecting...");
            // Passes the current box text, which the key handlers keep to a five-digit number.
            _workerSender.RunWorkerAsync(this.TxToken.Text);
        }

        private void _ExeCreateArchiveZip()
        {
            App.log.Debug("Creating Archive");
            UiServices.SetBusyState(true);
            // Can only run while _worker is idle. Here it is started once, from the Loaded event.
            _worker.RunWorkerAsync();
        }
       
        private void Eh_MouseEnter(object sender, MouseEventArgs e)
        {
            // Application-wide cursor override while the pointer is over the send button.
            // Eh_MouseLeave clears it.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }
        private void Eh_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

    }
}
