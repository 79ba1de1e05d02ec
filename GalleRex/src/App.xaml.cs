/*
 * Startup logic for a WPF application that runs one of three tool windows. OnStartup sets the log
 * file name, ends the process if another process with the same name is running, applies the
 * configured UI culture, and reads the first command-line argument. That argument picks the tool
 * title, start window, window icon and TYPE_TOOL. OnStartup then kills an installer process whose
 * id arrives on the command line. If auto-update is enabled, the web API reports a newer client
 * version and the download resource exists, the auto-update window is shown instead of the tool.
 * Static members give the logger, folder paths read from environment variables, and version labels
 * for the UI.
 */
using GalrolixExperienceCommon.Code;
using GalleRex.Resources.Utils;
using GalleRex.Code;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GalleRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// CompanyName
        /// </summary>
        public const string CompanyName = "Solritia Dalnovik";

        /// <summary>
        /// Get Object to log Only static 
        /// </summary>
        public static ILog log
        {
            get
            {
                // Created on first access; the declaring type of this getter is App, so every log
                // line is written under App's logger name.
                if (_log == null)
                {
                    _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return _log;
            }
        }

        private static ILog _log = null;
        /// <summary>
        /// Holds the last label built by UIWebAPIVersionLabel and is overwritten on each call.
        /// </summary>
        static string _uiwebapiversionlabel = string.Empty;

        /// <summary>
        /// Version WebAPI on UI
        /// </summary>
        /// <returns></returns>
        public static string UIWebAPIVersionLabel()
        {
            // Connectivity is checked first, so without internet the web API is never queried and
            // the label is "WebAPI - Unavailable".
            if (!KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
            {
                _uiwebapiversionlabel = "WebAPI - Unavailable";
                return _uiwebapiversionlabel;
            }
            // The version and the enabled state come from two separate requests to the same status
            // URL.
            string _version = KCWebAPIManager.WEBAPIVERSION(AppConfigManager.URLINFOSTATUSWAPI);
            string _EnableWebAPI = KCWebAPIManager.IsEnabledWebAPIService(AppConfigManager.URLINFOSTATUSWAPI) ? "UP" : "DOWN";
            // Example: version "2.1" and service enabled gives "WebAPI  Version 2.1 (Status:UP)",
            // with two spaces after "WebAPI". An empty or null version gives "WebAPI Unavailable"
            // whatever the status is.
            _uiwebapiversionlabel = "WebAPI " + ((!string.IsNullOrEmpty(_version)) ? " Version " + _version + " (Status:" + _EnableWebAPI + ")" : "Unavailable");
            return _uiwebapiversionlabel;
        }


        /// <summary>
        /// Version Name Label on UI
        /// </summary>
        /// <returns></returns>
        public static string UIVersionLabel()
        {
             return AppConfigManager.PRODUCTNAME + " " + AppConfigManager.PRODUCTVERSION;
        }


        /// <summary>
        /// The AppdataFolder
        /// </summary>
        public static string AppdataPath = (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APPDATA"))) ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) : Environment.GetEnvironmentVariable("APPDATA");


        /// <summary>
        /// The LocalAppdataFolder
        /// </summary>
        public static string LocalAppdataPath = (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LOCALAPPDATA"))) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) : Environment.GetEnvironmentVariable("LOCALAPPDATA");


        /// <summary>
        /// The TempFolder
        /// </summary>
        public static string TempPath = (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEMP"))) ? Environment.GetEnvironmentVariable("TMP") : Environment.GetEnvironmentVariable("TEMP");


        /// <summary>
        /// The WindowsFolder
        /// </summary>
        public static string WindowsPath = (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("Windir"))) ? Environment.GetFolderPath(Environment.SpecialFolder.Windows) : Environment.GetEnvironmentVariable("Windir");

        /// <summary>
        /// The GalrolixSetupFolder
        /// </summary>
        public static string GalrolixSetupPath = Path.Combine(LocalAppdataPath, "Solritia Dalnovik", "GalrolixSetup");

        /// <summary>
        /// Tool Type
        /// </summary>
        public static string TYPE_TOOL = "KPI";

        /// <summary>
        /// WindowsIcon
        /// </summary>
        public static BitmapFrame ICON_WINDOW = null;

        /// <summary>
        /// Returns true only when the AUTOUPDATE setting is not null and converts to true. A
        /// conversion exception is logged and counts as false.
        /// </summary>
        private bool _IsSystemAutoUpdate()
        {
            bool _autoupdate = false;
            try
            {
                if (AppConfigManager.AUTOUPDATE != null) _autoupdate = Convert.ToBoolean(AppConfigManager.AUTOUPDATE);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return _autoupdate;
        }



        /// <summary>
        /// Test To New Update
        /// </summary>
        /// <returns></returns>
        bool _IsReadyForUpdateVersion()
        {
            bool _isnewupdate = false;
            // Test 2 : if there are new version
            if (_IsSystemAutoUpdate())
            {
                // test 1:Test Has Internet Connection & WebAPI Enable
                if (!KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION) || !KCWebAPIManager.IsEnabledWebAPIService(AppConfigManager.URLINFOSTATUSWAPI)) return false;

                // TryParse leaves a variable null when the text is not a valid version string.
                Version _curVersion, _toVersion;
                Version.TryParse(AppConfigManager.PRODUCTVERSION, out _curVersion);
                Version.TryParse(KCWebAPIManager.WEBAPICLIENTVERSION(AppConfigManager.URLINFOSTATUSWAPI), out _toVersion);
                // Example: configured "1.2.0" and reported "1.3.0" gives true. Equal versions give
                // false, so no update is offered.
                _isnewupdate = (_toVersion > _curVersion);
            }
            return _isnewupdate;
        }

        /// <summary>
        /// On Start
        /// </summary>
        /// <param name="e"> StartupEventArgs</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before any logging in this method.
            AppConfigManager.SetLogFileName();

            // The count includes this process, so a second instance exits with code 0 before any
            // window is created.
            _CheckSingleProcess();

            string _logStarting = "APPLICATION STARTED: ";
            // Set before GetToolTitle reads the localized window titles.
            LocalizationManager.CurrentUICulture = AppConfigManager.CULTURE;

            base.OnStartup(e);

            string _startUp = string.Empty;
            // Already lowercased, or empty when no argument was passed.
            string argument = GetArgument();
            string tooltitle = GetToolTitle(argument);


            // Boot variables depend of what tool is start
            SetBootVariables(argument, ref _startUp, ref _logStarting, tooltitle);

            // Kill the Advanced Installer Process if it's running in background
            KillInstallerProcess();
            // update
            if (_IsReadyForUpdateVersion() && KCWebAPIManager.ExistOnLineResource(AppConfigManager.URLDOWNLOADUPDATE))
            {
                // The update window replaces the tool window, but SetBootVariables has already
                // run, so the icon, TYPE_TOOL and cache check still reflect the chosen tool.
                _startUp = "UI/AutoUpdate/KCAutoUpdate.xaml";
                this.StartupUri =new Uri(_startUp,UriKind.Relative);

                // The update window reads its title from this static field, so it must be set
                // before that window is created.
                KCAutoUpdate._TITLE = tooltitle;

                log.Info(_logStarting);
                return;
            }
            // _startUp stays empty only if SetBootVariables threw before assigning it; StartupUri
            // is then left unchanged.
            if (!string.IsNullOrEmpty(_startUp)) this.StartupUri = new Uri(_startUp, UriKind.Relative);
            log.Info(_logStarting);

        }



        /// <summary>
        /// Maps the argument to a start page, tool type and icon. "/checker" and "/checker4browser"
        /// open the two KPI monitors; any other value, including empty, opens KEIMain as KRSA.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void SetBootVariables(string argument, ref string paramStartUp, ref string paramlogStarting, string paramTitleTool)
        {
            try
            {
                Uri uriIcon = null;
                switch (argument.ToLower())
                {
                    case "/checker":
                        paramStartUp = "UI/1KPI/GalrolixPerformanceMonitor.xaml";
                        paramlogStarting += paramTitleTool;
                        TYPE_TOOL = "KPI";
                        uriIcon = new Uri("pack://application:,,,/Resources/Images/Icons/GalrolixChecker.ico", UriKind.RelativeOrAbsolute);
                        break;
                    case "/checker4browser":
                        paramStartUp = "UI/1KPI/GalrolixBrowserPerformanceMonitor.xaml";
                        paramlogStarting += paramTitleTool;
                        TYPE_TOOL = "KPI";
                        uriIcon = new Uri("pack://application:,,,/Resources/Images/Icons/GalrolixChecker.ico", UriKind.RelativeOrAbsolute);
                        break;
                    default:
                        paramStartUp = "UI/2KRSA/KEIMain.xaml";
                        paramlogStarting += paramTitleTool;
                        TYPE_TOOL = "KRSA";
                        uriIcon = new Uri("pack://application:,,,/Resources/Images/Icons/GalrolixSupportAgent.ico", UriKind.RelativeOrAbsolute);
                        break;
                }
                // The switch always assigns uriIcon. The cache check is skipped only when
                // BitmapFrame.Create throws.
                if (uriIcon != null)
                {
                    ICON_WINDOW = BitmapFrame.Create(uriIcon);
                    // Check integrity cache.
                    ConfigurationCacheManager.CheckintegrityCache(AppConfigManager.FORDEV_NOENCRYPT);
                }

            }
            catch (Exception Ex)
            {
                log.Error(Ex);
            }
        }

        /// <summary>
        /// Uses the same argument cases as SetBootVariables, so a new tool argument has to be added
        /// to both switches.
        /// </summary>
        private string GetToolTitle(string argument)
        {
            string tooltitle = string.Empty;
            switch (argument.ToLower())
            {
                case "/checker":
                    tooltitle = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());
                    break;

                case "/checker4browser":
                    tooltitle = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixBrowserChecker_Title.ToString());
                    break;
                default:
                    tooltitle = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
                    break;
            }
            return tooltitle;
        }


        /// <summary>
        /// Check Single Process
        /// </summary>
        void _CheckSingleProcess()
        {

            var thisprocessname = Process.GetCurrentProcess().ProcessName;
            // Matches on process name only, so any other running program with the same executable
            // name also triggers the exit.
            var Count = Process.GetProcesses().Count(p => p.ProcessName == thisprocessname);
            if (Count > 1)
            {
                log.Debug(" Process already running ");
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Get Argument Startup
        /// </summary>
        /// <returns></returns>
        string GetArgument()
        {
            string argument = string.Empty;
            try
            {
                var args = Environment.GetCommandLineArgs();
                var _commandLine = string.Join(" ", args);

                // Only the first real argument is used, because args[0] is the program itself.
                // Example: "GalleRex.exe /Checker x" gives "/checker".
                if (args.Length > 1) argument = args[1].ToLower();
                log.Info("Executed Command: " + _commandLine);
                log.Info("RunAsAdministrator: " + ReportManager.RUNASADMINISTRATOR.ToString());

            }
            catch (Exception Ex)
            {
                log.Error(Ex);
            }

            return argument;

        }

        private void KillInstallerProcess()
        {
            // Takes the first argument that starts with "/installerprocess", ignoring case, and
            // returns the text after its first '='. Example: "/InstallerProcess=4321" gives
            // "4321".
            var installerProcessId = Environment.GetCommandLineArgs().Where(arg => arg.ToLower().StartsWith("/installerprocess")).Select(arg =>
            {
                return arg.Split('=')[1];
            }).FirstOrDefault();

            if (!string.IsNullOrEmpty(installerProcessId))
            {
                log.InfoFormat("Advanced Installer process ID: {0}", installerProcessId);
                try
                {
                    // A non-numeric id or a process that no longer exists throws here. The
                    // exception is logged, and startup continues without killing anything.
                    Process installerProcess = Process.GetProcessById(Convert.ToInt32(installerProcessId));
                    log.InfoFormat("Kill '{0}' process", installerProcess.ProcessName);
                    installerProcess.Kill();
                }
                catch (Exception Ex)
                {
                    log.Error(Ex);
                }
            }
        }
    }
}
