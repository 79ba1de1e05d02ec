/*
 * Exposes the application's appSettings as static read-only properties, and each one reads its
 * value again on every access. URL settings may contain placeholders that are filled in when read:
 * {URLROOT} from the URLROOT setting, {WEBAPI_APPLICATIONNAME} from its own setting, and, for the
 * update link, also {VERSION} and {PRODUCT_NAME}. The class also takes the host name from the root
 * URL, checks an address against a per-host setting, and sets or reads the log4net file appender's
 * path.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using GalrolixExperienceCommon.Code;
using GalleRex.Properties;

namespace GalleRex.Code
{
    internal class AppConfigManager
    {
        /// <summary>
        /// Web API endpoints go through _getURLWebAPI, so both {URLROOT} and
        /// {WEBAPI_APPLICATIONNAME} are filled in.
        /// </summary>
        public static string URLSPEEDTESTKLEOSSERVICEDOWNLOAD => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLSPEEDTESTKLEOSSERVICEDOWNLOAD.ToString()]);

        public static string URLSPEEDTESTKLEOSSERVICEUPLOAD => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLSPEEDTESTKLEOSSERVICEUPLOAD.ToString()]);

        public static string URLGETKEI => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLGETKEI.ToString()]);

        public static string URLVALIDTOKEN => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLVALIDTOKEN.ToString()]);
        public static string URLPOSTERRORSARCHIVE => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLPOSTERRORSARCHIVE.ToString()]);
        public static string URLINFOSTATUSWAPI => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLINFOSTATUSWAPI.ToString()]);
        public static string URLGETKEYWEBAPI => _getURLWebAPI(ConfigurationManager.AppSettings[EnKeyConfig.URLGETKEYWEBAPI.ToString()]);
        

        /// <summary>
        /// Placeholders are replaced in order: {URLROOT} first, then {WEBAPI_APPLICATIONNAME}. A
        /// missing setting gives null url, and Replace then throws.
        /// </summary>
        private static string _getURLWebAPI(string url)
        {
            return _getURLROOT(url).Replace("{WEBAPI_APPLICATIONNAME}", ConfigurationManager.AppSettings[EnKeyConfig.WEBAPI_APPLICATIONNAME.ToString()]);
        }

        /// <summary>
        /// Fills only {URLROOT}. Any other placeholder stays in the string for the caller to
        /// replace.
        /// </summary>
        private static string _getURLROOT(string url)
        {
            return url.Replace("{URLROOT}", URLROOT);
        }

        /// <summary>
        /// Returned exactly as configured, without the placeholder substitution the nearby URL
        /// properties apply.
        /// </summary>
        public static string URL_DOWNLOAD_QUICKSUPPORT_BLOB => ConfigurationManager.AppSettings[EnKeyConfig.URL_DOWNLOAD_QUICKSUPPORT_BLOB.ToString()];
        public static string URLDOWNLOADPDFCREATORSETUP => _getURLROOT(ConfigurationManager.AppSettings[EnKeyConfig.URLDOWNLOADPDFCREATORSETUP.ToString()]);

        /// <summary>
        /// Fills {URLROOT} first, then {VERSION} with what KCWebAPIManager.WEBAPICLIENTVERSION
        /// returns for the status endpoint, then {PRODUCT_NAME}. Every read makes that call again.
        /// </summary>
        public static string URLDOWNLOADUPDATE
        {
            get 
            {
                string strUrl = _getURLROOT(ConfigurationManager.AppSettings[EnKeyConfig.URLDOWNLOADUPDATE.ToString()]);
                // Spaces become underscores so the name can sit in a URL path. For example, a
                // product name of "Galle Rex" gives "Galle_Rex".
                string strProductName = PRODUCTNAME.Replace(" ", "_");
                return strUrl.Replace("{VERSION}", KCWebAPIManager.WEBAPICLIENTVERSION(URLINFOSTATUSWAPI))
                    .Replace("{PRODUCT_NAME}", strProductName);
            }
        }

        public static string PRODUCTNAME => ConfigurationManager.AppSettings[EnKeyConfig.PRODUCTNAME.ToString()];
        public static string PRODUCTVERSION => ConfigurationManager.AppSettings[EnKeyConfig.PRODUCTVERSION.ToString()];
        public static string AUTOUPDATE => ConfigurationManager.AppSettings[EnKeyConfig.AUTOUPDATE.ToString()];

        public static string URLROOT => ConfigurationManager.AppSettings[EnKeyConfig.URLROOT.ToString()];
        /// <summary>
        /// The pattern accepts only an http or https scheme, a host, and a single trailing slash
        /// with nothing after it, and group 1 captures the host. A root with a path after the host,
        /// or with no trailing slash, does not match, so the property returns an empty string.
        /// </summary>
        public static string HOSTNAMEKLEOS
        {
            get
            {
                string host = string.Empty;

                // Declare a regular expression to check which type of URL
                // (http:, https:...)
                Regex objRegex = new Regex("^https?://([^/]+)/$");

                // Next, check whether the suplied URL matches the format
                // you need. If so, this will return the host name.
                MatchCollection matches = objRegex.Matches(URLROOT);

                if (matches.Count > 0)
                {
                    host = matches[0].Groups[1].Value;
                }

                return host;
            }
        }

        public static string NTPServers => ConfigurationManager.AppSettings[EnKeyConfig.NTPServers.ToString()];

        public static string URLSTESTINTERNETCONNECTION =>
            ConfigurationManager.AppSettings[EnKeyConfig.URLSTESTINTERNETCONNECTION.ToString()];

        /// <summary>
        /// These keys follow the pattern that IPAddressCorrect builds at run time: "IPADDRESS_"
        /// plus the host in upper case.
        /// </summary>
        public static string IPADDRESS_GALROLIX_TELROVO_COM =>
            ConfigurationManager.AppSettings["IPADDRESS_GALROLIX.TELROVO.COM"];

        public static string IPADDRESS_GALROLIX2_TELROVO_COM =>
            ConfigurationManager.AppSettings["IPADDRESS_GALROLIX2.TELROVO.COM"];

        public static bool IPAddressCorrect(string hostName, string currentIPAddress)
        {
            bool bOk = false;

            if (!string.IsNullOrEmpty(hostName) && !string.IsNullOrEmpty(currentIPAddress))
            {
                // The setting key is "IPADDRESS_" plus the host in upper case, so host "galrolix.x"
                // looks up "IPADDRESS_GALROLIX.X". A missing key gives null, so the result is false.
                string strIP = ConfigurationManager.AppSettings["IPADDRESS_" + hostName.ToUpper()];
                // string.Equals is ordinal and case-sensitive. The configured address must
                // therefore match the given text exactly, including any surrounding spaces.
                bOk = currentIPAddress.Equals(strIP);
            }

            return bOk;
        }

        /// <summary>
        /// Assumes the first appender in the log4net repository is a FileAppender, or the cast
        /// throws. ActivateOptions must follow the File change for the appender to switch to the
        /// new path.
        /// </summary>
        public static void SetLogFileName()
        {
            string logFileName = PRODUCTNAME + ".log";
            log4net.Appender.FileAppender appender = (log4net.Appender.FileAppender)log4net.LogManager.GetRepository().GetAppenders()[0];
            appender.File = logFileName;
            appender.ActivateOptions();
        }

        /// <summary>
        /// Looks only at the appenders attached to the root logger and takes the first
        /// FileAppender. Any failure, such as the repository not being a Hierarchy, is logged, and
        /// the property returns an empty string.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                string logFileName = string.Empty;

                try
                {
                    var fileAppender = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository())
                        .Root.Appenders.OfType<log4net.Appender.FileAppender>()
                        .FirstOrDefault();

                    logFileName = fileAppender != null ? fileAppender.File : string.Empty;
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                }

                return logFileName;
            }
        }

        /// <summary>
        /// nameof makes each setting key identical to its property name.
        /// </summary>
        public static string FORDEV_NOENCRYPT => ConfigurationManager.AppSettings[nameof(FORDEV_NOENCRYPT)];
        public static string FORDEV_WITHOUT_SPEEDTEST => ConfigurationManager.AppSettings[nameof(FORDEV_WITHOUT_SPEEDTEST)];
        public static string FORDEV_NOPASSWORDZIP => ConfigurationManager.AppSettings[nameof(FORDEV_NOPASSWORDZIP)];
        public static string FORDEV_NOCACHEZIP => ConfigurationManager.AppSettings[nameof(FORDEV_NOCACHEZIP)];

        /// <summary>
        /// A Force_Localization setting, when present, overrides the current UI culture. Its value
        /// must be a culture name that CultureInfo accepts, or the constructor throws.
        /// </summary>
        public static CultureInfo CULTURE
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (ConfigurationManager.AppSettings["Force_Localization"] != null)
                {
                    culture = new CultureInfo(ConfigurationManager.AppSettings["Force_Localization"]);
                }

                return culture;
            }
        }
    }
}
