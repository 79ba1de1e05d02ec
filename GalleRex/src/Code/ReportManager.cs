/*
 * Builds one HTML diagnostic report of the local machine and writes it to the report folder.
 * CreateHtmlInfo resets the shared summary dictionaries and the progress counter.
 * GetCurrentClientInfo then gathers every check into one ClientInfo and reports weighted progress
 * through the static BackgroundWorker. The _buildHtmlTable* methods turn parts of that ClientInfo
 * into table markup. Each checked value passes through _WithAlert or _WithWarning, which color it
 * and, as a side effect, record a summary row. Only after all tables exist does _buildErrorSummary
 * turn those rows into the summary paragraph, which goes into the embedded template with the other
 * placeholders.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.ServiceProcess;
using GalrolixExperienceCommon.Code;
using System.Configuration.Internal;
using System.ComponentModel;
using System.Reflection;
using System.Net;
using System.Threading;
using Win32;

namespace GalleRex.Code
{
    /// <summary>
    /// Every member is static, so the switches, the progress counter and the two summary
    /// dictionaries are shared state that each call reads and writes. Set the switches before
    /// CreateHtmlInfo runs: both the progress total and the optional checks in GetCurrentClientInfo
    /// read them.
    /// </summary>
    public class ReportManager
    {
        #region "Properties"
        /// <summary>
        /// Receives the percent updates. While it is null, New_BackgroundWorkerCheckProgress
        /// reports nothing, so a report can be built without any progress display.
        /// GetCurrentClientInfo hands the same instance to both speed-test managers, so they report
        /// into the same bar.
        /// </summary>
        public static BackgroundWorker _BackgroundWorker;

        #region "Progress Bar"
        /// <summary>
        /// Mutable progress counter. Value is the percent reached so far and is a Double so that
        /// fractional steps carry over from one call to the next. Total is the weight sum that maps
        /// to a full bar.
        /// </summary>
        public class Percent
        {
            /// <summary>
            /// Grows with every progress call and is never reset here; CreateHtmlInfo replaces the
            /// whole Percent object at the start of each run.
            /// </summary>
            public Double Value { get; set; }
            /// <summary>
            /// Divisor for every weight, so lowering it makes each remaining progress call move the
            /// bar further.
            /// </summary>
            public Double Total { get; set; }
        }

        /// <summary>
        /// Progress is counted in percent steps against Total. Each progress call adds
        /// weight*100/Total, so with Total 1700 the weights only add up to about 100 when every
        /// optional test runs. Each CreateHtmlInfo call starts it again and reduces Total for the
        /// tests it skips.
        /// </summary>
        public static Percent Progress = new Percent() { Value = 0, Total = 1700 };

        #endregion

        /// <summary>
        /// Read only inside the branch guarded by SwitchONSpeedTestInternet, so it changes nothing
        /// in the data when that switch is off. It still chooses between "Switch OFF" and empty
        /// cells in _buildHtmlTableSpeedTest.
        /// </summary>
        public static bool SwitchONSpeedTestGalrolix { get; set; }
        /// <summary>
        /// When set, CreateHtmlInfo keeps 500 in the progress total and GetCurrentClientInfo
        /// generates the office analysis file. The value is also printed in the report as Yes or No
        /// through {INCLUDINGOFFICEANALISY}.
        /// </summary>
        public static bool INCLUDEOFFICEANALISYS { get; set; }
        /// <summary>
        /// This class only prints it into the report as Yes or No through the {RunAsAdmin}
        /// placeholder; no check shown here reads it.
        /// </summary>
        public static bool RUNASADMINISTRATOR { get; set; }
        /// <summary>
        /// The setter is internal. This switch turns on the internet speed test, which also
        /// contains the second speed test. When it is off, 400 is removed from the progress total.
        /// </summary>
        public static bool SwitchONSpeedTestInternet { get; internal set; }

        #endregion "Properties"

        #region "FieldVariables"
        /// <summary>
        /// Red summary rows, keyed by their finished HTML so identical rows are kept once. These
        /// static lists are filled as a side effect of _WithAlert/_WithWarning and are cleared
        /// when CreateHtmlInfo starts, so each report carries only its own rows.
        /// </summary>
        static Dictionary<string, AlertColor> _fListErrorSummary = new Dictionary<string, AlertColor>();
        /// <summary>
        /// Orange rows, added only by _InsertInListErrorsSummary for AlertColor.Orange. The same
        /// keying by finished HTML applies, so identical warning rows appear once.
        /// </summary>
        static Dictionary<string, AlertColor> _fListWarningSummary = new Dictionary<string, AlertColor>();
        #endregion

        #region TemplateStrings
        /// <summary>
        /// Nome del report generato
        /// </summary>
        public static string REPORTNAME = "KCReport.html";

        /// <summary>
        /// Used whole, with no format placeholder, and only when both summary dictionaries are
        /// empty.
        /// </summary>
        static string _PARAGR_SUMMARY_NOTHING_ERRORWARNING = @"<span class=""wk-label-success"">Summary</span><div class=""wk-alert-success""><span style=""color:black"">Configuration OK</span></div>";

        /// <summary>
        /// {0} takes the colored title followed by the underlined value, and {1} takes the hex
        /// color for the icon. The finished string is also the dictionary key, so two checks that
        /// give identical markup produce a single row.
        /// </summary>
        static string _ROW_SUMMARY = @"<dd><span checkTitleErrorSummary="".wk-icon-alert-triangle"" class=""wk-icon-alert-triangle"" style=""color:{1}""  ></span>{0}</dd>";
        /// <summary>
        /// Red frame, used whenever at least one error row exists. {0} receives the error list
        /// followed by the warning list.
        /// </summary>
        static string _PARAGR_SUMMARY = @"<span class=""wk-label-danger"" >Summary</span><div class=""wk-alert-danger"" ><br/> {0} </div>";
        
        /// <summary>
        /// Orange variant of the frame, chosen only when warnings exist and errors do not.
        /// </summary>
        static string _PARAGR_SUMMARYONLYWARNING = @"<span class=""wk-label-danger"" style=""background-color: #ea8f00"" >Summary</span><div class=""wk-alert-danger"" style=""border: 1px solid #ea8f00;color: #ea8f00;"" ><br/> {0} </div>";

        /// <summary>
        /// {0} is the error rows joined with no separator. Each row is already a complete
        /// &lt;dd&gt; element from _ROW_SUMMARY.
        /// </summary>
        static string _PARAGR_SUMMARY_ERRORS = @"<span style=""color:black"" >List of ERRORS:</span><dl class=""wk-list"" style=""border: 0px solid !Important;cursor: default;"">{0}</dl>";

        /// <summary>
        /// Same shape as the error list; {0} takes the concatenated warning rows.
        /// </summary>
        static string _PARAGR_SUMMARY_WARNING = @"<span style=""color:black"" style=""border: 1px solid #ea8f00"" >List of WARNINGS:</span><dl class=""wk-list"" style=""border: 0px solid !Important;cursor: default;"">{0}</dl>";

        /// <summary>
        /// Two-column layout filled with string.Replace on named tokens instead of String.Format,
        /// so braces inside a cell's content are inserted as they are. Rows that pass empty strings
        /// for TITLECELL2 and CELL2 leave the right half blank.
        /// </summary>
        static string _ROW = @"<div class=""wk-layout-50-50"" > <div class=""wk-layout-item""> <div class=""wk-field-header""  ><label style=""font-size:20px"" ><strong>{TITLECELL1}</strong></label> </div>{CELL1}</div><div class=""wk-layout-item""><div class=""wk-field-header""><label style=""font-size:20px"" ><strong>{TITLECELL2}</strong></label></div>{CELL2}</div></div>";
        #endregion

        #region CreateHtmlInfo
        /// <summary>
        /// Runs the whole report: reset state, gather data, build tables, fill the template, write
        /// the file. The order matters because the summary is read only from the dictionaries, and
        /// the table builders fill those dictionaries while they run; if the summary were built
        /// earlier, rows would be missing. Nothing here catches exceptions from data collection or
        /// file writing, so they reach the caller.
        /// </summary>
        public static void CreateHtmlInfo()
        {
            // The stopwatch covers collection and HTML building. It is stopped inside the using
            // block once the file is open, just before the elapsed time goes into {REPORTTIME}.
            Stopwatch reportStopWatch = new Stopwatch();
            reportStopWatch.Start();
            // Both dictionaries are cleared before any check runs. GetCurrentClientInfo already
            // adds the clock-difference row through _WithAlert, so clearing any later would drop
            // it or keep rows from an earlier run.
            _fListErrorSummary.Clear();
            _fListWarningSummary.Clear();
            // A fresh counter each run, since Value only ever grows through
            // New_BackgroundWorkerCheckProgress and would otherwise start from the previous run's
            // end.
            Progress = new Percent() { Value = 0, Total = 1700 };

            #region Factor Progress
            // Total is lowered for skipped work so that the remaining weights spread over more
            // percent. The second speed test only runs inside the internet one, so the 400 removed
            // when the internet test is off covers both. The else-if removes 200 only when just
            // the second test is off. With both tests off and no office analysis, Total becomes
            // 1700 - 400 - 500 = 800.
            if(!SwitchONSpeedTestInternet)
            {
                Progress.Total = Progress.Total - 400;
            } else if(!SwitchONSpeedTestGalrolix)
            {
                Progress.Total = Progress.Total - 200;
            }

            if(!INCLUDEOFFICEANALISYS)
            {
                Progress.Total = Progress.Total - 500;
            }
            #endregion

            // All data is gathered before any HTML is built. This call also drives the progress
            // bar and is where most of the run time goes.
            ClientInfo cIforUi = GetCurrentClientInfo();
            // The template comes from the embedded resource. Its placeholders are replaced in one
            // chain after all rows are built.
            string templateReport = _getTemplateReport();
            // Each row below calls its builders at once. Summary rows are therefore recorded in
            // this build order, system information first, even though row3 is appended first
            // further down.
            StringBuilder sbRow = new StringBuilder();
            //BAse system row
            string row1 = _ROW
                .Replace("{TITLECELL1}", "System Information")
                .Replace("{CELL1}", _buildHtmlTableSystemInformation1(cIforUi))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", _buildHtmlTableSystemInformation2(cIforUi));
            // CELL1 compares the Word and Outlook versions with the thresholds held in
            // InfoOfficeSuggest. CELL2 lists the add-ins and adds a fixed LoadBehavior legend.
            string row2 = _ROW
                .Replace("{TITLECELL1}", "MS-Office")
                .Replace("{CELL1}", _buildHtmlTableMSOffice(cIforUi.InfoMsOffice, cIforUi.InfoOfficeSuggest))
                .Replace("{TITLECELL2}", "Ms-Office Addin")
                .Replace("{CELL2}", _buildHtmlTableMSOfficeAddin(cIforUi.InfoMsOfficeAddIn));
            // CELL1 holds the saved user data, the front-end service checks and the installed
            // versions. CELL2 holds the redemption, check-in, sync and compatibility-mode tables.
            string row3 = _ROW
                .Replace("{TITLECELL1}", "System Galrolix")
                .Replace("{CELL1}", _buildHtmlTableSystemGalrolix1(cIforUi))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", _buildHtmlTableSystemGalrolix2(cIforUi));

            // Both cells list option dictionaries as key/value rows with HTML-encoded values;
            // neither table flags anything.
            string row4 = _ROW
                .Replace("{TITLECELL1}", "International Options")
                .Replace("{CELL1}", _buildHtmlTableInternationalOptions(cIforUi))
                .Replace("{TITLECELL2}", "System Policies")
                .Replace("{CELL2}", _buildHtmlTableUAC(cIforUi));

            // Processes are sorted by private working set. Services are listed as found, except
            // that a disabled BITS or a wuauserv that is not running is flagged.
            string row5 = _ROW
                .Replace("{TITLECELL1}", "Processes")
                .Replace("{CELL1}", _buildHtmlTableProcess(cIforUi))
                .Replace("{TITLECELL2}", "Windows Services")
                .Replace("{CELL2}", _buildHtmlTableWindowsServices(cIforUi.InfoWindowsServices));
            // Plain listing of installed programs; the right half of the row stays empty.
            string row6 = _ROW
                .Replace("{TITLECELL1}", "Installed Programs")
                .Replace("{CELL1}", _buildHtmlTableInstalledPrograms(cIforUi.InfoInstalledPrograms))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // Variables are sorted by name with the default string comparison before the builder
            // renders them, so the table never follows collection order.
            string row7 = _ROW
                .Replace("{TITLECELL1}", "Environment Variables")
                .Replace("{CELL1}", _buildHtmlTableEnvironmentVariables(cIforUi.ListInfoEnvironmentVariables.OrderBy(a => a.VariableName).ToList()))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // Folder redirection values are HTML-encoded by the builder; nothing here is checked.
            string row8 = _ROW
                .Replace("{TITLECELL1}", "Folders Redirection")
                .Replace("{CELL1}", _buildHtmlTableFolderDescriptions(cIforUi.ListInfoFolderRedirection))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // One numbered row per network adapter, with address lists split into line-separated
            // cells.
            string row9 = _ROW
                .Replace("{TITLECELL1}", "Adapters Configuration")
                .Replace("{CELL1}", _buildHtmlTableAdaptersConfiguration(cIforUi.ListAdapterConfiguration))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // Single-row table built from one channel object.
            string rowOfficeType = _ROW
                .Replace("{TITLECELL1}", "Office Type")
                .Replace("{CELL1}", _buildHtmlTableOffice365Channel(cIforUi.Office365Channel))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // Every entry in the DxDiag list is flagged by its builder, so a null or empty list
            // gives a table with headers only and no summary rows.
            string row10 = _ROW
                .Replace("{TITLECELL1}", "Event Logs")
                .Replace("{CELL1}", _buildHtmlTableEventLogs(cIforUi.ListInfoEventLogs))
                .Replace("{TITLECELL2}", "DxDiagNotes - DisplayTab")
                .Replace("{CELL2}", _buildHtmlTableDxDiagNotesDisplayTab(cIforUi.GraphicCardMemory.ListDisplayTabDiffNoProblemsFound,cIforUi));

            // WinSat results are listed without any thresholds, so this row never adds to the
            // summary.
            string row11 = _ROW
                .Replace("{TITLECELL1}", "WinSat Benchmark")
                .Replace("{CELL1}", _buildHtmlTableBenchmark(cIforUi.ListWinsatInfo))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // The title includes the configured product name; the cell shows the collected CPU
            // benchmark time as it is.
            string row12 = _ROW
                .Replace("{TITLECELL1}", $"{AppConfigManager.PRODUCTNAME} Built-in CPU Benchmark")
                .Replace("{CELL1}", _buildHtmlTableBenchmarkKC(cIforUi.CpuBenchmarkKC))
                .Replace("{TITLECELL2}", "")
                .Replace("{CELL2}", "");

            // The append order sets the page layout: the product row first, then system
            // information, Office, options, processes and the long lists, with the benchmarks
            // last.
            sbRow.Append(row3);
            sbRow.Append(row1);
            sbRow.Append(row2);
            sbRow.Append(row4);
            sbRow.Append(row5);
            sbRow.Append(row6);
            sbRow.Append(row7);
            sbRow.Append(row8);
            sbRow.Append(row9);
            sbRow.Append(rowOfficeType);
            sbRow.Append(row10);
            sbRow.Append(row11);
            sbRow.Append(row12);

            // Day/month/year with 24-hour time, formatted with the invariant culture so the header
            // does not depend on the machine's regional settings.
            string reportTimeStamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            string productName = AppConfigManager.PRODUCTNAME;
            string productVersion = AppConfigManager.PRODUCTVERSION;
            // Both calls query the same status URL. An empty version later becomes "Unavailable";
            // otherwise the header reads " Version " plus the version and "(Status:UP)" or
            // "(Status:DOWN)".
            string webAPIVersion = GalrolixExperienceCommon.Code.KCWebAPIManager.WEBAPIVERSION(AppConfigManager.URLINFOSTATUSWAPI);
            var kcServiceStatus = GalrolixExperienceCommon.Code.KCWebAPIManager.IsEnabledWebAPIService(AppConfigManager.URLINFOSTATUSWAPI) ? "UP" : "DOWN";
            // These threshold and version values are read from the resource file by key as strings
            // and inserted into the template unchanged. GetString returns null for a missing key,
            // and String.Replace with a null value removes the placeholder.
            var preDotnetRelease = Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETRELEASEKLEOS.ToString());
            var preVersionDotnetGalrolix = Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETVERSIONKLEOS.ToString());
            var preVcpp2015 = Properties.Resources.ResourceManager.GetString(EnKeyResource.VCPP2015VERSION.ToString());
            var preIeVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_IEVERSION.ToString());
            var hostNameGalrolix = AppConfigManager.HOSTNAMEKLEOS;
            var nDaysUpDates = Properties.Resources.ResourceManager.GetString(EnKeyResource.NDAYSUPDATES.ToString());
            var preHorizVideoResMin = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONMIN.ToString());
            var preVertVideosResMin = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONMIN.ToString());
            var preHorizVideoResRecomm = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONRECOMM.ToString());
            var preVertVideosResRecomm = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONRECOMM.ToString());
            var preFreeDiskSpace = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_FREEDISKSPACE.ToString());
            var preDiskType = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_DISKTYPE.ToString());
            var suggMemoryFreeMin = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_MEMORYFREEMIN.ToString());
            var preMemoryMin = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYMIN.ToString());
            var preMemoryRecomm = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYRECOMM.ToString());
            var preBuildNumber = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBER.ToString());
            var preOsSp = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSSP.ToString());
            var preBuildNumberMin = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBERMIN.ToString());
            var preOsBitsNumber = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBITSNUMBER.ToString());
            var preVideoDedicateMemory = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEODEDICATEDMEMORY.ToString());
            var preVideoDisplayMemory = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEODISPLAYMEMORY.ToString());
            var preVideoAdapterRam = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEOADAPTERRAM.ToString());
            var suggFreeDiskSpacePerc = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_FREEDISKSPACEPERC.ToString());
            var recommOutlookVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_OUTLOOKVERSION.ToString());
            var minOutlookVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_OUTLOOKVERSION.ToString());
            var recommWordVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_WORDVERSION.ToString());
            var minWordVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_WORDVERSION.ToString());
            var sugg_OfficeBitsNumber = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_OFFICEBITSNUMBER.ToString());
            // The resource holds a pipe-separated list; each pipe becomes a line break, so every
            // URL shows on its own line.
            var urlGalrolixServices = Properties.Resources.ResourceManager.GetString(EnKeyResource.URLGalrolixServices.ToString()).Replace("|", "<br />");
            string galrolixMinDwn = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString());
            string galrolixMinUpl = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSMINUPLOAD.ToString());
            string speedTestMinDwn = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString());
            string speedTestMinUpl = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString());
            var suggMaxDaysFromLastReboot = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_MAXDAYSFROMLASTREBOOT.ToString());
            var refNTPServers = AppConfigManager.NTPServers;
            var speedTestGalrolixUrlDwn = AppConfigManager.URLSPEEDTESTKLEOSSERVICEDOWNLOAD;
            var speedTestGalrolixUrlUpl = AppConfigManager.URLSPEEDTESTKLEOSSERVICEUPLOAD;
            var urlGetKeiWithKey = AppConfigManager.URLGETKEI;
            var urlWithValidTokenSupportKc = AppConfigManager.URLVALIDTOKEN;
            var urlUploadErrorsArchive = AppConfigManager.URLPOSTERRORSARCHIVE;
            // The configured list is semicolon-separated; each separator becomes a line break for
            // display.
            string urlTestInternetConnection = AppConfigManager.URLSTESTINTERNETCONNECTION.Replace(";", "<br />");
            var ip_galrolix_telrovo_com = AppConfigManager.IPADDRESS_GALROLIX_TELROVO_COM;
            var ip_galrolix2_telrovo_com = AppConfigManager.IPADDRESS_GALROLIX2_TELROVO_COM;
            string teamViewer_FileVersion = Properties.Resources.ResourceManager.GetString(EnKeyResource.TEAMVIEWER_FILEVERSION.ToString());
            // This call must come after GetCurrentClientInfo and after every row builder above,
            // because it reads only the dictionaries they filled.
            var error_summary = _buildErrorSummary();

            // Chained replacements over the whole template. Each .Replace scans the full string,
            // and a token the template does not contain is simply ignored. {REPORTTIME} is not
            // replaced here because the elapsed time is known only after the stopwatch stops.
            string reportHtml = templateReport.Replace("{BODYREPORT}", sbRow.ToString())
                .Replace("{CompanyName}", "TelroVo").Replace("{DATETIMESTAMP}", reportTimeStamp).Replace("{PRODUCTVERSION}", productVersion).Replace("{PRODUCTNAME}", productName)
                .Replace("{_WEBAPIVERSION}", !String.IsNullOrEmpty(webAPIVersion) ? " Version " + webAPIVersion +" (Status:" + kcServiceStatus + ")" : "Unavailable")
                .Replace("{HOSTNAMEKLEOS}", hostNameGalrolix).Replace("{NDAYSUPDATES}", nDaysUpDates)
                .Replace("{PRE_CURRENTHORIZONTALRESOLUTIONMIN}", preHorizVideoResMin)
                .Replace("{PRE_CURRENTVERTICALRESOLUTIONMIN}", preVertVideosResMin)
                .Replace("{PRE_CURRENTHORIZONTALRESOLUTIONRECOMM}", preHorizVideoResRecomm)
                .Replace("{PRE_CURRENTVERTICALRESOLUTIONRECOMM}", preVertVideosResRecomm)
                .Replace("{PRE_FREEDISKSPACE}", preFreeDiskSpace)
                .Replace("{PRE_MEMORYFREEMIN}", suggMemoryFreeMin)
                .Replace("{PRE_MEMORYMIN}", preMemoryMin)
                .Replace("{PRE_MEMORYRECOMM}", preMemoryRecomm)
                .Replace("{PRE_DISKTYPE}", preDiskType)
                .Replace("{PRE_OSBUILDNUMBER}", preBuildNumber)
                .Replace("{PRE_OSBUILDNUMBERMIN}", preBuildNumberMin)
                .Replace("{PRE_OSBITSNUMBER}", preOsBitsNumber)
                .Replace("{PRE_OSSP}", preOsSp)
                .Replace("{PRE_VIDEODEDICATEDMEMORY}", preVideoDedicateMemory)
                .Replace("{PRE_VIDEODISPLAYMEMORY}", preVideoDisplayMemory)
                .Replace("{PRE_VIDEOADAPTERRAM}", preVideoAdapterRam)
                .Replace("{SUGG_FREEDISKSPACEPERC}", suggFreeDiskSpacePerc)
                .Replace("{RECOMM_OUTLOOKVERSION}", recommOutlookVersion)
                .Replace("{RECOMM_WORDVERSION}", recommWordVersion)
                .Replace("{MIN_WORDVERSION}", minWordVersion)
                .Replace("{MIN_OUTLOOKVERSION}", minOutlookVersion)
                .Replace("{SUGG_OFFICEBITSNUMBER}", sugg_OfficeBitsNumber)
                .Replace("{SUGG_MAXDAYSFROMLASTREBOOT}", suggMaxDaysFromLastReboot)
                .Replace("{URLKLEOSSERVICES}", urlGalrolixServices)
                .Replace("{DOTNETRELEASEKLEOS}", preDotnetRelease)
                .Replace("{DOTNETVERSIONKLEOS}", preVersionDotnetGalrolix)
                .Replace("{VISUALCPPKLEOS}", preVcpp2015)
                .Replace("{IEVERSIONKLEOS}", preIeVersion)
                .Replace("{PRE_KLEOSMINDOWNLOAD}", galrolixMinDwn)
                .Replace("{PRE_KLEOSMINUPLOAD}", galrolixMinUpl)
                .Replace("{PRE_SPEEDTESTMINDOWNLOAD}", speedTestMinDwn)
                .Replace("{PRE_SPEEDTESTMINUPLOAD}", speedTestMinUpl)
                .Replace("{NTPServers}", refNTPServers)
                .Replace("{URLSPEEDTESTKLEOSSERVICEDOWNLOAD}", speedTestGalrolixUrlDwn)
                .Replace("{URLSPEEDTESTKLEOSSERVICEUPLOAD}", speedTestGalrolixUrlUpl)
                .Replace("{URLGETKEI}", urlGetKeiWithKey)
                .Replace("{URLVALIDTOKEN}", urlWithValidTokenSupportKc)
                .Replace("{URLPOSTERRORSARCHIVE}", urlUploadErrorsArchive)
                .Replace("{URLDOWNLOADQUICKSUPPORT}", AppConfigManager.URL_DOWNLOAD_QUICKSUPPORT_BLOB)
                .Replace("{URLSTESTINTERNETCONNECTION}", urlTestInternetConnection)
                .Replace("{IPADDRESS_GALROLIX.TELROVO.COM}", ip_galrolix_telrovo_com)
                .Replace("{IPADDRESS_GALROLIX2.TELROVO.COM}", ip_galrolix2_telrovo_com)
                .Replace("{TEAMVIEWER_FILEVERSION}", teamViewer_FileVersion)
                .Replace("{AUTOUPDATE}", AppConfigManager.AUTOUPDATE)
                .Replace("{ERRORSSUMMARY}", error_summary)
                .Replace("{INCLUDINGOFFICEANALISY}", " Include Office Analisys: " + (INCLUDEOFFICEANALISYS ? "Yes" : "No"))
                .Replace("{RunAsAdmin}", " RunAsAdministrator: " + (RUNASADMINISTRATOR ? "Yes" : "No"));

            // FileMode.Create truncates an existing report of the same name, so the folder always
            // holds only the latest run.
            string path = Path.Combine(ProgramPath.ReportDir, REPORTNAME);
            // Encoding.UTF8 makes the writer emit a byte order mark ahead of the text, so a viewer
            // can detect the encoding of non-ASCII values.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8)) //important!!!
            {
                // Stopping here leaves only the write of the finished string outside the measured
                // time.
                reportStopWatch.Stop();
                // Integer division truncates: 5999 ms becomes "5 seconds", and any run under one
                // second reports "0 seconds".
                string reportGenerationTime = (reportStopWatch.ElapsedMilliseconds / 1000).ToString() + " seconds";
                reportHtml = reportHtml.Replace("{REPORTTIME}", reportGenerationTime);

                writer.Write(reportHtml);
            }

            App.log.Info("Report Created");

            // Only when a debugger is attached: copy the report into the temp folder and open that
            // copy with its associated application.
            if(Debugger.IsAttached)
            {
                //copy also in temp
                string tempReportPath = Path.Combine(App.TempPath, REPORTNAME);

                // File.Copy without an overwrite argument throws when the target exists, so an
                // older copy is deleted first.
                if (File.Exists(tempReportPath))
                {
                    // If file found, delete it    
                    File.Delete(tempReportPath);
                }

                File.Copy(path, tempReportPath);

                Process.Start(tempReportPath);
            }
        }
        #endregion

        #region "FunctionReportBuilder"

        #region "Property Report FullClientInfo"
        #region "checkWord"

        /// <summary>
        /// Builds the Word check-in table. A row is flagged when its Result, lowercased, does not
        /// contain "ok": "OK" and "Check ok" stay plain, while "Failed" is colored and adds a
        /// summary row. The color comes from _ErrorColor applied to the list's own type.
        /// </summary>
        static string _buildHtmlTableWordAutomaticCheckIn(ClientInfo cIforUi)
        {
            string a = "";

            a += "<table class=\"wk-table AllColumn\" style=\"width: 50% !important;\">";

            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Result" + "</th>";
            a += "<th >" + "Description" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";

            // One table row per check result, in the order the collector returned them; an empty
            // list leaves only the header.
            foreach (var item in cIforUi.InfoWordAutomaticCheckIn)
            {
                sb.Append(String.Format(row, item.Result, _WithAlert(cIforUi.InfoWordAutomaticCheckIn.GetType(), !item.Result.ToLower().Contains("ok"), item.Description, "System Galrolix - Word Automatic CheckIn")));
            }
            var endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }

        #endregion
        #region "checkOutlook"

        /// <summary>
        /// Same substring rule as the check-in table, applied to the sync results. The trailing
        /// empty argument means the summary row carries no threshold text.
        /// </summary>
        static string _buildHtmlTableOutlookSync(ClientInfo cIforUi)
        {
            string a = "";

            a += "<table class=\"wk-table AllColumn\" style=\"width: 50% !important;\">";

            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Result" + "</th>";
            a += "<th >" + "Description" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";

            foreach (var item in cIforUi.InfoOutlookSync)
            {
                sb.Append(String.Format(row, item.Result, _WithAlert(cIforUi.InfoOutlookSync.GetType(), !item.Result.ToLower().Contains("ok"), item.Description, "System Galrolix - Outlook Syncronization", "")));
            }
            var endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }

        #endregion
        #region "BenchMark"
        /// <summary>
        /// elapsedTime is shown as it is, followed by " (s)". No threshold is applied, so this table
        /// never adds to the summary.
        /// </summary>
        static string _buildHtmlTableBenchmarkKC(string elapsedTime)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\" style=\"width: 50% !important;\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Elapsed Time" + "</th>";
            a += "</tr>";
            a += "</thead>";
            a += "<tbody>";

            StringBuilder sb = new StringBuilder();
            var rowBench1 = "<tr><td>{0} (s)</td></tr>";
            sb.Append(String.Format(rowBench1, elapsedTime));
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        /// <summary>
        /// One row per WinSat entry. A missing Score gives an empty cell. Metrics are joined with
        /// ";&lt;br /&gt;" so each one sits on its own line, and a null or empty list gives an
        /// empty cell. Nothing in this table is flagged.
        /// </summary>
        static string _buildHtmlTableBenchmark(List<WinsatInfo> list)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Type" + "</th>";
            a += "<th>" + "Score" + "</th>";
            a += "<th>" + "Metrics" + "</th>";
            a += "<th>" + "Elapsed Time" + "</th>";
            a += "<th>" + "Completation Status" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>";
            foreach (WinsatInfo item in list)
            {
                sb.Append(string.Format(row, item.Name, item.Score.HasValue ? item.Score.Value.ToString() : string.Empty, item.Metrics != null && item.Metrics.Count > 0 ? string.Join(";<br /> ", item.Metrics) : string.Empty, item.ExecutionTime, item.CompletionStatus));
            }

            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;

        }

        #endregion
        #region "DxDiagNotes"
        /// <summary>
        /// Every note is passed with ifAlert set to true, so each becomes a colored value and its
        /// own summary row. The color is taken from the RAM status type, which is cI's only use
        /// here. A null list yields a table with headers only.
        /// </summary>
        static string _buildHtmlTableDxDiagNotesDisplayTab(List<String> list,ClientInfo cI)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "DisplayTab" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td></tr>";
            if (list!=null)
            {
                foreach (string item in list)
                {
                    sb.Append(String.Format(row, _WithAlert(cI.InfoRamStatusMEMORYMINREC.GetType(), true, item, "System Information - DxDiagNotes - DisplayTab")));
                }
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion

        #region "Error Summary"
        /// <summary>
        /// Costrisce il paragrafo del Summary Error`s e warnings
        /// </summary>
        private static string _buildErrorSummary()
        {
            // With both dictionaries empty, the fixed success paragraph is returned and no list
            // markup is built.
            if (_fListErrorSummary.Count == 0 && _fListWarningSummary.Count == 0)
            {
                return _PARAGR_SUMMARY_NOTHING_ERRORWARNING;
            }

            // OrderBy sorts by AlertColor, but each dictionary holds only one color, so every key
            // ties. Because OrderBy is a stable sort, the rows keep the dictionary's own
            // enumeration order.
            string errorSummary = _fListErrorSummary.Count > 0
                ? String.Format(_PARAGR_SUMMARY_ERRORS, String.Join("", _fListErrorSummary.OrderBy(a => a.Value).Select(a => a.Key)))
                : String.Empty;

            // An empty warning dictionary gives an empty string here, so the frame below then
            // contains only the error list.
            string warningSummary = _fListWarningSummary.Count > 0
                ? String.Format(_PARAGR_SUMMARY_WARNING, String.Join("", _fListWarningSummary.OrderBy(a => a.Value).Select(a => a.Key)))
                : String.Empty;

            // The orange frame is used only when there are warnings and no errors. Any error
            // selects the red frame, which holds errors followed by warnings. For example, 0
            // errors and 2 warnings give _PARAGR_SUMMARYONLYWARNING.
            return String.Format(!String.IsNullOrEmpty(warningSummary) && String.IsNullOrEmpty(errorSummary)
                                    ? _PARAGR_SUMMARYONLYWARNING : _PARAGR_SUMMARY, errorSummary + warningSummary);
        }
        #endregion

        #region "EventLogs"
        /// <summary>
        /// One row per log file. NumberLogs 3 for file X gives a colored "Found 3 AppCrash in X"
        /// and a summary row. Zero gives plain "No AppCrash Found", because with ifAlert false the
        /// text comes back unchanged and nothing is recorded.
        /// </summary>
        static string _buildHtmlTableEventLogs(List<ClientMachineInfo.InfoEventLogs> eventLogs)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Events" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td></tr>";
            foreach (ClientMachineInfo.InfoEventLogs item in eventLogs)
            {
                if (item.NumberLogs > 0)
                {
                    sb.Append(string.Format(row, _WithAlert(item.GetType(), true, "Found " + item.NumberLogs + " AppCrash in " + item.FileName, "System Information - Event Logs")));
                }
                else
                {
                    sb.Append(string.Format(row, _WithAlert(item.GetType(), false, "No AppCrash Found", "System Information - Event Logs")));
                }
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;

        }
        #endregion
        #region "Office365Channel"
        /// <summary>
        /// Single row taken from one channel object; none of its values are checked.
        /// </summary>
        static string _buildHtmlTableOffice365Channel(ClientMachineInfo.InfoOffice365Channels office365Channel)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Type" + "</th>";
            a += "<th>" + "Channel" + "</th>";
            a += "<th>" + "CDNBaseURL" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            sb.Append(String.Format(row, office365Channel.Type, office365Channel.Channel, office365Channel.CDNBaseUrl));
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion
        # region "AdaptersConfiguration"
        /// <summary>
        /// Concatenates each address as IP, mask and prefix origin separated by line breaks, with a
        /// blank line after each entry. An empty list gives an empty string because Aggregate
        /// starts from string.Empty.
        /// </summary>
        static string _buildCellListUnicastAddress(List<UnicastAddress> listUnicastAddress)
        {
            return listUnicastAddress.Aggregate(string.Empty,
                (current, subItem) => current + "IPAddress:" + subItem.IPAddresses + ";<br />Mask:" + subItem.Mask + ";<br />PrefixOrigin:" + $"{subItem.PrefixOrigin}" + "<br/><br/>");
        }

        /// <summary>
        /// Gateway list: each address is followed by ";&lt;br /&gt;". An empty list gives an empty
        /// string.
        /// </summary>
        static string _buildCellListIPAddress(List<System.Net.IPAddress> listIpAddress)
        {
            return listIpAddress.Aggregate(string.Empty,
                (current, subItem) => current + (subItem + ";<br />"));
        }

        /// <summary>
        /// The list is prefixed with (Dynamic) or (Static) from the flag, so the mode shows even
        /// when the collection is empty.
        /// </summary>
        static string _buildCellListDnsAddresses(System.Net.NetworkInformation.IPAddressCollection ipAddressCollection, bool isDynamic)
        {
            return $"({(isDynamic ? "Dynamic" : "Static")})<br/>" + ipAddressCollection.Aggregate(string.Empty,
                (current, subItem) => current + (subItem + ";<br />"));
        }

        /// <summary>
        /// DHCP servers in the same one-per-line form as the gateway list.
        /// </summary>
        static string _buildCellListDhcpServerAddresses(System.Net.NetworkInformation.IPAddressCollection listDhcpServerAddresses)
        {
            return listDhcpServerAddresses.Aggregate(string.Empty,
                (current, subItem) => current + (subItem + ";<br />"));
        }

        /// <summary>
        /// One row per adapter, numbered from 1. The UnicastAddress cell also carries the gateway
        /// list after a "GatewayAddress" label, so gateways do not need a column of their own.
        /// </summary>
        static string _buildHtmlTableAdaptersConfiguration(List<ClientMachineInfo.AdapterConfiguration> list)
        {
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th>#</th>";
            a += "<th>" + "Name" + "</th>";
            a += "<th>" + "Description" + "</th>";
            a += "<th>" + "Type" + "</th>";
            a += "<th>" + "Speed" + "</th>";
            a += "<th>" + "MAC" + "</th>";
            a += "<th>" + "DNS suffix" + "</th>";
            a += "<th>" + "UnicastAddress" + "</th>";
            a += "<th>" + "DnsAddresses" + "</th>";
            a += "<th>" + "DhcpServerAddresses" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td class=\"cellNoWrap\">{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td><td>{7}</td><td>{8}</td><td>{9}</td></tr>";
            var endTable = "</tbody></table>";
            int i = 1;
            foreach (var item in list)
            {
                sb.Append(string.Format(row, i, item.Name, item.Description,
                    item.Type, item.Speed, item.Mac, item.DnsSuffix, _buildCellListUnicastAddress(item.ListUnicastAddress) + "GatewayAddress<br />" + _buildCellListIPAddress(item.ListIpAddress),
                    _buildCellListDnsAddresses(item.ListDnsAddresses, item.IsDynamicDnsEnabled), _buildCellListDhcpServerAddresses(item.ListDhcpServerAddresses)));
                i++;
            }

            return a + sb.ToString() + endTable;
        }
        #endregion
        #region "FolderRedirection"
        /// <summary>
        /// Values are HTML-encoded so characters such as &lt; or &amp; in a redirected path display
        /// literally instead of being read as markup.
        /// </summary>
        static string _buildHtmlTableFolderDescriptions(List<ClientMachineInfo.InfoFolderRedirection> list)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Name" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";
            foreach (ClientMachineInfo.InfoFolderRedirection item in list)
            {
                sb.Append(string.Format(row, item.FolderName, WebUtility.HtmlEncode(item.Value.ToString())));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion
        #region "EnvironmentVariables"

        /// <summary>
        /// Values are not encoded. Each ";" becomes ";&lt;br /&gt;", so a list such as A;B shows
        /// "A;" and "B" on separate lines.
        /// </summary>
        static string _buildHtmlTableEnvironmentVariables(List<ClientMachineInfo.InfoEnvironmentVariable> list)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Name" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";
            foreach (ClientMachineInfo.InfoEnvironmentVariable item in list)
            {
                sb.Append(string.Format(row, item.VariableName, item.Value.Replace(";", ";<br />")));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;

        }
        #endregion
        #region "WindowsServices"
        /// <summary>
        /// Names and values are compared in upper case, so "bits" and "Bits" both match. BITS is
        /// flagged only when its StartType is DISABLED; otherwise wuauserv is flagged when its
        /// Status is not RUNNING. The flagged field on the item is overwritten with the colored
        /// markup, so after this call the ClientInfo list holds HTML in that field.
        /// </summary>
        static string _buildHtmlTableWindowsServices(List<ClientMachineInfo.InfoWindowsService> list)
        {
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Name" + "</th>";
            a += "<th>" + "Status" + "</th>";
            a += "<th>" + "StartType" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            foreach (ClientMachineInfo.InfoWindowsService item in list)
            {
                if (item.ServiceName.ToUpper().Equals("BITS") && item.StartType.ToUpper().Equals("DISABLED"))
                {
                    item.StartType = _WithAlert(item.GetType(), true,
                        "Disabled", "Windows Services - BITS");
                }
                else if (item.ServiceName.ToUpper().Equals("WUAUSERV") && !item.Status.ToUpper().Equals("RUNNING"))
                {
                    item.Status = _WithAlert(item.GetType(), true,
                        item.Status,
                        "Windows Services - Wuauserv");
                }
                sb.Append(string.Format(row, item.ServiceName, item.Status, item.StartType));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion
        #region "InstalledPrograms"
        /// <summary>
        /// Plain listing with no checks; values are inserted without encoding.
        /// </summary>
        static string _buildHtmlTableInstalledPrograms(List<ClientMachineInfo.InfoInstalledPrograms> list)
        {
            string a = "";
            a += "<table class=\"wk-table AllColumn\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Display Name" + "</th>";
            a += "<th>" + "Display Version" + "</th>";
            a += "<th>" + "InstallDate" + "</th>";
            a += "<th>" + "Publisher" + "</th>";
            a += "<th>" + "InstallationType" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>";
            foreach (ClientMachineInfo.InfoInstalledPrograms item in list)
            {
                sb.Append(string.Format(row, item.DisplayName, item.DisplayVersion, item.InstallDate, item.Publisher,
                    item.InstallationType));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion
        #region "Processes"
        /// <summary>
        /// Processes are ordered by private working set, largest first. The number is printed as
        /// Convert.ToString gives it, with no unit conversion.
        /// </summary>
        static string _buildHtmlTableProcess(ClientInfo cIforUi)
        {
            List<ProcessInfo> list =
                cIforUi.ListActiveProcess.OrderByDescending(a => a.WorkingSetPrivate).ToList();
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<thead><tr><th >" + "Name" +
                 "</th><th >" + "WorkingSet" +
                 "</th></tr></thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";
            foreach (ProcessInfo item in list)
            {
                sb.Append(String.Format(row, item.Name, System.Convert.ToString(item.WorkingSetPrivate)));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion

        #region "System Information - Columns"
        #region "System Information - TOP"
        /// <summary>
        /// Returns the description from the 4.5-and-later registry key. When that description is
        /// empty, or its release number is at or below the DOTNETRELEASEKLEOS resource value, it
        /// returns the list of older framework versions instead; a release exactly equal to the
        /// threshold also falls back. Any exception, including an unparsable threshold, is logged
        /// and an empty string is returned.
        /// </summary>
        static string GetCurrentDotNetVersion()
        {
            string ret = string.Empty;
            try
            {
                int releaseDotNetKey = 0;
                string dotNetVersionDescriptionOrTooltip = GetDotNetVersion.Get45PlusFromRegistry(out releaseDotNetKey);

                // Registry Key reported a lower Release Version
                if (String.IsNullOrEmpty(dotNetVersionDescriptionOrTooltip) || releaseDotNetKey <= Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETRELEASEKLEOS.ToString())))
                {
                    // Try to retrieve all installed version
                    ret = ".NET Framework Version:" + GetDotNetVersion.GetFrameworkVersions1To4FromRegistry();
                }
                else
                {
                    ret = dotNetVersionDescriptionOrTooltip;
                }
            }
            catch (Exception e)
            {
                App.log.Error(e);
            }

            return ret;
        }

        /// <summary>
        /// Gathers every check into a new ClientInfo in a fixed order and calls
        /// New_BackgroundWorkerCheckProgress between groups; each weight counts only relative to
        /// Progress.Total. Later steps rely on earlier ones: the office analysis reads
        /// InfoOfficeSuggest created above it, and the speed tests receive the shared worker.
        /// Nothing here catches exceptions from the collectors, so a failing check ends the run.
        /// </summary>
        static ClientInfo GetCurrentClientInfo()
        {
            ClientInfo cI = new ClientInfo();
            App.log.Info("Starting Os Checks");

            cI.ComputerName = ClientMachineInfo.GetMachineName();
            // Weight 20 with Total 1700 is 20*100/1700, about 1.18 percent: one step is reported
            // now and 0.18 is carried in Value.
            New_BackgroundWorkerCheckProgress(20);
            cI.UserName = ClientMachineInfo.GetUserDomainName();
            cI.MachineId = ClientMachineInfo.GetMachineId();
            cI.SmartScreenEnabled = ClientMachineInfo.GetSmartScreenEnabled();
            cI.OperatingSystem = GalrolixPrerequisitesManager.GetInfoOs();
            //La macchina fisica se è a 32 bit ti dà 32 bit, mente il SO potrebbe essere a 64 bit 
            cI.OperatingSystemBitness = ClientMachineInfo.GetOperatingSystemBitness().ToString().ToLower();
            cI.GraphicCardResolution = GalrolixPrerequisitesManager.GetInfoGraphicCardResolutionForReport();
            New_BackgroundWorkerCheckProgress(20);
            //Retrieve IE Version
            cI.IexplorerVersion = ClientMachineInfo.GetIExplorerVersion();
            cI.InfoSystemUptime = new SystemUptimeSuggest();
            cI.InfoComputerSystemTimeZone = ClientMachineInfo.GetInfoComputerSystemTimeZone();
            cI.ListInfoEnvironmentVariables = ClientMachineInfo.GetInfoEnvironmentVariables();
            //Retrieve Information About Folder Redirection
            cI.ListInfoFolderRedirection = ClientMachineInfo.GetInfoFolderRedirection();
            //Retrieve All Applicative Error In LOG
            cI.ListInfoEventLogs = ClientMachineInfo.SaveApplicationErrorsEvtx();

            //CPU Execution time for an estimated SPEC Benchmark
            New_BackgroundWorkerCheckProgress(40);
            App.log.Info("Starting BenchMark Checks");
            // The benchmark times the action returned by getAlgorithmAction. Its result is kept as
            // text and later shown in seconds by _buildHtmlTableBenchmarkKC. The weights 40 before
            // it and 100 after it make this the largest fixed step.
            cI.CpuBenchmarkKC = ClientMachineInfo.GetInfoTimeCPUBenchmark(
                ClientMachineInfo.getAlgorithmAction());
            New_BackgroundWorkerCheckProgress(100);
            //Winsat result
            cI.ListWinsatInfo = ClientMachineScore.GetListWinsatInfo();

            //Hardware information
            App.log.Info("Starting Hardware Checks");

            cI.Cpu = ClientMachineInfo.GetProcessorName();
            //La Macchina in questione può avere una scheda video adeguata se ha almeno la memoria display sufficiente
            cI.GraphicCardMemory = GalrolixPrerequisitesManager.GetInfoGraphicCardMemoryForReport();
            cI.GraphicCardText = GalrolixPrerequisitesManager.GetInfoGraphicCardForReport();

            New_BackgroundWorkerCheckProgress(40);
            // The same RAM query runs twice with different check types. The Prerequisite result
            // supplies installed and total memory and the minimum and recommended checks; the
            // Suggestion result supplies free memory.
            cI.InfoRamStatusMEMORYMINREC = GalrolixPrerequisitesManager.GetInfoRamStatus(TypeCheck.Prerequisite);
            cI.InfoRamStatusMEMORYFreeMIN = GalrolixPrerequisitesManager.GetInfoRamStatus(TypeCheck.Suggestion);
            cI.InfoVolumeWmi = ClientMachineInfo.GetInfoVolumeWmi();
            //Retrieve Expected SMART info
            cI.InfoSmartHdd = ClientMachineInfo.GetInfoSmartHdd();

            New_BackgroundWorkerCheckProgress(20);
            //System Configuration and ApplicativePrerequisites
            App.log.Info("Starting Application Checks");
            cI.InfoAntivirus = ClientMachineInfo.GetInfoAntivirus();
            cI.InfoInstalledPrograms = ClientMachineInfo.GetInfoInstalledPrograms();

            New_BackgroundWorkerCheckProgress(20);
            cI.CurrentDotNetVersion = GetCurrentDotNetVersion();
            cI.InfoGalrolixDotnet = GalrolixPrerequisitesManager.GetInfoGalrolixDotnet();
            cI.InfoGalrolixVcpp2015 = GalrolixPrerequisitesManager.GetInfoGalrolixVcpp2015();
            cI.InfoIE = GalrolixPrerequisitesManager.GetInfoIE();

            //Network Connectivity 
            New_BackgroundWorkerCheckProgress(20);
            App.log.Info("Starting Network Checks");
            cI.Proxy = ClientMachineInfo.GetProxy();
            cI.InfoConnectionNetWorkSuggest = new InfoConnectionNetWorkSuggest();
            cI.InfoConnectionNetWorkSuggest.InfoConnectionNetWork = ClientMachineInfo.GetInfoNetWork();
            New_BackgroundWorkerCheckProgress(20);

            // Galrolix Spcecific information about domain and time
            cI.ComputerDomain = ClientMachineInfo.GetMachineDomain();
            var infoComputerTime = ClientMachineInfo.GetInfoRealTimeClock();
            // The clock text is built here rather than in a table builder: system and NTP times in
            // invariant format, then the difference. The difference is flagged only when strictly
            // greater than PRE_MAXDIFFREALCLOCKTIME, so with a limit of 5 a 5-minute gap stays
            // plain and a 6-minute gap is colored. Flagging here already adds a summary row.
            cI.InfoRealTimeClockForReport = "System Time Clock: " + infoComputerTime.SystemDateTime.ToString("dd/MM/yyyy HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture) + "<br/>Real Time Clock: " +
                infoComputerTime.NTPServerDateTime.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) +
                "<br/>Difference: " + _WithAlert(infoComputerTime.GetType(),
                    (infoComputerTime.DifferenceInMinute > infoComputerTime.PRE_MAXDIFFREALCLOCKTIME),
                    infoComputerTime.DifferenceInMinute + " (minutes)", "System Information - " + infoComputerTime.Name + " difference in minutes", "");

            cI.ListAdapterConfiguration = ClientMachineInfo.GetListAdapterConfiguration();
            New_BackgroundWorkerCheckProgress(20);

            #region "SPEEDIndex INTERNET"
            // The internet test runs only when switched on. Otherwise
            // CurrentInfoResultSpeedTestInternet is not assigned here, and the speed table shows
            // empty cells.
            if (SwitchONSpeedTestInternet)
            {
                App.log.Info("Starting Internet SpeedTest Checks");
                // The manager reports its own progress through the same worker, starting from the
                // given init size; the size values are passed as they stand.
                KcSpeedTestManager.BackgroundWorker = _BackgroundWorker;
                KcSpeedTestManager.BackgroundWorkerInitSize = 51;

                var galrolixCountry = "Germany";
                // Int32.Parse throws on a missing or non-numeric resource value. Nothing in this
                // method catches it, so the whole report run stops.
                var minSpeedTestDownload = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINDOWNLOAD.ToString()));
                var minSpeedTestUpload = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_SPEEDTESTMINUPLOAD.ToString()));

                var configUrl = ConfigurationManager.AppSettings["speedtestConfigUrl"];
                var serverUrl = ConfigurationManager.AppSettings["speedtestServerUrl"];
                var numberMinutesCacheSpeedTest =
                    Int32.Parse(Properties.Resources.ResourceManager.GetString(
                        EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));

                // The result is read back from the manager's static property after the call; the
                // method's own return value is not used.
                KcSpeedTestManager.IsMinimumSpeedTest(galrolixCountry, minSpeedTestDownload, minSpeedTestUpload, configUrl, serverUrl, numberMinutesCacheSpeedTest, AppConfigManager.FORDEV_NOENCRYPT);
                cI.CurrentInfoResultSpeedTestInternet = KcSpeedTestManager.CurrentInfoResultSpeedTestInternet;

                New_BackgroundWorkerCheckProgress(200);

                #region "SPEEDIndex GALROLIX"
                // Nested inside the internet branch, so this test never runs when the internet
                // test is off, whatever its own switch says.
                if(SwitchONSpeedTestGalrolix)
                {
                    App.log.Info("Starting Galrolix SpeedTest Checks");
                    #region "DECLARATION"
                    var kcURL = AppConfigManager.URLGETKEYWEBAPI;
                    var speedTestGalrolixUrlDwn = AppConfigManager.URLSPEEDTESTKLEOSSERVICEDOWNLOAD;
                    var speedTestGalrolixUrlUpl = AppConfigManager.URLSPEEDTESTKLEOSSERVICEUPLOAD;
                    var speedTestGalrolixSizeDownload = Int32.Parse(Properties.Resources.ResourceManager.GetString(
                        EnKeyResource.PRE_KLEOSSPEEDDOWNLOAD_SIZE.ToString()));
                    var speedTestGalrolixSizeUpload =
                        Int32.Parse(Properties.Resources.ResourceManager.GetString(
                            EnKeyResource.PRE_KLEOSSPEEDUPLOAD_SIZE.ToString()));
                    var speedTestGalrolixTimeout =
                        Int32.Parse(Properties.Resources.ResourceManager.GetString(
                            EnKeyResource.PRE_SPEEDTEST_TIMEOUT.ToString()));
                    var minkleosSpeedDownload =
                        Int32.Parse(Properties.Resources.ResourceManager.GetString(
                            EnKeyResource.PRE_KLEOSMINDOWNLOAD.ToString()));
                    var minkleosSpeedUpload =
                        Int32.Parse(Properties.Resources.ResourceManager.GetString(
                            EnKeyResource.PRE_KLEOSMINUPLOAD.ToString()));
                    var numberMinutesCacheSpeedTestGalrolix =
                        Int32.Parse(Properties.Resources.ResourceManager.GetString(
                            EnKeyResource.NUMBERMINUTESCACHESPEEDTEST.ToString()));

                    // Machine name and id are queried again here instead of being taken from cI.
                    var machineName = ClientMachineInfo.GetMachineName();
                    var machineId = ClientMachineInfo.GetMachineId();

                    var forDevNoEncrypt = AppConfigManager.FORDEV_NOENCRYPT;
                    #endregion
                    // Same handoff as for the internet test: shared worker, fixed init size, and
                    // the result read back from a static property after the call.
                    KcGalrolixSpeedTestManager.BackgroundWorker = _BackgroundWorker;
                    KcGalrolixSpeedTestManager.BackgroundWorkerInitSize = 62;
                    KcGalrolixSpeedTestManager.IsMinimumSpeedTest(kcURL, speedTestGalrolixUrlDwn, speedTestGalrolixUrlUpl,
                            speedTestGalrolixSizeDownload, speedTestGalrolixSizeUpload, speedTestGalrolixTimeout,
                            minkleosSpeedDownload, minkleosSpeedUpload, numberMinutesCacheSpeedTestGalrolix,
                            machineName, machineId, forDevNoEncrypt);
                    cI.CurrentInfoResultSpeedTestGalrolix = KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix;

                    New_BackgroundWorkerCheckProgress(200);
                }
                #endregion
            }
            #endregion


            //Office Checks
            App.log.Info("Starting Office Checks");
            // Created before the office analysis below, which reads the Word and Outlook display
            // versions from it.
            cI.InfoOfficeSuggest = new GalrolixRequisite.GalrolixRequisiteInfoOfficeSuggest();
            cI.InfoMsOffice = ClientMachineInfo.GetInfoMsOffice();
            //Office365Connectivity
            cI.Office365Channel = ClientMachineInfo.GetOffice365Channel();

            New_BackgroundWorkerCheckProgress(20);
            cI.InfoMsOfficeAddIn = ClientMachineInfo.GetInfoMsOfficeAddIn();

            // Generates the analysis file from the Word and Outlook versions; nothing from it is
            // stored in ClientInfo.
            if (INCLUDEOFFICEANALISYS)
            {
                App.log.Info("Starting Offcat Checks");
                GalrolixPrerequisitesManager.GenerateOffCatOfficeAnalisysFile(cI.InfoOfficeSuggest.InfoMsOutLook.DisplayVersion,
                    cI.InfoOfficeSuggest.InfoMsWord.DisplayVersion);

            }

            //Service Status
            App.log.Info("Starting Windows Services Checks");

            New_BackgroundWorkerCheckProgress(20);
            //WindowsUpdate

            using (var serviceController = new ServiceController("wuauserv"))
            {
                cI.WuauservUp = serviceController.Status == ServiceControllerStatus.Running;
            }

            using (var serviceControllerBits = new ServiceController("BITS"))
            {
                cI.BITSUp = serviceControllerBits.Status == ServiceControllerStatus.Running;
            }

            cI.ListActiveProcess = ClientMachineProcessInfo.getWMIProcessMain();
            New_BackgroundWorkerCheckProgress(40);
            // Full service list for the Windows Services table, where the wuauserv and BITS rules
            // are applied again on the WMI values.
            cI.InfoWindowsServices = ClientMachineInfo.GetListWmiInfoWindowsService();
            New_BackgroundWorkerCheckProgress(60);

            cI.WindowsUpdateServiceEnabled = ClientMachineInfo.WindowsUpdateServiceEnabled();
            // The item's Obsolete flag later decides whether the last-update row is colored.
            cI.LastWinUpdateItem = ClientMachineInfo.GetInfoLastUpdateWindowsUpdate();

            App.log.Info("Starting Galrolix Checks");

            //Galrolix Specific INFOS
            //1) Info Url
            cI.InfoUrlGalrolixServices = ClientMachineGalrolixInfo.GetInfoUrlGalrolixService();
            //2) Info Redemption
            cI.InfoGalrolixRedemptions = ClientMachineGalrolixInfo.GetInfoGalrolixRedemption();

            //3) Info Galrolix File in Compatibility Mode
            cI.InfoGalrolixFilesCompatibilityModes = ClientMachineGalrolixInfo.GetInfoGalrolixFilesCompatibilityMode();
            //4) Check Options
            cI.InfoInternationalOptions = ClientMachineInfo.GetInfoInternationalOptions();
            cI.InfoUserAccessControl = ClientMachineInfo.GetInfoUserAccessControl();
            //5) INFOS about galrolix
            cI.GalrolixVersions = GalrolixVersionsManager.GetListGalrolixVersions();

            New_BackgroundWorkerCheckProgress(20);

            cI.InfoWordAutomaticCheckIn = ClientMachineInfo.GetInfoWordAutomaticCheckIn();
            cI.InfoOutlookSync = ClientMachineInfo.GetOutlookSync();

            //Retrieve Info Saved by user
            cI.InfoGalrolix = ClientMachineGalrolixInfo.GetInfoGalrolixFromClientConfigXML();

            New_BackgroundWorkerCheckProgress(20);

            App.log.Info("Finished all Checks");

            return cI;

        }
        #endregion
        #endregion
        #region "BackGround Worker Progress"

        /// <summary>
        /// Turns a weight into percent steps against Progress.Total and reports each whole step
        /// separately, sleeping 100 ms between steps so the bar moves visibly. The fractional rest
        /// is added afterwards so it builds up over calls. Any exception, including one from
        /// ReportProgress, is logged and swallowed, so progress reporting never stops the report.
        /// </summary>
        public static void New_BackgroundWorkerCheckProgress(int weight)
        {
            try
            {
                if (_BackgroundWorker != null)
                {
                    // weight*100 is an int but Total is a Double, so the division is floating.
                    // Weight 200 with Total 1700 gives 11.76: eleven steps now, 0.76 carried.
                    var progressCalculation = weight * 100 / Progress.Total;

                    // The cast truncates, so a call worth 0.9 percent reports nothing at once and
                    // only adds to Value.
                    for (int i = 0; i < (int)progressCalculation; i++)
                    {
                        Progress.Value++;
                        // ReportProgress gets Value cast to int, so the reported percent drops the
                        // fraction Value already holds.
                        _BackgroundWorker.ReportProgress((int)Progress.Value);
                        Thread.Sleep(100);
                    }
                    // Example: Value 10.5 and a 2.5 step. Two increments give 12.5, reporting 11
                    // and 12, and the remaining 0.5 makes Value 13.0.
                    Progress.Value = Progress.Value + (progressCalculation - (int)progressCalculation);
                    App.log.Info("Current Progress is: " + (int)Progress.Value + "%");
                }


            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
        }

        #endregion

        #region "RowsBuilder"

        #region "MS-Office"

        #region "SpeedTest"


        /// <summary>
        /// Builds three tables: speed results, a legend for the internet test server, and public IP
        /// with ISP. Speeds are formatted with the invariant culture, so decimals always use a dot,
        /// for example 12.5.
        /// </summary>
        static string _buildHtmlTableSpeedTest(ClientInfo cIforUi)
        {
            string a = string.Empty;

            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th>" + "Server" + "</th>";
            a += "<th>" + "Download(Mbit/s)" + "</th>";
            a += "<th>" + "Upload(Mbit/s)" + "</th>";
            a += "</tr>";
            a += "</thead>";
            a += "<tbody>";
            var rowSpeed = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";

            StringBuilder sb = new StringBuilder();
            // A null internet result, for example when the test was switched off, gives a row with
            // empty speed cells and no summary entries.
            if (cIforUi.CurrentInfoResultSpeedTestInternet != null)
            {
                sb.Append(String.Format(rowSpeed, "SpeedTest.net(*)",
                    _WithAlert(cIforUi.CurrentInfoResultSpeedTestInternet.GetType(),
                        !cIforUi.CurrentInfoResultSpeedTestInternet.IsSpeedDownloadOk,
                        Convert.ToString(cIforUi.CurrentInfoResultSpeedTestInternet.DownloadSpeed, CultureInfo.InvariantCulture),
                        "System Information - SpeedTest.net Speed Download"),
                    _WithAlert(cIforUi.CurrentInfoResultSpeedTestInternet.GetType(),
                        !cIforUi.CurrentInfoResultSpeedTestInternet.IsSpeedUploadOk,
                        Convert.ToString(cIforUi.CurrentInfoResultSpeedTestInternet.UploadSpeed, CultureInfo.InvariantCulture),
                        "System Information - SpeedTest.net Speed Upload")));
            } else
            {
                sb.Append(String.Format(rowSpeed, "SpeedTest.net(*)",
                  string.Empty,
                  string.Empty));
            }

            if (cIforUi.CurrentInfoResultSpeedTestGalrolix != null)
            {
                // A speed that formats as exactly "0" is shown as "NA". The ok flags still decide
                // the color and summary, so download 0 with IsSpeedDownloadOk false shows a
                // colored NA.
                var downSpeedk = Convert.ToString(cIforUi.CurrentInfoResultSpeedTestGalrolix.DownloadSpeed, CultureInfo.InvariantCulture);
                var upSpeedk = Convert.ToString(cIforUi.CurrentInfoResultSpeedTestGalrolix.UploadSpeed, CultureInfo.InvariantCulture);
                sb.Append(String.Format(rowSpeed, "Galrolix",
                    _WithAlert(cIforUi.CurrentInfoResultSpeedTestGalrolix.GetType(),
                    !cIforUi.CurrentInfoResultSpeedTestGalrolix.IsSpeedDownloadOk,
                        downSpeedk == "0" ? "NA" : downSpeedk,
                        "System Information - Galrolix Speed Download"),
                    _WithAlert(cIforUi.CurrentInfoResultSpeedTestGalrolix.GetType(),
                    !cIforUi.CurrentInfoResultSpeedTestGalrolix.IsSpeedUploadOk,
                        upSpeedk == "0" ? "NA" : upSpeedk,
                        "System Information - Galrolix Speed Upload")));
            }
            else if(!SwitchONSpeedTestGalrolix)
            {
                // Without a result, the row reads "Switch OFF" when the second test is disabled.
                // When the test was enabled but left no result, which also happens when the
                // internet test containing it was off, the row has empty cells.
                sb.Append(String.Format(rowSpeed, "Galrolix","Switch OFF","Switch OFF"));
            }
            else
            {
                sb.Append(String.Format(rowSpeed, "Galrolix",
                  string.Empty,
                  string.Empty));
            }

            var firstTableSpeed = a + sb.ToString() + "</tbody></table>";

            // Legend table for the internet test server, labelled with the same (*) mark as the
            // first speed row.
            string tablesStrings = "<table class=\"wk-table legend\" style=\"width: 35% !important;\" ><thead><tr><th colspan=\"2\" > SpeedTest.net(*) </th></tr></thead><tbody>";
            var row = "<tr><td  >{0}</td><td >{1}</td></tr>";
            StringBuilder sbServer = new StringBuilder();
            // Every legend and connection row falls back to an empty string when the internet
            // result is null, so both tables keep their shape.
            sbServer.Append(String.Format(row, "Server", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.Server : string.Empty));
            sbServer.Append(String.Format(row, "Sponsor", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.Sponsor : string.Empty));
            sbServer.Append(String.Format(row, "Country", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.Country : string.Empty));
            sbServer.Append(String.Format(row, "Latency", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.Latency : string.Empty));
            var firstTable = tablesStrings + sbServer.ToString() + "</tbody></table>";

            string a1 = "<table class=\"wk-table\"><thead><tr><th colspan=\"2\" >Internet Connection</th></tr></thead><tbody>";
            StringBuilder sb1 = new StringBuilder();
            var row1 = "<tr><td>{0}</td><td>{1}</td></tr>";
            sb1.Append(String.Format(row1, "Public IP", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.IP : string.Empty));
            sb1.Append(String.Format(row1, "ISP", cIforUi.CurrentInfoResultSpeedTestInternet != null ? cIforUi.CurrentInfoResultSpeedTestInternet.ISP : string.Empty));
            var secondTable = a1 + sb1.ToString() + "</tbody></table>";

            return firstTableSpeed + firstTable + secondTable;

        }


        #endregion
        #region "UAC"
        /// <summary>
        /// UAC
        /// </summary>
        static string _buildHtmlTableUAC(ClientInfo cIforUi)
        {
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Property" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";

            // Options appear in the dictionary's enumeration order with HTML-encoded values.
            // Nothing here is flagged; the UAC level itself is shown in
            // _buildHtmlTableSystemInformation1.
            foreach (KeyValuePair<string, object> keyValue in cIforUi.InfoUserAccessControl.Options)
            {
                sb.Append(String.Format(row, keyValue.Key, WebUtility.HtmlEncode(keyValue.Value.ToString())));

            }

            string endTable = "</tbody></table>";

            return a + sb.ToString() + endTable;
        }
        #endregion
        #region InternationalOptions
        /// <summary>
        /// Same key/value layout as the UAC table, over the international options dictionary, with
        /// values HTML-encoded.
        /// </summary>
        static string _buildHtmlTableInternationalOptions(ClientInfo cIforUi)
        {
            var list = cIforUi.InfoInternationalOptions.Options;
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Property" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";
            foreach (KeyValuePair<string, object> keyValue in list)
            {
                sb.Append(String.Format(row, keyValue.Key, WebUtility.HtmlEncode(keyValue.Value.ToString())));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion
        #endregion

        #region "MS-Office Versions"
        /// <summary>
        /// Shows Word and Outlook first, each in one of three tiers by display version, then every
        /// Office entry from the list. A version below the minimum gives an alert using the minimum
        /// check. Below the recommended version it gives an orange warning using the full check,
        /// and otherwise an alert using the full check. With thresholds 15.0 and 16.0, version
        /// 15.0.5 lands in the warning tier.
        /// </summary>
        static string _buildHtmlTableMSOffice(List<ClientMachineInfo.InfoMsOffice> infoMsOffice, GalrolixRequisite.GalrolixRequisiteInfoOfficeSuggest infoOfficeSuggest)
        {
            string a = "";
            a += "<table class=\"wk-table\">";
            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Display Name" + "</th>";
            a += "<th>" + "Display Version" + "</th>";
            a += "<th>" + "Bitness" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            // A new bitness object is created and checked on its own; a bitness mismatch is only
            // ever a warning.
            var bitnessInfo = new BitnessInfoOfficeSuggest();

            Version wordVersion;
            // TryParse leaves the Version null on failure, for example for an empty
            // DisplayVersion. A null version skips both threshold comparisons and falls into the
            // last branch.
            Version.TryParse(infoOfficeSuggest.InfoMsWord.DisplayVersion, out wordVersion);
            Version outlookVersion;
            Version.TryParse(infoOfficeSuggest.InfoMsOutLook.DisplayVersion, out outlookVersion);

            string wordVersionCell;
            if (wordVersion != null && wordVersion < infoOfficeSuggest.InformationThresholdWordMin)
            {
                wordVersionCell = _WithAlert(infoOfficeSuggest.InfoMsWord.GetType(),
                    !infoOfficeSuggest.IsCurrentWordGalrolixCompliantMin(),
                    infoOfficeSuggest.InfoMsWord.DisplayVersion, "MS-Office - Current Version WinWord");
            }
            else if (wordVersion != null && wordVersion < infoOfficeSuggest.InformationThresholdWordRec)
            {
                wordVersionCell = _WithWarning(infoOfficeSuggest.InfoMsWord.GetType(),
                    !infoOfficeSuggest.IsCurrentWordGalrolixCompliant(),
                    infoOfficeSuggest.InfoMsWord.DisplayVersion, "MS-Office - Current Version WinWord");
            }
            else
            {
                wordVersionCell = _WithAlert(infoOfficeSuggest.InfoMsWord.GetType(),
                    !infoOfficeSuggest.IsCurrentWordGalrolixCompliant(),
                    infoOfficeSuggest.InfoMsWord.DisplayVersion, "MS-Office - Current Version WinWord");
            }
            // The Word row's label is bold and includes its DisplayName. The third cell is the
            // Word bitness warning, not the Bitness of a listed entry.
            sb.Append(String.Format(row, "<strong>Current Version " + infoOfficeSuggest.InfoMsWord.DisplayName + "</strong>",
                wordVersionCell,
                _WithWarning(bitnessInfo.GetType(), !bitnessInfo.IsCurrentWordBitnessGalrolixCompliant(),
                    bitnessInfo.InfoMsWordBitness, "MS-Office - Current Bitness Word")));

            // Outlook follows the same three tiers as Word, with its own minimum and recommended
            // thresholds and compliance checks.
            string outlookVersionCell;
            if (outlookVersion != null && outlookVersion < infoOfficeSuggest.InformationThresholdOutlookMin)
            {
                outlookVersionCell = _WithAlert(infoOfficeSuggest.InfoMsOutLook.GetType(),
                    !infoOfficeSuggest.IsCurrentOutLookGalrolixCompliantMin(),
                    infoOfficeSuggest.InfoMsOutLook.DisplayVersion, "MS-Office - Current Version Outlook");
            }
            else if (outlookVersion != null && outlookVersion < infoOfficeSuggest.InformationThresholdOutlookRec)
            {
                outlookVersionCell = _WithWarning(infoOfficeSuggest.InfoMsOutLook.GetType(),
                    !infoOfficeSuggest.IsCurrentOutLookGalrolixCompliant(),
                    infoOfficeSuggest.InfoMsOutLook.DisplayVersion, "MS-Office - Current Version Outlook");
            }
            else
            {
                outlookVersionCell = _WithAlert(infoOfficeSuggest.InfoMsOutLook.GetType(),
                    !infoOfficeSuggest.IsCurrentOutLookGalrolixCompliant(),
                    infoOfficeSuggest.InfoMsOutLook.DisplayVersion, "MS-Office - Current Version Outlook");
            }
            sb.Append(String.Format(row, "<strong>Current Version " + infoOfficeSuggest.InfoMsOutLook.DisplayName + "</strong>",
                outlookVersionCell,
                _WithWarning(bitnessInfo.GetType(), !bitnessInfo.IsCurrentOutLookBitnessGalrolixCompliant(),
                    bitnessInfo.InfoMsOutLookBitness, "MS-Office - Current Bitness Outlook")));

            // Raw listing of the collected Office entries after the two checked rows; no checks
            // apply.
            foreach (ClientMachineInfo.InfoMsOffice item in infoMsOffice)
            {
                sb.Append(String.Format(row, item.DisplayName, item.DisplayVersion, item.Bitness));
            }
            string endTable = "</tbody></table>";
            return a + sb.ToString() + endTable;
        }
        #endregion

        #region "MS-Office Addin"
        /// <summary>
        /// Lists add-ins as found, then a fixed legend of LoadBehavior codes that is identical in
        /// every report.
        /// </summary>
        static string _buildHtmlTableMSOfficeAddin(List<ClientMachineInfo.InfoMsOfficeAddIn> infoMsOfficeAddIn)
        {
            string a = "";
            a += "<table class=\"wk-table\">";
            var table1Head = "<thead><tr><th >" + "FriendlyName" + "</th>" +
                             "<th>" + "LoadBehavior(**)" + "</th>" +
                             "<th>" + "OfficeProgram" + "</th>" +
                             "</tr></thead>";
            a += table1Head + "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row1 = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            foreach (ClientMachineInfo.InfoMsOfficeAddIn item in infoMsOfficeAddIn)
            {
                sb.Append(string.Format(row1, item.FriendlyName, item.LoadBehavior
                , item.OfficeProgram));
            }

            var table1End = "</tbody></table>";

            string b = "<table class=\"wk-table legend \" style=\"width: 85% !important;\" >";
            var table2Head = "<thead><tr><th  >" + "LoadBehavior Code(**)" + "</th>" +
                             "<th >" + "Description" + "</th></tr></thead>";
            var table2Body = "<tbody>";
            var row2 = "<tr><td style=\"text-align:center;\"  >{0}</td><td >{1}</td></tr>";

            var sb2 = new StringBuilder();
            sb2.Append(string.Format(row2, "0",
                "Status: Unloaded - Load behavior: Do not load automatically"));
            sb2.Append(string.Format(row2, "1",
                "Status: Loaded - Load behavior: Do not load automatically"));
            sb2.Append(string.Format(row2, "2",
                "Status: Unloaded - Load behavior: Load at startup"));
            sb2.Append(string.Format(row2, "3",
                "Status: Loaded - Load behavior: Load at startup"));
            sb2.Append(string.Format(row2, "8",
                "Status: Unloaded - Load behavior: Load on demand"));
            sb2.Append(string.Format(row2, "9",
                "Status: Loaded - Load behavior: Load on demand"));
            sb2.Append(string.Format(row2, "16",
                "Status: Loaded - Load behavior: Load first time, then load on demand"));
            var table2End = "</tbody></table>";
            string fullTable = b + table2Head + table2Body + sb2 + table2End;

            return a + sb.ToString() + table1End + fullTable;
        }
        #endregion

        #region "SYSTEM INFORMATION"
        /// <summary>
        /// Returns the redemption, Word check-in, Outlook sync and compatibility-mode tables in
        /// that order. The compatibility rows, and their summary rows, are built before the
        /// check-in and sync builders run.
        /// </summary>
        static string _buildHtmlTableSystemGalrolix2(ClientInfo cIforUi)
        {
            string tablesStrings = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Redemption Information</strong></label></div><table class=""wk-table""><thead><tr><th>Name</th><th>Version</th><th>Bitness</th><th>Path</th><th>Installed</th></tr></thead><tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>";
            foreach (InfoGalrolixRedemption item in cIforUi.InfoGalrolixRedemptions)
            {
                // The Installed flag is shown as Yes or No; nothing in the redemption table is
                // flagged.
                sb.Append(String.Format(row, item.Name, item.Version, item.Bitness, item.Path, item.Installed ? "Yes" : "No"));
            }
            string firstTable = tablesStrings + sb.ToString() + "</tbody></table>";

            var compatibilityModeTableHead =
                @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Galrolix File in compatibility Mode</strong></label></div><table class=""wk-table""><thead><tr><th>File Name</th><th>CompatibilityMode</th><th>Installed</th><th>InstallationType</th></tr></thead><tbody>";
            StringBuilder sb1 = new StringBuilder();
            var row1 = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>";
            foreach (InfoGalrolixFilesCompatibilityMode item in cIforUi.InfoGalrolixFilesCompatibilityModes)
            {
                // A file is flagged when IsResourceGalrolix is true, meaning a listed product file is
                // found in compatibility mode. The path is trimmed and HTML-encoded.
                sb1.Append(String.Format(row1, _WithAlert(item.GetType(),
                    item.IsResourceGalrolix, WebUtility.HtmlEncode(item.FullFileName.Trim()), "Galrolix File in compatibility Mode"), item.SettingsMode, item.Exists ? "Yes" : "No", item.Type));
            }
            string secondTable = compatibilityModeTableHead + sb1.ToString() + "</tbody></table>";

            var wordCheckInTable = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Word Automatic CheckIn</strong></label></div>" + _buildHtmlTableWordAutomaticCheckIn(cIforUi);

            var outlookSyncTable = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Outlook Syncronization</strong></label></div>" + _buildHtmlTableOutlookSync(cIforUi);

            return firstTable + wordCheckInTable + outlookSyncTable + secondTable;
        }

        /// <summary>
        /// Three tables: saved user data, checks on the front-end services, and installed product
        /// versions.
        /// </summary>
        static string _buildHtmlTableSystemGalrolix1(ClientInfo cIforUi)
        {
            string tablesStrings = @"<table class=""wk-table""><thead><tr><th >" + "LawFirm" +
                                 "</th>" + "<th>" + "UserName" + "</th><th style=\"text-align: center;\">" + "GalleRex"
                                 + @"</th></tr></thead><tbody>";

            StringBuilder sbKeiValue =
                new StringBuilder();

            var rowKeiValue =
                "<tr><td>{0}</td><td>{1}</td><td  style=\"text-align: center;\" >{2}</td></tr>";

            // A positive KeiValue is shown as the number. Zero or below shows KeiValueDescription
            // instead, and only -3 is flagged, so 0 shows the description as plain text.
            sbKeiValue.Append(String.Format(rowKeiValue,
                cIforUi.InfoGalrolix.Office == null
                    ? "Not Saved by EndUser"
                    : cIforUi.InfoGalrolix.Office,
                cIforUi.InfoGalrolix.UserName == null
                    ? "Not Saved by EndUser"
                    : cIforUi.InfoGalrolix.UserName,
                cIforUi.InfoGalrolix.InfoKeiValue.KeiValue > 0
                    ? cIforUi.InfoGalrolix.InfoKeiValue.KeiValue.ToString()
                    : _WithAlert(cIforUi.InfoGalrolix.InfoKeiValue.GetType(),
                        cIforUi.InfoGalrolix.InfoKeiValue.KeiValue == -3,
                        cIforUi.InfoGalrolix.InfoKeiValue.KeiValueDescription, "System Galrolix")));

            string firstTable = tablesStrings + sbKeiValue.ToString() + "</tbody></table>";

            #region " INFO FRONTEND KLEOSPAGES"
            string tablesStringsFrontEnd = @"<div class=""wk-field-header"" style=""margin-top:0px""><label style=""font-size:14px""><strong>Galrolix Front-End Services</strong></label></div><table class=""wk-table""><thead><tr><th>" + "Service" +
                                 "</th>" + "<th>" + "Status" + "</th>" + "<th>" + "IPAddress" + "</th></tr>"
                                 + @"</thead><tbody>";
            StringBuilder sbFrontEndServices = new StringBuilder();
            var rowFrontEndService = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            foreach (InfoUrlGalrolixService item in cIforUi.InfoUrlGalrolixServices)
            {
                // Status must equal "OK" exactly, case-sensitive, to stay plain. The IP is flagged
                // separately when IsCorrectIPAddress is false, so one service can add two summary
                // rows.
                sbFrontEndServices.Append(String.Format(rowFrontEndService, item.UrlGalrolixService,
                    _WithAlert(item.GetType(),
                        !item.Status.Equals("OK"),
                        item.Status, "System Galrolix - " + item.Name + ", Status: "),
                    _WithAlert(item.GetType(),
                        !item.IsCorrectIPAddress,
                        item.IPAddress, "System Galrolix - " + item.Name + ", IPAddress: ")));
            }
            string secondTable = tablesStringsFrontEnd + sbFrontEndServices + "</tbody></table>";
            #endregion

            #region "INFO GALROLIX INSTALLED VERSION"
            string tablesStringsInstalledVersions = @"<div class=""wk-field-header"" style=""margin-top:0px""><label style=""font-size:14px""><strong>Galrolix Installed Versions</strong></label></div><table class=""wk-table""><thead><tr><th>" + "Product" + "</th>" +
                                      "<th>" + "Country" + "</th>" +
                                      "<th>" + "Version" + "</th>" +
                                      "</tr>"
                                      + @"</thead><tbody>";
            StringBuilder sbInstalledVersions = new StringBuilder();
            var rowInstalledVersion = "<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>";
            // Installed versions are listed as the collector returned them, with no checks.
            foreach (GalrolixVersions item in cIforUi.GalrolixVersions)
            {
                sbInstalledVersions.Append(String.Format(rowInstalledVersion, item.ProductName, item.Country, item.Version));
            }
            string installedVersionsTable = tablesStringsInstalledVersions + sbInstalledVersions + "</tbody></table>";
            #endregion
            return firstTable + secondTable + installedVersionsTable;
        }
        /// <summary>
        /// SYSTEM INFORMATION
        /// </summary>
        static string _buildHtmlTableSystemInformation1(ClientInfo cIforUi)
        {
            // Property/value table of core machine data. Several rows choose between alert and
            // warning by comparing a current value with a minimum and a recommended threshold.
            string a = "";

            a += "<table class=\"wk-table\">";

            a += "<thead>";
            a += "<tr>";
            a += "<th >" + "Property" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td></tr>";
            sb.Append(String.Format(row, "Computer Name", cIforUi.ComputerName));
            sb.Append(String.Format(row, "UserName", cIforUi.UserName));
            sb.Append(String.Format(row, "Processor", cIforUi.Cpu));
            sb.Append(String.Format(row, "MachineId", cIforUi.MachineId));
            sb.Append(String.Format(row, "SmartScreenEnabled", cIforUi.SmartScreenEnabled));
            sb.Append(String.Format(row, "UAC Level", cIforUi.InfoUserAccessControl.UACStatusLevel));
            // The domain is colored when its Status is false, with its Label as the text.
            sb.Append(String.Format(row, "Domain", _WithAlert(cIforUi.ComputerDomain.GetType(), !cIforUi.ComputerDomain.Status, cIforUi.ComputerDomain.Label, "System Information - Domain")));
            bool ifMemoryRespected = cIforUi.GraphicCardMemory.IsRespected();
            string resultGraphicCardComposed = string.Empty;

            // Resolution tiers: if either axis is below the minimum, the alert branch runs; else
            // if either is below the recommended value, the warning branch; else an alert. In
            // every branch the flag is memory-not-respected or resolution-not-respected. Example:
            // 1280x720 against a minimum of 1024x768 takes the first branch because 720 < 768.
            // Values are compared by parsing their ToString output as Int32.
            if (Int32.Parse(cIforUi.GraphicCardResolution.CurrentHorizontalResolution.ToString()) < Int32.Parse(cIforUi.GraphicCardResolution.ThresholdHorizontalVIDEORESOLUTIONMIN.ToString()) ||
                      Int32.Parse(cIforUi.GraphicCardResolution.CurrentVerticalResolution.ToString()) < Int32.Parse(cIforUi.GraphicCardResolution.ThresholdVerticalVIDEORESOLUTIONMIN.ToString())
                      )
            {
                // The summary title names Memory and/or Resolution only for the part that failed,
                // so a resolution-only failure gives a title that ends in ", Resolution".
                resultGraphicCardComposed = _WithAlert(cIforUi.GraphicCardMemory.GetType(),
                                !ifMemoryRespected || !cIforUi.GraphicCardResolution.IsRespected(),
                                cIforUi.GraphicCardText, "System Information - Graphic Card " +
                                (!ifMemoryRespected ? "Memory" : string.Empty)
                                + (!cIforUi.GraphicCardResolution.IsRespectedMinimum() ? ", Resolution" : string.Empty));

            }
            else if (Int32.Parse(cIforUi.GraphicCardResolution.CurrentHorizontalResolution.ToString()) < Int32.Parse(cIforUi.GraphicCardResolution.ThresholdHorizontalVIDEORESOLUTION.ToString()) ||
                      Int32.Parse(cIforUi.GraphicCardResolution.CurrentVerticalResolution.ToString()) < Int32.Parse(cIforUi.GraphicCardResolution.ThresholdVerticalVIDEORESOLUTION.ToString())
                      )
            {
                resultGraphicCardComposed = _WithWarning(cIforUi.GraphicCardMemory.GetType(),
                            !ifMemoryRespected || !cIforUi.GraphicCardResolution.IsRespected(),
                            cIforUi.GraphicCardText, "System Information - Graphic Card " +
                            (!ifMemoryRespected ? "Memory" : string.Empty)
                            + (!cIforUi.GraphicCardResolution.IsRespected() ? ", Resolution" : string.Empty));
            }
            else
            {
                resultGraphicCardComposed = _WithAlert(cIforUi.GraphicCardMemory.GetType(),
                                !ifMemoryRespected || !cIforUi.GraphicCardResolution.IsRespected(),
                                cIforUi.GraphicCardText, "System Information - Graphic Card " +
                                (!ifMemoryRespected ? "Memory" : string.Empty)
                                + (!cIforUi.GraphicCardResolution.IsRespectedMinimum() ? ", Resolution" : string.Empty));
            }
              

            sb.Append(String.Format(row, "Graphic Card", resultGraphicCardComposed));

       
            // Only the IE major version is shown. The color type is the graphic card memory type,
            // so the IE row follows that type's color attribute.
            sb.Append(String.Format(row, "IE", _WithAlert(cIforUi.GraphicCardMemory.GetType(),
                !cIforUi.InfoIE.IsRespected(),
                cIforUi.InfoIE.CurrentIEVersion.Major.ToString(),
                "System Information -  Internet Explorer")));
            sb.Append(String.Format(row, "Proxy", cIforUi.Proxy));

            var bitnessOS = GalrolixPrerequisitesManager.GetBitnessOs();
            // Composed as caption, bitness, "Version" and "Build", joined by " - ". Version and
            // build are left out when empty, and only the bitness part is colored, by its own
            // check.
            var resultBitnessOsComposed = cIforUi.OperatingSystem.Caption + " - " +
          _WithAlert(bitnessOS.GetType(),
            !bitnessOS.IsRespected(),
            bitnessOS.BitNess.ToString(), "System Information -  Operating System Bitness");
            resultBitnessOsComposed += !String.IsNullOrEmpty(cIforUi.OperatingSystem.WinVer_Version)
                ? " - Version " + cIforUi.OperatingSystem.WinVer_Version : string.Empty;
            resultBitnessOsComposed += !String.IsNullOrEmpty(cIforUi.OperatingSystem.WinVer_OSBuild)
                ? " - Build " + cIforUi.OperatingSystem.WinVer_OSBuild : string.Empty;

            string resultOs = string.Empty;
            // The same three tiers as the graphic card, on the OS build number parsed with
            // int.Parse. The whole composed text is wrapped, including the bitness part that is
            // already colored.
            if (int.Parse(cIforUi.OperatingSystem.BuildNumber) < cIforUi.OperatingSystem.ThresholdValueBuildNumberMin)
            {
                resultOs = _WithAlert(cIforUi.OperatingSystem.GetType(),!cIforUi.OperatingSystem.IsRespectedMinimum(),resultBitnessOsComposed, "System Information -  Operating System");
            }
            else if (int.Parse(cIforUi.OperatingSystem.BuildNumber) < cIforUi.OperatingSystem.ThresholdValueBuildNumber)
            {
                resultOs = _WithWarning(cIforUi.OperatingSystem.GetType(), !cIforUi.OperatingSystem.IsRespected(), resultBitnessOsComposed, "System Information -  Operating System");
            }
            else
            {
                resultOs = _WithAlert(cIforUi.OperatingSystem.GetType(),!cIforUi.OperatingSystem.IsRespectedMinimum(), resultBitnessOsComposed, "System Information -  Operating System");

            }

            sb.Append(String.Format(row, "Operating System", resultOs));
            sb.Append(String.Format(row, "BootupState", cIforUi.InfoComputerSystemTimeZone.BootupState));

            string installedMemoryCell = string.Empty;
            // TotalInstalled is round-tripped through ToString and Double.Parse with the current
            // culture and compared with the PRE_MEMORYMIN and PRE_MEMORYRECOMM resource values.
            // With thresholds 4 and 8, 6 GB installed takes the warning branch and 3 GB the alert
            // branch.
            if (Double.Parse(cIforUi.InfoRamStatusMEMORYMINREC.TotalInstalled.ToString()) < Double.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYMIN.ToString())))
            {
                installedMemoryCell = _WithAlert(cIforUi.InfoRamStatusMEMORYMINREC.GetType(),
                            !cIforUi.InfoRamStatusMEMORYMINREC.IsRespected(),
                            Convert.ToString(cIforUi.InfoRamStatusMEMORYMINREC.TotalInstalled, CultureInfo.InvariantCulture), "System Information - Total Installed Memory(GB)");
            }
            else if (Double.Parse(cIforUi.InfoRamStatusMEMORYMINREC.TotalInstalled.ToString()) < Double.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYRECOMM.ToString())))
            {
                installedMemoryCell = _WithWarning(cIforUi.InfoRamStatusMEMORYMINREC.GetType(),
                            !cIforUi.InfoRamStatusMEMORYMINREC.IsRespectedRecomm(),
                            Convert.ToString(cIforUi.InfoRamStatusMEMORYMINREC.TotalInstalled, CultureInfo.InvariantCulture), "System Information - Total Installed Memory(GB)");
            }
            else
            {
                installedMemoryCell = _WithAlert(cIforUi.InfoRamStatusMEMORYMINREC.GetType(),
                            !cIforUi.InfoRamStatusMEMORYMINREC.IsRespected(),
                            Convert.ToString(cIforUi.InfoRamStatusMEMORYMINREC.TotalInstalled, CultureInfo.InvariantCulture), "System Information - Total Installed Memory(GB)");

            }
          



            // Total memory is shown plain. Only installed and free memory are checked, free memory
            // against the Suggestion result.
            string memoryRamCell = string.Format("Installed: {0} GB - Total : {1} GB - Free : {2} GB",
              installedMemoryCell,
              Convert.ToString(cIforUi.InfoRamStatusMEMORYMINREC.Total, CultureInfo.InvariantCulture),
               _WithAlert(cIforUi.InfoRamStatusMEMORYFreeMIN.GetType(),
                            !cIforUi.InfoRamStatusMEMORYFreeMIN.IsRespected(),
                            Convert.ToString(cIforUi.InfoRamStatusMEMORYFreeMIN.TotalFree, CultureInfo.InvariantCulture), "System Information - Total Free Memory(GB)"));

            sb.Append(String.Format(row, "Memory RAM", memoryRamCell));
            // The row is colored when Obsolete is true, with TitleForReport as its text.
            sb.Append(String.Format(row, "Last Window Update", _WithAlert(cIforUi.LastWinUpdateItem.GetType(),
                        cIforUi.LastWinUpdateItem.Obsolete, cIforUi.LastWinUpdateItem.TitleForReport, "System Information - Last Window Update")));
            sb.Append(String.Format(row, "InstallDate", cIforUi.InfoSystemUptime.InstallDate));

            // The color is taken from the RAM status type; the cell reads "yes" or "no".
            sb.Append(String.Format(row, "Windows Update Enabled", _WithAlert(cIforUi.InfoRamStatusMEMORYMINREC.GetType(),
                        !cIforUi.WindowsUpdateServiceEnabled, cIforUi.WindowsUpdateServiceEnabled ? "yes" : "no", "System Information - Windows Update Enabled")));
            // The .NET, Visual C++ and uptime rows are each colored when their IsRespected() is
            // false. The uptime summary title uses the uptime object's Name.
            sb.Append(String.Format(row, ".NET Framework version",
                _WithAlert(cIforUi.InfoGalrolixDotnet.GetType(),
                    !cIforUi.InfoGalrolixDotnet.IsRespected(),
                    cIforUi.InfoGalrolixDotnet.CurrentClientDotnetVersion, "System Information - .Net Version")));
            sb.Append(String.Format(row, "Visual C++ 2015",
                _WithAlert(cIforUi.InfoGalrolixVcpp2015.GetType(),
                    !cIforUi.InfoGalrolixVcpp2015.IsRespected(),
                    cIforUi.InfoGalrolixVcpp2015.CheckerReportMessage, "System Information - Visual C++ 2015")));
            sb.Append(String.Format(row, "System Uptime",
                _WithAlert(cIforUi.InfoSystemUptime.GetType(),
                    !cIforUi.InfoSystemUptime.IsRespected(),
                    cIforUi.InfoSystemUptime.LastUptimeForReport, "System Information - " + cIforUi.InfoSystemUptime.Name)));
            // FastBoot is flagged when the option value is 1 or more, so 0 is the only value that
            // stays plain.
            sb.Append(String.Format(row, "FastBoot",
                _WithAlert(cIforUi.InfoSystemUptime.GetType(), cIforUi.InfoSystemUptime.OptionFastBoot >= 1,
                    cIforUi.InfoSystemUptime.OptionFastBoot.ToString(), "System Information - " + "FastBoot")));
            sb.Append(String.Format(row, "Computer System",
                "Model : " + cIforUi.InfoComputerSystemTimeZone.Model + " - Manufacturer: " + cIforUi.InfoComputerSystemTimeZone.Manufacturer));
            // Shows the description and type of the network connection the collector picked;
            // nothing is checked.
            sb.Append(String.Format(row, "Network Connection used by Galrolix",
                "Description: " + cIforUi.InfoConnectionNetWorkSuggest.InfoConnectionNetWork.ConnectionNetWorkDescription + " - Type: " + cIforUi.InfoConnectionNetWorkSuggest.InfoConnectionNetWork.ConnectionNetWorkType));


            string last = "</tbody></table>";

            return (a + sb.ToString() + last);
        }


        /// <summary>
        /// SYSTEM INFORMATION
        /// </summary>
        static string _buildHtmlTableSystemInformation2(ClientInfo cIforUi)
        {
            //************************ ROW 1.N ************************//
            string tablesStrings = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>" + "Volume Information</strong></label></div>" + @"<table class=""wk-table""><thead><tr><th >" + "Volume" + "</th>" + "<th>" + "Size(GB)" + "</th>" +
                                     "<th>" + "Free Space(GB)" + "</th>" + "<th>" + "Free Space(%)" + "</th>" + "<th>" +
                                     "Used By" +
                                     @"</th></tr></thead><tbody>";

            // Builds the volume, SMART and antivirus tables here and adds the speed-test and time
            // sections from the helpers below, each under its own header.
            StringBuilder sb = new StringBuilder();
            var row = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>";
            // Free space in GB and free space in percent are checked separately, so one volume can
            // add two summary rows. Size and FreeSpace are held in MB and shown in GB.
            foreach (GalrolixRequisiteInfoVolumeHDD item in cIforUi.InfoVolumeWmi)
            {
                // For example, a FreeSpace of 20480 shows as 20. The GB cell uses IsRespected and
                // the percent cell uses IsRespectedSuggestion.
                sb.Append(string.Format(row,
                    item.Volume, item.Size / 1024,

                    _WithAlert(item.GetType(),
                        !item.IsRespected(),
                        (item.FreeSpace / 1024).ToString(),
                        "System Information - Volume Information Free Space(GB)"),

                    _WithAlert(item.GetType(),
                        !item.IsRespectedSuggestion(),
                        item.FreeSpacePerc.ToString(),
                        "System Information - Volume Information Free Space(%)")
                    , item.UsedBy));
            }
            string firstTable = tablesStrings + sb.ToString() + "</tbody></table>";

            #region "ROW 2.N SMARTINFO HDD"
            string smartInfoTableHead = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>HDD smartinfo</strong></label></div>" + @"<table class=""wk-table""><thead><tr><th >" + "Serial Number" + "</th>" + "<th>" + "Model" + "</th><th>" + "Status" + "</th>" + "<th>" + "Type Of Disk" + @"</th></tr></thead><tbody>";


            StringBuilder sb1 = new StringBuilder();
            var row1 = "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>";
            InfoHDD typeOfDisk = null;
            // Disk type is queried once, and only when the OS build is at least
            // PRE_OSBUILDNUMBER_BASE. Every SMART row then shows that same value, or the
            // EnResult.Unknow name when the query was skipped.
            if (Convert.ToInt32(cIforUi.OperatingSystem.BuildNumber) >= Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBER_BASE.ToString())))
                typeOfDisk = GalrolixPrerequisitesManager.GetTypeOfDisk();
            string unknownTypeOfDisk = Convert.ToString(EnResult.Unknow, CultureInfo.InvariantCulture);

            foreach (ClientMachineInfo.HddInfoSmart item in cIforUi.InfoSmartHdd)
            {
                // A null Status counts as healthy and is never flagged. A false Status adds the
                // serial number and model to the summary title.
                var statusValue = (item.Status == null ? true : item.Status.Value);

                sb1.Append(string.Format(row1,
                    item.SerialNumber, item.Model,
                    _WithAlert(item.GetType(),
                        !statusValue, item.StatusDescription,
                        "System Information - HDD smartinfo" +
                        (!statusValue ? " - Serial Number " + item.SerialNumber + " Model " + item.Model : string.Empty)),
                    typeOfDisk != null
                        ? _WithAlert(typeOfDisk.GetType(),
                            !typeOfDisk.IsRespected(),
                            typeOfDisk.ThresholdValue, "System Information - HDD info- Disk Type "
                            + typeOfDisk.ThresholdValue)
                        : unknownTypeOfDisk));

            }
            string secondTable = smartInfoTableHead + sb1.ToString() + "</tbody></table>";
            #endregion

            #region  "ROW 3.N ANTIVIRUS"
            //************************ ROW 3.N ANTIVIRUS ************************//

            string antivirusTableHead = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Antivirus</strong></label></div>" + @"<table class=""wk-table""><thead><tr><th >" + "Name" + "</th>" + "<th>" + "State" + @"</th></tr></thead><tbody>";


            StringBuilder sb2 = new StringBuilder();
            var row2 = "<tr><td>{0}</td><td>{1}</td></tr>";
            // The wrapper decides from the collected antivirus list whether the set meets the
            // requirement and supplies the message used in the summary title.
            var infoAntivirus = new InfoAntivirusSuggest();
            infoAntivirus.ListAntivirus = cIforUi.InfoAntivirus;

            if (!infoAntivirus.IsRespected())
            {
                // Called only for its summary row: the return value is dropped. With empty text,
                // the title is recorded without the " : " separator or a value.
                _WithAlert(infoAntivirus.GetType(), true, string.Empty, "Antivirus - " + infoAntivirus.DiscardMessageToDisplay);
            }

            // The antivirus entries themselves are listed plain; only the combined check above can
            // color anything.
            foreach (ClientMachineInfo.InfoAntivirus item in cIforUi.InfoAntivirus)
            {
                sb2.Append(string.Format(row2, item.DisplayName, item.State));
            }
            string thirdTable = antivirusTableHead + sb2.ToString() + "</tbody></table>";
            #endregion

            // The speed-test helper returns its three tables already joined; only a section header
            // is added here.
            string speedTestTable =
                    @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>SpeedTest</strong></label></div>"
                 + _buildHtmlTableSpeedTest(cIforUi);

            var timeInformationTable = @"<div class=""wk-field-header"" style=""margin-top:25px""><label style=""font-size:14px""><strong>Time information</strong></label></div>" + _buildHtmlTableTimeInformation(cIforUi);


            return firstTable + secondTable + thirdTable + speedTestTable + timeInformationTable;

        }


        /// <summary>
        /// The first row reuses the clock text prepared, and already flagged, in
        /// GetCurrentClientInfo. The offset is shown in minutes as given.
        /// </summary>
        static string _buildHtmlTableTimeInformation(ClientInfo cIforUi)
        {
            string a = "";

            a += "<table class=\"wk-table\">";

            a += "<thead>";
            a += "<tr>";
            a += "<th>" + "Property" + "</th>";
            a += "<th>" + "Value" + "</th>";
            a += "</tr>";
            a += "</thead>";

            a += "<tbody>";
            StringBuilder sb = new StringBuilder();

            var row = "<tr><td>{0}</td><td>{1}</td></tr>";

            sb.Append(String.Format(row, "Time", cIforUi.InfoRealTimeClockForReport));
            sb.Append(String.Format(row, "TimeZone", cIforUi.InfoComputerSystemTimeZone.TimeZone));
            sb.Append(String.Format(row, "Offset", cIforUi.InfoComputerSystemTimeZone.CurrentTimeZone + " (minutes)"));
            sb.Append(String.Format(row, "IsDaylightSavingTime", cIforUi.InfoComputerSystemTimeZone.IsDaylightSavingTime
                ? "Yes"
                : "No"));

            string last = "</tbody></table>";

            return (a + sb.ToString() + last);
        }

        #endregion


        #endregion
        #endregion
        #endregion

        #region "SupportManager"
        /// <summary>
        /// Routes a finished summary row by color: Red to errors, Orange to warnings. Empty rows
        /// and rows whose exact HTML is already present are skipped, so a repeated check with
        /// identical output adds nothing. Any other color is not recorded.
        /// </summary>
        private static void _InsertInListErrorsSummary(string pErrorRowSummary, AlertColor pAlertColor)
        {
            if (pAlertColor == AlertColor.Red
                && !String.IsNullOrEmpty(pErrorRowSummary)
                && !_fListErrorSummary.ContainsKey(pErrorRowSummary)
                )
            {
                _fListErrorSummary.Add(pErrorRowSummary, pAlertColor);
                return;
            }
            if (pAlertColor == AlertColor.Orange
                && !String.IsNullOrEmpty(pErrorRowSummary)
                && !_fListWarningSummary.ContainsKey(pErrorRowSummary)
                )
            {
                _fListWarningSummary.Add(pErrorRowSummary, pAlertColor);
                return;
            }
        }

        /// <summary>
        /// Picks the display color from the first custom attribute on the given type. Its first
        /// constructor argument is cast to AlertColor, stored in alertColor and mapped to the
        /// orange or red hex. A null type, no attributes or no arguments leave Red. For any other
        /// color value, alertColor keeps that value but the red hex is returned.
        /// </summary>
        private static string _ErrorColor(Type reqObjectType, ref AlertColor alertColor)
        {
            string elementHttpErrorRed = "#e5202e";
            alertColor = AlertColor.Red;
            if (reqObjectType != null)
            {
                try
                {
                    string elementHttpErrorOrange = "#ea8f00";

                    // ElementAt(0) is the first attribute in metadata order, so only the first
                    // attribute a type carries can set the color.
                    if (reqObjectType.CustomAttributes.Any() && reqObjectType.CustomAttributes.ElementAt(0) != null)
                    {
                        if (reqObjectType.CustomAttributes.ElementAt(0).ConstructorArguments.Count > 0)
                        {
                            // A non-numeric constructor argument, such as a type or a string,
                            // makes this cast throw. The catch below then logs it and returns red.
                            var alertType = (AlertColor)reqObjectType.CustomAttributes.ElementAt(0).ConstructorArguments[0].Value;
                            alertColor = alertType;
                            if (alertType.Equals(AlertColor.Orange))
                            {
                                return elementHttpErrorOrange;
                            }
                            if (alertType.Equals(AlertColor.Red))
                            {
                                return elementHttpErrorRed;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                    return elementHttpErrorRed;
                }
            }
            return elementHttpErrorRed;

        }

        /// <summary>
        /// With ifAlert false, the text comes back unchanged and nothing is recorded. Otherwise the
        /// text is wrapped in a font tag of the type's color. When a summary title is given, a
        /// _ROW_SUMMARY line is also built from the title, " : " when the text is not empty, the
        /// underlined colored value and the optional threshold. The line goes to the error or
        /// warning dictionary, depending on the color _ErrorColor chose.
        /// </summary>
        private static string _WithAlert(Type reqObjectType, bool ifAlert, string textValueFound, string checkTitleErrorSummary = "", string infoThreshold = "")
        {
            string resultFinal = string.Empty;

            if (ifAlert)
            {
                try
                {
                    AlertColor alertColor = AlertColor.Red;
                    string elementHttpError = _ErrorColor(reqObjectType, ref alertColor);

                    // For example, text 12 with an orange type gives <font
                    // color='#ea8f00'>12</font>, which is also the returned cell.
                    resultFinal = String.Format("<font color='{1}'>{0}</font>", textValueFound, elementHttpError);

                    // When infoThreshold is given, it is appended after the value in the same
                    // color, separated by a comma. Only the summary line uses it, not the returned
                    // cell.
                    string composedHttpErrorValue = !String.IsNullOrEmpty(infoThreshold)
                                        ? ", " + String.Format("<font color='{1}'>{0}</font>", infoThreshold, elementHttpError)
                                        : String.Empty;

                    if (!String.IsNullOrEmpty(checkTitleErrorSummary))
                    {
                        // Without text, the summary title stands alone with no separator; the
                        // antivirus check relies on this.
                        bool checkFirstHtmlError = !String.IsNullOrEmpty(textValueFound);
                        string composedHttpErrorTitle = String.Format("<font color='{1}' style='vertical-align:top;' >{0}</font>", checkTitleErrorSummary + (checkFirstHtmlError ? " : " : string.Empty), elementHttpError);

                        string currentErrorRowSummary = String.Format(_ROW_SUMMARY,
                            composedHttpErrorTitle +
                            (checkFirstHtmlError
                                    ? "<div style=\"text-decoration:underline;display: -webkit-inline-box;\">" + resultFinal + "</div>" + composedHttpErrorValue
                                    : String.Empty
                                ), elementHttpError);

                        // The inner try keeps the colored cell even when recording the row fails;
                        // the failure is only logged.
                        try
                        {
                            _InsertInListErrorsSummary(currentErrorRowSummary, alertColor);
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(String.Format("Unable to insert the '{0}' item into the error list summary", currentErrorRowSummary), ex);
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Any other failure falls back to the unformatted text, so the cell still
                    // shows the value without color.
                    App.log.Error(ee);
                    resultFinal = textValueFound;
                    return resultFinal;
                }

            }
            else
            {
                resultFinal = textValueFound;
            }
            return resultFinal;
        }

        /// <summary>
        /// Same shape as _WithAlert, but always orange. reqObjectType plays no part in the color,
        /// and the row always goes to the warning dictionary. Unlike _WithAlert, a failure while
        /// inserting the row is caught by the outer handler, which returns the plain text.
        /// </summary>
        private static string _WithWarning(Type reqObjectType, bool ifAlert, string textValueFound, string checkTitleErrorSummary = "", string infoThreshold = "")
        {
            string resultFinal = string.Empty;
            if (ifAlert)
            {
                try
                {
                    AlertColor alertColor = AlertColor.Orange;
                    string elementHttpError = "#ea8f00";

                    resultFinal = String.Format("<font color='{1}'>{0}</font>", textValueFound, elementHttpError);

                    string composedHttpErrorValue = !String.IsNullOrEmpty(infoThreshold)
                                        ? ", " + String.Format("<font color='{1}'>{0}</font>", infoThreshold, elementHttpError)
                                        : String.Empty;

                    if (!String.IsNullOrEmpty(checkTitleErrorSummary))
                    {
                        bool checkFirstHtmlError = !String.IsNullOrEmpty(textValueFound);
                        string composedHttpErrorTitle = String.Format("<font color='{1}' style='vertical-align:top;' >{0}</font>", checkTitleErrorSummary + (checkFirstHtmlError ? " : " : string.Empty), elementHttpError);

                        _InsertInListErrorsSummary(String.Format(_ROW_SUMMARY,
                             composedHttpErrorTitle +
                           (checkFirstHtmlError
                                    ? "<div style=\"text-decoration:underline;display: -webkit-inline-box;\">" + resultFinal + "</div>" + composedHttpErrorValue
                                    : String.Empty
                                ), elementHttpError)
                                , alertColor);
                    }
                }
                catch (Exception ee)
                {
                    App.log.Error(ee);
                    resultFinal = textValueFound;
                    return resultFinal;
                }
            }
            else
            {
                resultFinal = textValueFound;
            }
            return resultFinal;
        }

        /// <summary>
        /// Reads the embedded template in full. The manifest name must match the embedded resource
        /// exactly; otherwise GetManifestResourceStream returns null and the StreamReader
        /// constructor throws.
        /// </summary>
        private static string _getTemplateReport()
        {
            string result = String.Empty;

            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "GalleRex.Resources.KEIReport.html";

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))

            using (StreamReader reader = new StreamReader(stream))
            {
                result = reader.ReadToEnd();

            }

            return result;

        }
        #endregion
    }
}
