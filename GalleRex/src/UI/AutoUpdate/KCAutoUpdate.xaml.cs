/*
 * Downloads an update package and starts it, then kills the current process. On the OK click it
 * first looks in the current-user registry for an installed copy of the version the web API
 * reports; if it finds one, it launches that and exits. Otherwise it downloads the file named by
 * AppConfigManager.URLDOWNLOADUPDATE into the Downloads folder under a ".Download" name. The
 * WebClient completion handler renames the finished file and runs it with arguments chosen from
 * the registry-scan outcome and a version comparison. Every failure goes through _viewErrors,
 * which shows the message and brings the OK button back for another try.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalleRex.Code;
using log4net;
using Microsoft.Win32;
using Application = System.Windows.Application;


namespace GalleRex
{
    public partial class KCAutoUpdate
    {
        /// <summary>
        /// Shown by the Loaded handler, but nothing in this class assigns it, so it holds whatever
        /// other code set, or an empty string.
        /// </summary>
        public static string _TITLE = string.Empty;

        /// <summary>
        /// One WebClient serves the window's whole life, and its two handlers are attached once in
        /// the constructor, so each click reuses them.
        /// </summary>
        private readonly WebClient _wc = new WebClient();
        /// <summary>
        /// Set on each OK click to the final package path. The download goes to this path plus
        /// ".Download", and the completion handler relies on both names.
        /// </summary>
        private string _pathFullFileName = string.Empty;
        /// <summary>
        /// Set when the registry scan throws; _runKCUpdate then passes only INTERFACELEVEL, with no
        /// log or /passive options.
        /// </summary>
        private bool ErrorIn_RunCheckerifAlreadyInstalled = false;

        public KCAutoUpdate()
        {
            InitializeComponent();
            BtnOKUpdate.MouseEnter += Eh_MouseEnter;
            BtnOKUpdate.MouseLeave += Eh_MouseLeave;

            _SetTextWithLocalization();

            _wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            _wc.DownloadFileCompleted += wc_DownloadFileCompleted;

            // These controls are stored in static Code.UiServices fields so shared code can reach
            // this window's spinner and texts; they start inactive or collapsed until a download
            // begins.
            Spinner.IsActive = false;
            Code.UiServices.SpinnerProgRing = Spinner;

            SpinnerText.Visibility = Visibility.Collapsed;
            Code.UiServices.SpinnerProgRingText = SpinnerText;

            SpinnerTextBottom.Visibility = Visibility.Collapsed;
            Code.UiServices.SpinnerProgRingTextBottom = SpinnerTextBottom;
            Code.UiServices.MainWindow = this;

            LbErrorDownload.Visibility = Visibility.Collapsed;
            this.Icon = App.ICON_WINDOW;
        }

        private void _SetTextWithLocalization()
        {
            if (App.TYPE_TOOL != "KPI")
                this.Title = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            else
                this.Title = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());

            LbIntroButton1_TextWrap.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.KCNeedsUpdate.ToString());

            BtnOKUpdate.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.KCNeedsUpdate_OK.ToString());

        }

        private void _runKCUpdate()
        {
            App.log.Debug("Executing: " + _pathFullFileName);

            if (File.Exists(_pathFullFileName))
            {
                try
                {
                    // "KPI" maps to interface level 1 and anything else to 2, the same mapping
                    // passed to the registry scan.
                    var interfaceLevel = App.TYPE_TOOL == "KPI" ? "1" : "2";
                    var logFilesPath = App.GalrolixSetupPath;
                    // Builds the log file name; for example, product name "P" with client version
                    // "1.2" gives "LOG P 1.2 AUTOUPDATE.txt".
                    var logparam = "LOG " + AppConfigManager.PRODUCTNAME
                        + " " + GalrolixExperienceCommon.Code.KCWebAPIManager.WEBAPICLIENTVERSION(AppConfigManager.URLINFOSTATUSWAPI).ToLower()
                            + " AUTOUPDATE.txt";
                            

                    // The log path handed to the installer points into this folder, so the folder
                    // is created before the process starts.
                    if (!Directory.Exists(logFilesPath))
                    {
                        Directory.CreateDirectory(logFilesPath);
                    }

                    var startInfo = new ProcessStartInfo(_pathFullFileName);
                    // With the flag set, only INTERFACELEVEL is passed. Otherwise the web API
                    // client version is compared with PRODUCTVERSION as System.Version, so a
                    // malformed string throws into the catch below. A client 1.2.0 below product
                    // 1.3.0 gets the log option without /passive, while an equal or higher client
                    // version also gets /passive.
                    if (ErrorIn_RunCheckerifAlreadyInstalled)
                        startInfo.Arguments = string.Format("INTERFACELEVEL=\"{0}\"", interfaceLevel);
                    else
                        if (new Version(GalrolixExperienceCommon.Code.KCWebAPIManager.WEBAPICLIENTVERSION(AppConfigManager.URLINFOSTATUSWAPI)) < new Version(AppConfigManager.PRODUCTVERSION))
                        startInfo.Arguments = string.Format("/L*V+ \"{0}\\{1}\" INTERFACELEVEL=\"{2}\"", logFilesPath, logparam, interfaceLevel);
                    else
                        startInfo.Arguments = string.Format("/passive /L*V+ \"{0}\\{1}\" INTERFACELEVEL=\"{2}\"", logFilesPath, logparam, interfaceLevel);

                    Process.Start(startInfo);
                    App.log.Debug(" - STARTED: " + _pathFullFileName + " " + startInfo.Arguments);
                    // Stop app
                    var processCurrent = Process.GetCurrentProcess();
                    App.log.Debug(" - EXIT");
                    // Kill ends the process at once, skipping normal application shutdown, so the
                    // started installer runs without this app open.
                    processCurrent.Kill();
                }
                catch (Exception e)
                {
                    // Failures from creating the folder, parsing versions or starting the process
                    // are shown in the window rather than escaping the completion handler.
                    _viewErrors("Error: " + e.Message);
                }
            }
            else
                _viewErrors("KCUpdate " + GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.FileNotFound.ToString()) + "!");
        }

        /// <summary>
        /// Shows the message, clears the busy state and restores the OK button and intro label,
        /// leaving the window ready for another click.
        /// </summary>
        private void _viewErrors(string errorMessage)
        {
            App.log.Debug(" - Diplay Error: " + errorMessage);
            LbErrorDownload.Text = errorMessage;
            LbErrorDownload.Visibility = Visibility.Visible;
            // The update can be tried again after any error.
            Code.UiServices.SetBusyState(false);
            _setVisibleButtons(Visibility.Visible);
        }

        /// <summary>
        /// Returns the text after the last '/' of the configured download URL and hands the URL
        /// back through urlUpdate; for example, ".../files/Setup.msi" gives "Setup.msi". A URL
        /// ending in '/' gives an empty name, and on an exception the error is logged and an empty
        /// string returned.
        /// </summary>
        private string _getFileNamePackUpdate(ref string urlUpdate)
        {
            var result = string.Empty;
            try
            {
                urlUpdate = AppConfigManager.URLDOWNLOADUPDATE;

                var segments = urlUpdate.Split('/');
                result = segments[segments.Length - 1];
            }
            catch (Exception e)
            {
                App.log.Error(e);
            }

            return result;
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the layout keeps their space while a download runs.
        /// </summary>
        private void _setVisibleButtons(Visibility visibility)
        {
            BtnOKUpdate.Visibility = visibility;
            LbIntroButton1.Visibility = visibility;
        }

        #region Code to download and Install

        /// <summary>
        /// Runs when the asynchronous download ends. On success the temporary file is renamed to
        /// its final name and then run; on failure the partial file is deleted and the error shown.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
 
            App.log.Debug(_pathFullFileName + " - DownloadFileCompleted");
            if (e.Error == null)
            {
                // File.Move throws if the destination exists, which is why the click handler
                // deletes any old copy before downloading.
                if (File.Exists(_pathFullFileName + ".Download"))
                    File.Move(_pathFullFileName + ".Download", _pathFullFileName);
                _runKCUpdate();
            }
            else
            {
                if (File.Exists(_pathFullFileName + ".Download"))
                    File.Delete(_pathFullFileName + ".Download");
                _viewErrors(GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.ErrorInDownloading.ToString()) + ": " + e.Error.Message);

                Code.UiServices.SetBusyState(false);
            }
        }

        // Update progress bar.
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100.
            SpinnerText.Text = e.ProgressPercentage + "%";
        }

        #endregion Code to download and Install
        #region COMMON CODE.
        /// <summary>
        /// The registry scan runs first, so a matching installed version is launched and this
        /// process exits before anything is downloaded; the scan also sets the flag that
        /// _runKCUpdate reads later.
        /// </summary>
        private void BtnOKUpdate_OnClick(object sender, RoutedEventArgs e)
        {
            App.log.Debug(this + "User confirmed AutoUpdate");

            RunCheckerifAlreadyInstalled(AppConfigManager.PRODUCTNAME, GalrolixExperienceCommon.Code.KCWebAPIManager.WEBAPICLIENTVERSION(AppConfigManager.URLINFOSTATUSWAPI), (App.TYPE_TOOL == "KPI") ? "1" : "2");

            var downloadsFolder = ClientMachineInfo.GetDownloadsFullPath();

            _setVisibleButtons(Visibility.Hidden);

            var urlUpdate = string.Empty;
            var namePackUpdate = _getFileNamePackUpdate(ref urlUpdate);

            // With an empty package name this is just the Downloads folder path.
            _pathFullFileName = Path.Combine(downloadsFolder, namePackUpdate);

            // Check and Delete the File if exists
            if (File.Exists(_pathFullFileName))
                File.Delete(_pathFullFileName);

            // Busy state and spinner texts are set before the download starts; progress then
            // arrives through wc_DownloadProgressChanged.
            Code.UiServices.SetBusyState(true);
            SpinnerTextBottom.Text = "0%";
            SpinnerTextBottom.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowKCUpdate_SpinnerTextBottomDownloading.ToString());


            // Download
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            App.log.Debug(" - DOWNLOADING: " + urlUpdate + " to  " + _pathFullFileName + ".Download");
            try
            {
                // DownloadFileAsync returns at once, so only setup errors such as an empty or
                // malformed URI reach this catch; transfer errors arrive in
                // wc_DownloadFileCompleted instead.
                _wc.DownloadFileAsync(new Uri(urlUpdate), _pathFullFileName + ".Download");
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
                _viewErrors(GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.ErrorInDownloading.ToString()) + ": " + ex.Message);
            }
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.log.Debug(" - CLOSING: " + TextBlockTitle.Text);
            // Closes without setting DialogResult.
            Close();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void Eh_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Eh_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void KCAutoUpdate_OnLoaded(object sender, RoutedEventArgs e)
        {
            TextBlockTitle.Text = _TITLE;
        }
        #endregion COMMON CODE.

        /// <summary>
        /// If the requested version of the product is already installed,
        /// starts it and exits the current process
        /// </summary>
        private void RunCheckerifAlreadyInstalled(string productname, string productversion, string userlevel)
        {
            try
            {
                App.log.Debug(" - Looking for " + productname + " " + productversion + " already installed");

                // Search In Current User hive
                var matchingKey = "Software\\TelroVo";
                var userRoot = Registry.CurrentUser;

                // If the key is absent, the method returns with the flag left false and the caller
                // goes on to download.
                using var registryKey = userRoot.OpenSubKey(matchingKey);
                if (registryKey == null)
                    return;

                var skNames = registryKey.GetSubKeyNames();

                foreach (var subKeyName in skNames)
                {
                    using var registryKeyUpgrade = registryKey.OpenSubKey(subKeyName);
                    if (registryKeyUpgrade != null)
                    {
                        // A subkey name must be the product name, an underscore and a
                        // brace-wrapped GUID, compared without case; for product "P",
                        // "P_{0123ABCD-0000-1111-2222-333344445555}" matches while "P_old" does
                        // not. The format string doubles its braces so they come out as literal
                        // braces in the pattern.
                        if (System.Text.RegularExpressions.Regex.Matches(subKeyName,
                            string.Format("^{0}_{{[0-9A-F]{{8}}-[0-9A-F]{{4}}-[0-9A-F]{{4}}-[0-9A-F]{{4}}-[0-9A-F]{{12}}}}$",
                            productname),
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase).Count == 1)
                        {
                            // An exact string comparison with the web API version, so "1.2" and
                            // "1.2.0" do not match.
                            if (registryKeyUpgrade.GetValue("Version").ToString() == productversion)
                            {
                                App.log.Debug(" - Found " + productname + " " + productversion + " already installed");
                                // Joined by plain concatenation, so the stored Path must end with
                                // a separator for the file name to land inside that folder.
                                var productInstalledFullFilename = registryKeyUpgrade.GetValue("Path")?.ToString() + "RemoteSupportAgent.exe";

                                if (File.Exists(productInstalledFullFilename))
                                {
                                    var startInfo = new ProcessStartInfo(productInstalledFullFilename);
                                    // Level "1" (the "KPI" tool type) adds "/Checker"; any other
                                    // level starts the program with no arguments.
                                    if (userlevel == "1")
                                        startInfo.Arguments = "/Checker";

                                    App.log.Debug(" - Starting " + productInstalledFullFilename
                                        + (string.IsNullOrEmpty(startInfo.Arguments) ? string.Empty: " " + startInfo.Arguments));
                                    Process.Start(startInfo);

                                    // Stop current process
                                    var processCurrent = Process.GetCurrentProcess();
                                    App.log.Debug(" - EXIT");
                                    processCurrent.Kill();
                                }
                            }
                        }
                    }
                }
                // Reached when no subkey matches, or when the matching program file does not
                // exist; the caller then continues with the download.
                App.log.Debug(productname + " " + productversion + " not found");
            }
            catch (Exception ex)
            {
                // Any exception in the scan, including from registry reads, lands here, and the
                // flag makes _runKCUpdate start the installer with only INTERFACELEVEL.
                ErrorIn_RunCheckerifAlreadyInstalled = true;
                App.log.Error(ex);
                //We let the normal update process continue
            }

            return;
        }
    }
}
