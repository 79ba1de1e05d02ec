using log4net;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// The speed test against the Galrolix services (KCWebAPIManager), with its last result kept
    /// in the configuration cache.
    /// </summary>
    public static class KcGalrolixSpeedTestManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(KcGalrolixSpeedTestManager));
        private const string CACHE_KIND = "Galrolix";
        private const string NAME = "Speed Test Services Galrolix";

        /// <summary>
        /// The last result of IsMinimumSpeedTest; null when it failed.
        /// </summary>
        public static InfoResultSpeedTest CurrentInfoResultSpeedTestGalrolix { get; set; }

        /// <summary>
        /// When set, receives progress from BackgroundWorkerInitSize on, one step per transfer.
        /// </summary>
        public static BackgroundWorker BackgroundWorker { private get; set; }

        public static int BackgroundWorkerInitSize { private get; set; }

        /// <summary>
        /// Reuses the cached result when it is younger than numberMinutesCache, else measures
        /// download and upload (timeout in seconds) and caches the result. Keeps the result in
        /// CurrentInfoResultSpeedTestGalrolix.
        /// </summary>
        /// <returns>True when both minimums are met.</returns>
        public static bool IsMinimumSpeedTest(string urlGetKeyWebApi, string urlDownload, string urlUpload, int sizeDownload, int sizeUpload, int timeout, int minDownload, int minUpload, int numberMinutesCache, string machineName, string machineId, string forDevNoEncrypt)
        {
            var info = new InfoResultSpeedTest(NAME);
            if (!CacheNotObsoleteInfoSpeedTestGalrolix(info, numberMinutesCache, forDevNoEncrypt))
            {
                try
                {
                    _ReportProgress(0);
                    info.DownloadSpeed = KCWebAPIManager.GetDownloadSpeedOfGalrolix(urlGetKeyWebApi, urlDownload, TimeSpan.FromSeconds(timeout), sizeDownload, machineName, machineId);
                    _ReportProgress(1);
                    info.UploadSpeed = KCWebAPIManager.GetUploadSpeedOfGalrolix(urlGetKeyWebApi, urlUpload, TimeSpan.FromSeconds(timeout), sizeUpload, machineName, machineId);
                    _ReportProgress(2);
                    ConfigurationCacheManager.SetSpeedTestResult(forDevNoEncrypt, CACHE_KIND, new XElement("Result",
                        new XAttribute("DownloadSpeed", info.DownloadSpeed),
                        new XAttribute("UploadSpeed", info.UploadSpeed)));
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    CurrentInfoResultSpeedTestGalrolix = null;
                    return false;
                }
            }
            info.MIN_DOWNLOAD = minDownload;
            info.MIN_UPLOAD = minUpload;
            CurrentInfoResultSpeedTestGalrolix = info;
            logger.Info("Galrolix speed test: download " + info.DownloadSpeed + " Mbps, upload " + info.UploadSpeed + " Mbps");
            return info.IsSpeedDownloadOk && info.IsSpeedUploadOk;
        }

        /// <summary>
        /// Fills infoToFill with the cached speeds, if any.
        /// </summary>
        /// <returns>True when a cached result is younger than numberMinutesCache.</returns>
        public static bool CacheNotObsoleteInfoSpeedTestGalrolix(InfoResultSpeedTest infoToFill, int numberMinutesCache, string forDevNoEncrypt)
        {
            var cached = ConfigurationCacheManager.GetSpeedTestResult(forDevNoEncrypt, CACHE_KIND, out DateTime dateTimeUtc);
            if (cached == null)
            {
                return false;
            }
            infoToFill.DownloadSpeed = (double)cached.Attribute("DownloadSpeed");
            infoToFill.UploadSpeed = (double)cached.Attribute("UploadSpeed");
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
