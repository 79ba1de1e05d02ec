using Ionic.Zip;
using log4net;
using System;
using System.IO;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// Adds the Windows Error Reporting crash data to the error-log archive.
    /// </summary>
    public static class WindowsErrorInfoManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(WindowsErrorInfoManager));

        /// <summary>
        /// Adds the AppCrash_* reports of WER (machine and user) and the user's CrashDumps folder to an
        /// existing archive. A missing archive is logged and left alone.
        /// </summary>
        /// <param name="zipFullName">The archive written by KCZIPDataArchive.CreateZipErrorLogs.</param>
        /// <param name="skipEncryption">When true the added entries are not encrypted.</param>
        /// <param name="zipPassword">The password of the archive.</param>
        public static void AddAppCrashDir(string zipFullName, bool skipEncryption, string zipPassword)
        {
            try
            {
                if (!File.Exists(zipFullName))
                {
                    logger.Warn("AppCrash data not added, archive not found: " + zipFullName);
                    return;
                }

                // %ProgramData% is read from the environment; on Windows it is the common
                // application data folder.
                var programData = Environment.GetEnvironmentVariable("ProgramData") ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                using (ZipFile zip = ZipFile.Read(zipFullName))
                {
                    // The password must be set before entries are added, as in CreateZipErrorLogs.
                    if (!skipEncryption)
                    {
                        zip.Password = zipPassword;
                    }

                    AddWerReports(zip, programData, "ProgramData");
                    AddWerReports(zip, localAppData, "LocalAppData");

                    var crashDumps = Path.Combine(localAppData, "CrashDumps");
                    if (Directory.Exists(crashDumps))
                    {
                        zip.AddDirectory(crashDumps, "\\AppCrash\\CrashDumps\\");
                    }

                    zip.Save();
                    logger.Info("AppCrash data added to " + zipFullName);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Adds the AppCrash_* folders of Microsoft\Windows\WER\ReportArchive and ReportQueue under
        /// AppCrash\&lt;zipDir&gt;\&lt;folder&gt;.
        /// </summary>
        private static void AddWerReports(ZipFile zip, string rootDir, string zipDir)
        {
            foreach (var reportDir in new[] { "ReportArchive", "ReportQueue" })
            {
                var werDir = Path.Combine(rootDir, "Microsoft", "Windows", "WER", reportDir);
                if (Directory.Exists(werDir))
                {
                    foreach (var dir in Directory.GetDirectories(werDir, "AppCrash_*", SearchOption.TopDirectoryOnly))
                    {
                        zip.AddDirectory(dir, "\\AppCrash\\" + zipDir + "\\" + reportDir + "\\" + Path.GetFileName(dir) + "\\");
                    }
                }
            }
        }
    }
}
