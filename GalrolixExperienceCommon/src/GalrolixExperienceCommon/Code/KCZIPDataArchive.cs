/*
 * Collects diagnostic files from the application-data, setup, OffCAT, WinSAT, temp and session-log
 * folders into one zip archive, with an optional password, and checks whether a recent archive can
 * be reused instead. ExistRecentZipErrorLogs looks at the newest archive in the archive folder and
 * either returns its path or deletes the whole folder. CreateZipErrorLogs builds a new archive,
 * calling AddLogFilesGalrolixSetup to pick setup logs and the assistant info object to add its own
 * entries. The archive is saved only when nothing threw outside the per-file catches, and the
 * session log folder is then deleted. Callers may set the static BackgroundWorker so that progress
 * can be reported through it.
 */
using Ionic.Zip;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// Create a Zip file with the errors.
    /// </summary>
    public class KCZIPDataArchive
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(KCZIPDataArchive));
        /// <summary>
        /// Public, static and shared by every caller; while it is null, progress reports are
        /// skipped.
        /// </summary>
        public static BackgroundWorker _BackgroundWorker = null;
        /// <summary>
        /// Prefix of every archive name; ExistRecentZipErrorLogs searches for this prefix plus
        /// "*.ZIP", so changing it changes which archives are found.
        /// </summary>
        static string _NameFileZIP = "ErrorLogs_";

        /// <summary>
        /// Updates the progress.
        /// </summary>
        /// <param name="p">The p.</param>
        static void _BackgroundWorkerCheckProgress(int p)
        {
            // The worker must have WorkerReportsProgress set, otherwise ReportProgress throws
            // InvalidOperationException.
            if (_BackgroundWorker != null)
            {
                _BackgroundWorker.ReportProgress(p);
            }
        }

        static string GetAssemblyShortName()
        {
            // The returned name goes into the archive comment written by CreateZipErrorLogs.
            return Assembly.GetCallingAssembly().GetName().Name;
        }

        /// <summary>
        /// Determines whether [is existing recent zip error log] [the specified last diff.
        /// </summary>
        /// <param name="numberMinutesArchivelive">The last diff.</param>
        /// <param name="archiveDir"></param>
        /// <returns>
        ///   <c>true</c> if [is existing recent zip error log] [the specified last diff]; otherwise, <c>false</c>.
        /// </returns>
        public static bool ExistRecentZipErrorLogs(out string ZIP_Fullname, int numberMinutesArchivelive, string archiveDir)
        {
            var result = false;
            ZIP_Fullname = string.Empty;
            // GetFiles below throws if archiveDir does not exist, and nothing here catches it, so
            // the caller must supply an existing folder.
            var directoryArchive = new DirectoryInfo(archiveDir);
            // Archives are sorted newest first, so the most recent file in the folder decides both
            // reuse and cleanup.
            var archives = directoryArchive.GetFiles(_NameFileZIP + "*.ZIP", SearchOption.TopDirectoryOnly).OrderByDescending(a => a.LastWriteTime).ToArray();
            if (archives.Any())
            {
                var fileOldzip = archives.First();
                // Example: with numberMinutesArchivelive 30, an archive last written 20 minutes
                // ago is reused, while one written 45 minutes ago is not.
                result = DateTime.Now.Subtract(fileOldzip.LastWriteTime).TotalMinutes <= numberMinutesArchivelive;
                if (result)
                {
                    ZIP_Fullname = fileOldzip.FullName;
                    logger.Info("Used a recent Zip file " + ZIP_Fullname + " created at: " + fileOldzip.LastWriteTime.ToUniversalTime() + " (UTC)");
                }
                else
                {
                    // Deletes the whole archive folder recursively, including any other files in
                    // it; result stays false, so the caller is expected to build a new archive.
                    Directory.Delete(archiveDir, true);
                }
            }
            // With no matching archive, the method returns false with an empty path and leaves the
            // folder untouched.
            return result;
        }

        /// <summary>
        /// Create Zip file with the error logs.
        /// </summary>
        /// <param name="directoryLog">The directory log.</param>
        /// <returns></returns>
        public static bool CreateZipErrorLogs(out string ZIP_Fullname, DataArchiveConfig config, GalrolixAssistantInfo galrolixAssistantInfo)
        {
            logger.Info("Creating Zip file");
            var result = false;
            ZIP_Fullname = string.Empty;
            var appFolder = Path.Combine(config.AppDataPath, "Galrolix");
            var logDir = Path.Combine(appFolder, "LOG");
            var profilesDir = Path.Combine(appFolder, "Profiles");
            try
            {
                // The timestamp uses local time to the second, so two archives created within the
                // same second for the same machine get the same name.
                var filenameZip = _NameFileZIP + config.MachineInfo + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".ZIP";
                ZIP_Fullname = Path.Combine(config.ArchiveDir, filenameZip);

                // Nothing is written to disk until Save is called further down.
                using (ZipFile zip = new ZipFile(ZIP_Fullname))
                {
                    try
                    {
                        if (!config.SkipEncryption)
                        {
                            // DotNetZip applies the current Password to entries added after it is
                            // set, so it must be set before any AddDirectory or AddFile call.
                            zip.Password = config.ZipPassword;
                        }
                        /*Session log*/
                        if (Directory.Exists(logDir))
                        {
                            zip.AddDirectory(logDir, "\\Galrolix\\LOG\\");
                        }

                        /*User profiles*/
                        if (Directory.Exists(profilesDir))
                        {
                            zip.AddDirectory(profilesDir, "\\Galrolix\\Profiles\\");
                        }

                        // Creating the folder keeps the GetFiles call below from throwing; the LOG
                        // and Profiles checks above have already run by then.
                        if (!Directory.Exists(appFolder))
                        {
                            Directory.CreateDirectory(appFolder);
                        }

                        /*Config in AppData -> Roaming\Galrolix*/
                        foreach (var file in Directory.GetFiles(appFolder, "*.*", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                // Each file has its own catch, so a file that cannot be added,
                                // such as a locked one, only logs a warning and the loop
                                // continues.
                                zip.AddFile(file, "\\Galrolix");
                            }
                            catch (Exception ex)
                            {
                                logger.Warn(ex.Message);
                            }
                        }

                        // The helper catches its own errors, so a failure there does not stop the
                        // archive.
                        AddLogFilesGalrolixSetup(new DirectoryInfo(config.GalrolixSetupPath), zip);

                        /*GalrolixSetup xml files*/
                        foreach (string file in Directory.Exists(config.GalrolixSetupPath) ? Directory.GetFiles(config.GalrolixSetupPath, "*.xml", SearchOption.TopDirectoryOnly) : new string[0])
                        {
                            try
                            {
                                zip.AddFile(file, "\\GalrolixSetup");
                            }
                            catch (Exception ex)
                            {
                                logger.Warn(ex.Message);
                            }
                        }
                        /*OffCatReports*/
                        var directoryOffCat = Path.Combine(config.AppDataPath, "Microsoft", "OffCAT");
                        var directoryInfoOffCatReports = new DirectoryInfo(directoryOffCat);
                        // The DirectoryInfo is created even for a missing folder; because of
                        // short-circuiting, GetFiles runs only when the folder exists.
                        if (Directory.Exists(directoryOffCat) && directoryInfoOffCatReports.GetFiles().Any())
                        {
                            zip.AddDirectory(directoryOffCat, "OffCAT");
                        }
                        var directoryInfoOffCatLog = new DirectoryInfo(config.OffCatLogDir); // OffCat log files
                        // An empty OffCAT log folder is removed; a missing one is skipped.
                        if (directoryInfoOffCatLog.Exists && !directoryInfoOffCatLog.GetFiles().Any())
                        {
                            // A non-recursive delete: a folder with no files but with subfolders
                            // makes it throw, which ends in the catch below, and the archive is
                            // then not saved.
                            Directory.Delete(config.OffCatLogDir);
                        }

                        /*Session log*/
                        zip.AddDirectory(config.LogDir, "\\");

                        /*Windows Assessment Recommendations*/
                        if (File.Exists(Path.Combine(config.WinSatPathFile, "cpu.xml")) ||
                            File.Exists(Path.Combine(config.WinSatPathFile, "mem.xml")) ||
                            File.Exists(Path.Combine(config.WinSatPathFile, "dwm.xml")))
                        {
                            // Any one of the three assessment files is enough for the whole folder
                            // to be added.
                            zip.AddDirectory(config.WinSatPathFile, "\\System\\WinSatFile\\");
                        }

                        /*application log*/
                        var logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, config.LogFileName);
                        if (File.Exists(logFile))
                        {
                            logger.Debug("last line of this log within the Archive");
                            zip.AddFile(logFile, "\\");
                        }

                        /*setupverifier located in the temp folder*/

                        for (int i = 0; i < Directory.GetFiles(config.TempPath, "setupverifier_main_*.txt", SearchOption.TopDirectoryOnly).Count(); i++)
                        {
                            zip.AddFile(Directory.GetFiles(config.TempPath, "setupverifier_main_*.txt", SearchOption.TopDirectoryOnly)[i], "\\.NETverifier");
                        }

                        // Exceptions thrown while adding the assistant entries also reach the
                        // catch below and prevent the save.
                        galrolixAssistantInfo.AddAssistantInfo(zip);

                        result = true;

                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        result = false;
                    }

                    // When result is false nothing is saved, yet ZIP_Fullname still holds the
                    // planned path, so callers must check the return value before using it.
                    if (result)
                    {
                        zip.Comment = "Generated by: TelroVo - " + GetAssemblyShortName();
                        zip.Save();
                        logger.Info("Created Zip file");
                        // The session log folder is removed only after a successful save, so its
                        // contents are kept in the archive.
                        DeleteLogDir(config.LogDir);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds the log files from galrolix setup folder (LOG *.txt).
        /// </summary>
        /// <param name="directoryInfoAppdataGalrolixSetup">The directory information appdata galrolix setup.</param>
        /// <param name="zip">The zip.</param>
        private static void AddLogFilesGalrolixSetup(DirectoryInfo directoryInfoAppdataGalrolixSetup, ZipFile zip)
        {
            try
            {
                // A null or missing setup folder adds nothing.
                if (directoryInfoAppdataGalrolixSetup != null && directoryInfoAppdataGalrolixSetup.Exists)
                {

                    var logFiles = directoryInfoAppdataGalrolixSetup.GetFiles("LOG *.txt", SearchOption.TopDirectoryOnly);
                    // Group 1 is the run of non-digits after "LOG ", so "LOG KOL
                    // v2019_5060.35_0010.microsoft.txt" yields "KOL v" and "LOG KOLEX
                    // v2019_6060.35_setupverifier.txt" yields "KOLEX v".
                    Regex filenameGetProductName = new Regex(@"^LOG (\D+).+\.txt");
                    // only the last 3 newest modified date of each product log files to add
                    //LOG KOL v2019_5060.35_0010.microsoft.txt 
                    //LOG KOLEX v2019_6060.35_setupverifier.txt

                    var filesList = new List<FileLogkleos>();

                    foreach (var file in logFiles)
                    {
                        // Files that GetFiles returns but the regex rejects, for example those
                        // with a digit right after "LOG ", are left out.
                        if (filenameGetProductName.IsMatch(file.Name))
                        {
                            var fileDetail = new FileLogkleos();
                            fileDetail.DateModified = file.LastWriteTime;
                            fileDetail.FullName = file.FullName;

                            MatchCollection filenameGetProductNameMatches = filenameGetProductName.Matches(file.Name);
                            // IsMatch has already succeeded, so this count is at least one at this
                            // point.
                            if (filenameGetProductNameMatches.Count > 0)
                            {
                                fileDetail.ProductName = filenameGetProductNameMatches[0].Groups[1].Value;
                            }

                            filesList.Add(fileDetail);
                        }
                    }

                    // One entry per distinct product name, taken from the first file in each
                    // group.
                    var productNames = filesList.GroupBy(a => a.ProductName).Select(g => g.First().ProductName).ToArray();
                    for (int i = 0; i < productNames.Length; i++)
                    {
                        var pName = productNames[i];
                        // Keeps at most the three most recently modified files per product; a
                        // product with fewer files adds all of them.
                        foreach (var fileLog in filesList.Where(a => a.ProductName.Equals(pName)).OrderByDescending(b => b.DateModified).Take(3).ToList())
                        {
                            // If an add throws, the catch below ends the whole loop; files already
                            // added stay in the archive.
                            zip.AddFile(fileLog.FullName, "\\GalrolixSetup\\");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Deletes the log dir.
        /// </summary>
        /// <param name="logDir">The log dir.</param>
        private static void DeleteLogDir(string logDir)
        {
            try
            {
                // A recursive delete, so everything under the session log folder goes.
                Directory.Delete(logDir, true);
                logger.InfoFormat("Directory Deleted: {0}", logDir);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // When the delete fails, the error is logged and EncryptFileXml is called;
                // exceptions from that call are not caught here.
                ConfigurationCacheManager.EncryptFileXml();
            }
        }

        /// <summary>
        /// Holds the details of each matched setup log, used only for grouping and sorting in
        /// AddLogFilesGalrolixSetup.
        /// </summary>
        private class FileLogkleos
        {
            public string FullName { get; set; }
            public string ProductName { get; set; }
            public DateTime DateModified { get; set; }
        }

    }
}
