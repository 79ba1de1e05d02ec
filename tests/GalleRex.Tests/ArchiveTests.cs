/*
 * Builds the error-log archive against a sandbox of folders under one temporary root and checks
 * what ends up inside it. The constructor points the environment's folder variables at subfolders
 * of that root, PrepareConfig fills them with one file of each kind and returns a
 * DataArchiveConfig naming them, and each test then calls KCZIPDataArchive, an assistant collector
 * or WindowsErrorInfoManager and reads the result back with DotNetZip. Dispose puts the variables
 * back and deletes the whole root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalrolixExperienceCommon.Code;
using Ionic.Zip;
using Xunit;

namespace GalleRex.Tests
{
    /// <summary>
    /// The error-log archive as KEIAdv builds it: CreateZipErrorLogs, the assistant collectors, AddAppCrashDir.
    /// ApplicationData is XDG_CONFIG_HOME and LocalApplicationData XDG_DATA_HOME on Linux.
    /// </summary>
    public sealed class ArchiveTests : IDisposable
    {
        private const string Password = "secret";
        /// <summary>
        /// The variables read for the special folders; each one is saved before it is redirected
        /// and put back in Dispose.
        /// </summary>
        private static readonly string[] EnvNames = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "TEMP", "ProgramData" };
        /// <summary>
        /// A field initializer, so it runs before the constructor overwrites the variables and
        /// captures the machine's real values, null for any that were unset.
        /// </summary>
        private readonly Dictionary<string, string> _savedEnv = EnvNames.ToDictionary(n => n, Environment.GetEnvironmentVariable);
        private readonly string _root = Directory.CreateTempSubdirectory("galrolix-archive-").FullName;

        public ArchiveTests()
        {
            // Roaming, local, temp and ProgramData folders all resolve inside _root, so the code
            // under test never touches the real profile.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir("roaming"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Dir("local"));
            Environment.SetEnvironmentVariable("TEMP", Dir("temp"));
            Environment.SetEnvironmentVariable("ProgramData", Dir("programdata"));
        }

        public void Dispose()
        {
            foreach (var env in _savedEnv)
            {
                // A saved null deletes the variable again instead of leaving the sandbox path
                // behind.
                Environment.SetEnvironmentVariable(env.Key, env.Value);
            }
            Directory.Delete(_root, true);
        }

        private string Dir(string relative)
        {
            // Creates the folder if it is missing and returns its full path; a folder that already
            // exists is simply returned, so calling this twice is harmless.
            return Directory.CreateDirectory(Path.Combine(_root, relative)).FullName;
        }

        private string Write(string relative, int daysOld = 0)
        {
            var path = Path.Combine(_root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Each file holds its own relative path, so a read-back such as the one for
            // session.log can tell exactly which source file an entry came from.
            File.WriteAllText(path, relative);
            // Moves the modification time back by daysOld days, which is what the tests on log age
            // and archive age rely on.
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysOld));
            return path;
        }

        private void WriteAssistantAppData(string appData)
        {
            // Only config.json is expected as an archive entry; the Documents, Sync and Temp files
            // exist to check that they are listed in the TSV or left out.
            foreach (var file in new[] { "config.json", "Documents/a.docx", "Sync/s.dat", "Temp/t.tmp" })
            {
                Write(Path.Combine(appData, "Solritia Dalnovik/Galrolix Assistant", file));
            }
        }

        /// <summary>Folders as App/ProgramPath give them to KEIAdv, filled with one file of each kind.</summary>
        private DataArchiveConfig PrepareConfig(bool skipEncryption)
        {
            Write("roaming/Galrolix/LOG/session.log");
            Write("roaming/Galrolix/settings.xml");
            Write("local/Solritia Dalnovik/GalrolixSetup/setup.xml");
            for (int i = 1; i <= 4; i++)
            {
                // KOL logs one to four days old; the archive test expects the first three and
                // rejects the four-day-old one.
                Write("local/Solritia Dalnovik/GalrolixSetup/LOG KOL v2019_" + i + ".txt", i);
            }
            // Nine days old, yet the archive test still expects it, so this file is not held to
            // the age limit applied to the KOL logs.
            Write("local/Solritia Dalnovik/GalrolixSetup/LOG KOLEX v2019_1.txt", 9);
            Write("app/LOG/report.html");
            // OffCat exists but stays empty.
            Dir("app/LOG/OffCat");
            WriteAssistantAppData("roaming");
            // WinSatPathFile and LogFileName name files that are never written, so archiving must
            // cope with their absence.
            return new DataArchiveConfig
            {
                MachineInfo = "PC1",
                AppDataPath = Path.Combine(_root, "roaming"),
                ArchiveDir = Dir("Archive"),
                SkipEncryption = skipEncryption,
                ZipPassword = Password,
                GalrolixSetupPath = Path.Combine(_root, "local/Solritia Dalnovik/GalrolixSetup"),
                OffCatLogDir = Path.Combine(_root, "app/LOG/OffCat"),
                LogDir = Path.Combine(_root, "app/LOG"),
                WinSatPathFile = Path.Combine(_root, "temp/WinSatFile"),
                LogFileName = "absent.log",
                TempPath = Path.Combine(_root, "temp"),
                AppCrashIncluded = true,
            };
        }

        private static string ReadEntry(ZipFile zip, string name, string password)
        {
            using (var stream = new MemoryStream())
            {
                // Passing null as the password is how the unencrypted case reads an entry.
                zip[name].ExtractWithPassword(stream, password);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CreateZipErrorLogs_WritesArchiveAndDeletesSessionLog(bool skipEncryption)
        {
            var config = PrepareConfig(skipEncryption);

            Assert.True(KCZIPDataArchive.CreateZipErrorLogs(out var zipName, config, new GalrolixAssistantInfoWindows()));

            // Cutting 18 characters removes a 14-digit timestamp and ".ZIP", e.g.
            // "20240501103000.ZIP", leaving the folder plus the "ErrorLogs_PC1_" prefix built from
            // MachineInfo.
            Assert.Equal(Path.Combine(config.ArchiveDir, "ErrorLogs_PC1_"), zipName.Substring(0, zipName.Length - 18));
            // A successful archive removes LogDir; the failing test checks that it is kept.
            Assert.False(Directory.Exists(config.LogDir));
            using (var zip = ZipFile.Read(zipName))
            {
                // "\\GalrolixSetup\\" + file gives "GalrolixSetup//file" where '\\' is no path separator.
                var names = zip.EntryFileNames.Select(n => n.Replace("//", "/")).ToList();
                foreach (var expected in new[] { "Galrolix/LOG/session.log", "Galrolix/settings.xml", "GalrolixSetup/setup.xml",
                    "GalrolixSetup/LOG KOL v2019_1.txt", "GalrolixSetup/LOG KOL v2019_2.txt", "GalrolixSetup/LOG KOL v2019_3.txt",
                    "GalrolixSetup/LOG KOLEX v2019_1.txt", "report.html", "GalrolixAssistantAppData/config.json" })
                {
                    Assert.Contains(expected, names);
                }
                Assert.DoesNotContain("GalrolixSetup/LOG KOL v2019_4.txt", names);
                // Directory entries are skipped because only file entries carry the encryption
                // flag compared here.
                Assert.All(zip.Entries.Where(e => !e.IsDirectory), e => Assert.Equal(!skipEncryption, e.UsesEncryption));
                Assert.Equal("roaming/Galrolix/LOG/session.log", ReadEntry(zip, "Galrolix/LOG/session.log", skipEncryption ? null : Password));
                if (!skipEncryption)
                {
                    // Proves the entries are really protected by Password and not readable with
                    // any password.
                    Assert.Throws<BadPasswordException>(() => ReadEntry(zip, "report.html", "wrong"));
                }
            }
        }

        [Fact]
        public void CreateZipErrorLogs_MissingSetupAndOffCatFolders_ArchivesTheOtherLogs()
        {
            var config = PrepareConfig(true);
            // Both a missing setup folder and a missing OffCat folder must still give a successful
            // archive of the remaining logs.
            config.GalrolixSetupPath = Path.Combine(_root, "missing");
            Directory.Delete(config.OffCatLogDir);

            Assert.True(KCZIPDataArchive.CreateZipErrorLogs(out var zipName, config, new GalrolixAssistantInfoWindows()));

            using (var zip = ZipFile.Read(zipName))
            {
                var names = zip.EntryFileNames.Select(n => n.Replace("//", "/")).ToList();
                Assert.Contains("Galrolix/LOG/session.log", names);
                Assert.Contains("report.html", names);
            }
        }

        [Fact]
        public void CreateZipErrorLogs_MissingArchiveDir_FailsAndAppCrashLeavesNoArchive()
        {
            var config = PrepareConfig(false);
            // The archive folder does not exist, so CreateZipErrorLogs must fail.
            config.ArchiveDir = Path.Combine(_root, "missing");
            Write("local/CrashDumps/app.exe.1.dmp");

            Assert.False(KCZIPDataArchive.CreateZipErrorLogs(out var zipName, config, new GalrolixAssistantInfoWindows()));
            // Called with the name returned by the failed run, as a caller would; it must not
            // create the archive on its own even though a crash dump exists.
            WindowsErrorInfoManager.AddAppCrashDir(zipName, false, Password);

            Assert.False(File.Exists(zipName));
            Assert.True(Directory.Exists(config.LogDir));
        }

        [Fact]
        public void ExistRecentZipErrorLogs_ReusesNewestRecentArchiveAndDeletesOldOnes()
        {
            var archiveDir = Dir("Archive");
            // One day old, so outside a 30-minute window.
            Write("Archive/ErrorLogs_PC1_20240430103000.ZIP", 1);
            var zipName = Write("Archive/ErrorLogs_PC1_20240501103000.ZIP");
            // Twenty minutes old: within 30 minutes, so this is the archive to reuse.
            File.SetLastWriteTime(zipName, DateTime.Now.AddMinutes(-20));

            Assert.True(KCZIPDataArchive.ExistRecentZipErrorLogs(out var found, 30, archiveDir));
            Assert.Equal(zipName, found);

            File.SetLastWriteTime(zipName, DateTime.Now.AddMinutes(-31));
            // At 31 minutes nothing is recent any more; the name comes back empty and the archive
            // folder itself is gone, not just the old files.
            Assert.False(KCZIPDataArchive.ExistRecentZipErrorLogs(out found, 30, archiveDir));
            Assert.Equal(string.Empty, found);
            Assert.False(Directory.Exists(archiveDir));
        }

        [Fact]
        public void AssistantInfo_AddsAppDataLogsAndProcessListWithoutDocumentSyncTemp()
        {
            // The assistant data is written under both "Application Support" and the roaming root,
            // so both the Mac and the Windows collector find a folder to read.
            WriteAssistantAppData("roaming/Application Support");
            WriteAssistantAppData("roaming");
            Write("local/Galrolix Assistant/SquirrelSetup.log");
            Write("local/Galrolix Assistant/app.ico");
            Write("local/Solritia Dalnovik/Galrolix Assistant/user.config");
            Write("temp/kleosassistant_logs/main.log");
            Write("temp/Redemption/redemption.log");
            var common = new[] { "GalrolixAssistantAppData/config.json", "GalrolixAssistantDocumentSyncTempList.tsv", "AssistantProcesses.txt" };
            // The Windows collector adds the Squirrel, app-settings, temp log and Redemption
            // folders on top of the entries both platforms share.
            var windows = common.Concat(new[] { "GalrolixAssistantSquirrelLogs/SquirrelSetup.log", "GalrolixAssistantAppSettings/user.config",
                "GalrolixAssistantLogs/main.log", "GalrolixAssistantRedemptionLogs/redemption.log" });

            foreach (var (assistant, expected) in new (GalrolixAssistantInfo, IEnumerable<string>)[]
                { (new GalrolixAssistantInfoMac(), common), (new GalrolixAssistantInfoWindows(), windows) })
            {
                using (var zip = new ZipFile())
                {
                    assistant.AddAssistantInfo(zip);
                    // Sorted on both sides and without directory entries, so only the set of file
                    // names counts.
                    Assert.Equal(expected.OrderBy(n => n), zip.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).OrderBy(n => n));
                    // The TSV is read by relative path, so the collector is expected to leave it
                    // in the current working directory.
                    var list = File.ReadAllText("GalrolixAssistantDocumentSyncTempList.tsv");
                    Assert.Contains("a.docx", list);
                    Assert.DoesNotContain("config.json", list);
                }
            }
        }

        [Fact]
        public void AddAppCrashDir_AddsWerAppCrashReportsWithSamePassword()
        {
            // Builds an encrypted archive first, so the crash files are added to an existing,
            // password-protected ZIP.
            KCZIPDataArchive.CreateZipErrorLogs(out var zipName, PrepareConfig(false), new GalrolixAssistantInfoWindows());
            Write("programdata/Microsoft/Windows/WER/ReportArchive/AppCrash_a.exe_1/Report.wer");
            // A NonCritical report, expected to stay out: only AppCrash_ folders and CrashDumps
            // are collected.
            Write("programdata/Microsoft/Windows/WER/ReportQueue/NonCritical_b.exe_2/Report.wer");
            Write("local/Microsoft/Windows/WER/ReportQueue/AppCrash_c.exe_3/Report.wer");
            Write("local/CrashDumps/c.exe.3.dmp");

            WindowsErrorInfoManager.AddAppCrashDir(zipName, false, Password);

            using (var zip = ZipFile.Read(zipName))
            {
                var crash = zip.Entries.Where(e => !e.IsDirectory && e.FileName.StartsWith("AppCrash/")).Select(e => e.FileName).OrderBy(n => n);
                // Each source lands under its own AppCrash subfolder: CrashDumps, LocalAppData or
                // ProgramData.
                Assert.Equal(new[] { "AppCrash/CrashDumps/c.exe.3.dmp", "AppCrash/LocalAppData/ReportQueue/AppCrash_c.exe_3/Report.wer",
                    "AppCrash/ProgramData/ReportArchive/AppCrash_a.exe_1/Report.wer" }, crash);
                Assert.Equal("local/CrashDumps/c.exe.3.dmp", ReadEntry(zip, "AppCrash/CrashDumps/c.exe.3.dmp", Password));
                Assert.Throws<BadPasswordException>(() => ReadEntry(zip, "AppCrash/CrashDumps/c.exe.3.dmp", "wrong"));
                // The entries already in the archive must stay readable with the same password
                // after the crash files are added.
                Assert.Equal("app/LOG/report.html", ReadEntry(zip, "report.html", Password));
            }
        }
    }
}
