using log4net;
using NSpeedTest;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// The internet speed test (NSpeedTest) on the lowest-latency server of a country, with its
    /// last result kept in the configuration cache.
    /// </summary>
    public static class KcSpeedTestManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(KcSpeedTestManager));
        private const string CACHE_KIND = "Internet";

        /// <summary>
        /// The last result of IsMinimumSpeedTest; null when it failed.
        /// </summary>
        public static InfoResultSpeedTestInternet CurrentInfoResultSpeedTestInternet { get; set; }

        /// <summary>
        /// When set, receives progress from BackgroundWorkerInitSize on, one step per stage.
        /// </summary>
        public static BackgroundWorker BackgroundWorker { private get; set; }

        public static int BackgroundWorkerInitSize { private get; set; }

        /// <summary>
        /// Reuses the cached result when it is younger than numberMinutesCache, else tests the
        /// servers of defaultCountry for latency, measures download and upload on the best one and
        /// caches the result. Keeps the result in CurrentInfoResultSpeedTestInternet.
        /// </summary>
        /// <returns>True when both minimums are met.</returns>
        public static bool IsMinimumSpeedTest(string defaultCountry, int minDownload, int minUpload, string speedtestConfigUrl, string speedtestServerUrl, int numberMinutesCache, string forDevNoEncrypt)
        {
            var info = new InfoResultSpeedTestInternet();
            if (!CacheNotObsoleteInfoSpeedTest(info, numberMinutesCache, forDevNoEncrypt))
            {
                try
                {
                    _ReportProgress(0);
                    ISpeedTestClient client = new SpeedTestClient(speedtestConfigUrl, speedtestServerUrl);
                    var settings = client.GetSettings();
                    var servers = settings.Servers.Where(a => string.Equals(a.Country, defaultCountry, StringComparison.OrdinalIgnoreCase)).ToList();
                    foreach (var server in servers)
                    {
                        server.Latency = client.TestServerLatency(server);
                    }
                    // No server in the country throws here and the test fails.
                    var best = servers.OrderBy(a => a.Latency).First();
                    _ReportProgress(1);
                    info.DownloadSpeed = Math.Round(client.TestDownloadSpeed(best), 2);
                    _ReportProgress(2);
                    info.UploadSpeed = Math.Round(client.TestUploadSpeed(best), 2);
                    _ReportProgress(3);
                    info.Server = best.Name;
                    info.Sponsor = best.Sponsor;
                    info.Country = best.Country;
                    info.Latency = best.Latency + " ms";
                    info.IP = settings.Ip;
                    info.ISP = settings.Isp;
                    info.TestDateTime = DateTime.Now;
                    ConfigurationCacheManager.SetSpeedTestResult(forDevNoEncrypt, CACHE_KIND, new XElement("Result",
                        new XAttribute("DownloadSpeed", info.DownloadSpeed),
                        new XAttribute("UploadSpeed", info.UploadSpeed),
                        new XAttribute("Server", info.Server ?? string.Empty),
                        new XAttribute("Sponsor", info.Sponsor ?? string.Empty),
                        new XAttribute("Country", info.Country ?? string.Empty),
                        new XAttribute("Latency", info.Latency),
                        new XAttribute("IP", info.IP ?? string.Empty),
                        new XAttribute("ISP", info.ISP ?? string.Empty)));
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    CurrentInfoResultSpeedTestInternet = null;
                    return false;
                }
            }
            info.MIN_DOWNLOAD = minDownload;
            info.MIN_UPLOAD = minUpload;
            CurrentInfoResultSpeedTestInternet = info;
            logger.Info("Internet speed test on " + info.Server + " (" + info.Country + "): download " + info.DownloadSpeed + " Mbps, upload " + info.UploadSpeed + " Mbps");
            return info.IsSpeedDownloadOk && info.IsSpeedUploadOk;
        }

        /// <summary>
        /// Fills infoToFill with the cached result, if any; TestDateTime and DateTimeCached get the
        /// local time of that test.
        /// </summary>
        /// <returns>True when a cached result is younger than numberMinutesCache.</returns>
        public static bool CacheNotObsoleteInfoSpeedTest(InfoResultSpeedTestInternet infoToFill, int numberMinutesCache, string forDevNoEncrypt)
        {
            var cached = ConfigurationCacheManager.GetSpeedTestResult(forDevNoEncrypt, CACHE_KIND, out DateTime dateTimeUtc);
            if (cached == null)
            {
                return false;
            }
            infoToFill.DownloadSpeed = (double)cached.Attribute("DownloadSpeed");
            infoToFill.UploadSpeed = (double)cached.Attribute("UploadSpeed");
            infoToFill.Server = (string)cached.Attribute("Server");
            infoToFill.Sponsor = (string)cached.Attribute("Sponsor");
            infoToFill.Country = (string)cached.Attribute("Country");
            infoToFill.Latency = (string)cached.Attribute("Latency");
            infoToFill.IP = (string)cached.Attribute("IP");
            infoToFill.ISP = (string)cached.Attribute("ISP");
            infoToFill.TestDateTime = dateTimeUtc.ToLocalTime();
            infoToFill.DateTimeCached = infoToFill.TestDateTime;
            return DateTime.UtcNow - dateTimeUtc < TimeSpan.FromMinutes(numberMinutesCache);
        }

        private static void _ReportProgress(int step)
        {
            try
            {
                BackgroundWorker?.ReportProgress(BackgroundWorkerInitSize + step);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
