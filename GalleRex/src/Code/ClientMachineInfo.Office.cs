/*
 * Reads the registry and executable files to report the installed Office applications and
 * products, Office add-ins, the Click-to-Run update channel, installed programs and browser
 * versions. Public methods build the result objects and leave the registry work to private
 * helpers: _forEachUninstallEntry walks the Uninstall lists, _getAppPath finds executables through
 * App Paths, and _getAddIns lists add-ins. _getOfficeAddInChecks builds on GetCurrentOfficeInfo
 * and _getAddIns to turn their results into OK/KO rows. Most public methods catch and log their
 * exceptions, returning empty or partly filled results instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GalleRex
{
    /// <summary>
    /// Office applications, Office products, add-ins, installed programs and browser versions.
    /// </summary>
    public static partial class ClientMachineInfo
    {
        /// <summary>
        /// Click-to-Run configuration key, read by GetInfoMsOffice (Platform), GetOffice365Channel
        /// and _getOfficeType (ProductReleaseIds); each reads it from the 64-bit machine view.
        /// </summary>
        private const string _C2R_CONFIGURATION = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";

        #region Browsers
        /// <summary>
        /// File version of Internet Explorer (svcVersion on IE10 and later, else Version); empty
        /// when not found.
        /// </summary>
        public static string GetIExplorerVersion()
        {
            // A missing key or a registry error both end in string.Empty below, so callers cannot
            // tell them apart.
            try
            {
                // The 64-bit view is opened explicitly so a 32-bit process still reads the native
                // key; on a 32-bit system the API falls back to the 32-bit view.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                {
                    if (key != null)
                        return Convert.ToString(key.GetValue("svcVersion") ?? key.GetValue("Version"));
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// File version of chrome.exe, e.g. "139.0.7258.139"; null when Chrome is not installed.
        /// </summary>
        public static string GetChromeVersion()
        {
            // _getAppPath returns null when chrome.exe is not registered or the file is gone, and
            // _getFileVersion passes that null on.
            return _getFileVersion(_getAppPath("chrome.exe"));
        }

        /// <summary>
        /// File version of msedge.exe; null when Edge is not installed.
        /// </summary>
        public static string GetEdgeVersion()
        {
            return _getFileVersion(_getAppPath("msedge.exe"));
        }
        #endregion

        #region Office
        /// <summary>
        /// Office application ("Word", "Outlook", "Excel") found through its App Paths
        /// registration: exe path, version and bitness of the exe, edition. Never null; every text
        /// is empty and Installed false when the application is not installed.
        /// </summary>
        public static InfoMsOffice GetCurrentOfficeInfo(string officeApplication)
        {
            // Texts start as string.Empty rather than null, so an early return still gives callers
            // displayable fields.
            var info = new InfoMsOffice { DisplayName = officeApplication, DisplayVersion = string.Empty, Bitness = string.Empty, FullName = string.Empty, OfficeType = string.Empty };
            try
            {
                // Only Word's executable name differs from the application name; "Outlook" becomes
                // "OUTLOOK.EXE" and "Excel" becomes "EXCEL.EXE".
                string exe = officeApplication.Equals("Word", StringComparison.OrdinalIgnoreCase) ? "WINWORD.EXE" : officeApplication.ToUpperInvariant() + ".EXE";
                string path = _getAppPath(exe);
                if (string.IsNullOrEmpty(path))
                    return info;

                var fileVersion = FileVersionInfo.GetVersionInfo(path);
                info.FullName = path;
                info.Installed = true;
                info.DisplayName = string.IsNullOrEmpty(fileVersion.FileDescription) ? officeApplication : fileVersion.FileDescription;
                // The version is built from the numeric parts so it is always four dotted numbers;
                // _getOfficeAddInChecks relies on this when it calls Version.Parse.
                info.DisplayVersion = fileVersion.FileMajorPart + "." + fileVersion.FileMinorPart + "." + fileVersion.FileBuildPart + "." + fileVersion.FilePrivatePart;
                info.Bitness = _getExeBitness(path);
                // Both the path and the major version are passed because Click-to-Run
                // installations are told apart by their "\root\" folder rather than by version.
                info.OfficeType = _getOfficeType(path, fileVersion.FileMajorPart);
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return info;
        }

        /// <summary>
        /// Office products in the Uninstall lists ("Microsoft Office ...", "Microsoft 365 ...").
        /// Click-to-Run products take the bitness of the Click-to-Run platform.
        /// </summary>
        public static List<InfoMsOffice> GetInfoMsOffice()
        {
            var list = new List<InfoMsOffice>();
            try
            {
                // Read once before the loop; a missing value becomes an empty string through
                // Convert.ToString, which makes every product fall back to the bitness of its
                // Uninstall source.
                string c2rPlatform = Convert.ToString(_getLocalMachineValue(_C2R_CONFIGURATION, "Platform"));
                _forEachUninstallEntry((key, installationType) =>
                {
                    string displayName = Convert.ToString(key.GetValue("DisplayName"));
                    // DisplayName is never null here, because Convert.ToString of a null object
                    // gives an empty string, and the helper already skipped entries without a
                    // name.
                    if (!displayName.StartsWith("Microsoft Office") && !displayName.StartsWith("Microsoft 365"))
                        return;

                    // Click-to-Run products are recognised by their uninstall command referring to
                    // OfficeClickToRun; MSI products keep "x64", "x86" or "User" from the list
                    // they were found in.
                    bool clickToRun = Convert.ToString(key.GetValue("UninstallString")).IndexOf("OfficeClickToRun", StringComparison.OrdinalIgnoreCase) >= 0;
                    list.Add(new InfoMsOffice
                    {
                        DisplayName = displayName,
                        DisplayVersion = Convert.ToString(key.GetValue("DisplayVersion")),
                        Bitness = clickToRun && !string.IsNullOrEmpty(c2rPlatform) ? c2rPlatform : installationType,
                        Installed = true
                    });
                });
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// Click-to-Run update channel: products (Type), channel name and CDNBaseUrl. A channel set
        /// by policy (UpdateChannel) wins over the installation channel. Empty texts without
        /// Click-to-Run.
        /// </summary>
        public static InfoOffice365Channels GetOffice365Channel()
        {
            var info = new InfoOffice365Channels { Type = string.Empty, Channel = string.Empty, CDNBaseUrl = string.Empty };
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(_C2R_CONFIGURATION))
                {
                    // Without Click-to-Run the key is absent and the three empty texts set above
                    // are returned.
                    if (key == null)
                        return info;

                    info.Type = Convert.ToString(key.GetValue("ProductReleaseIds"));
                    info.CDNBaseUrl = Convert.ToString(key.GetValue("CDNBaseUrl"));
                    // A policy UpdateChannel, when set, replaces CDNBaseUrl as the URL whose
                    // channel id is looked up.
                    string channelUrl = Convert.ToString(key.GetValue("UpdateChannel"));
                    if (string.IsNullOrEmpty(channelUrl))
                        channelUrl = info.CDNBaseUrl;
                    info.Channel = _getChannelName(channelUrl);
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return info;
        }

        /// <summary>
        /// COM add-ins registered for Word, Excel, Outlook and PowerPoint (per user and per
        /// machine) with their LoadBehavior code.
        /// </summary>
        public static List<InfoMsOfficeAddIn> GetInfoMsOfficeAddIn()
        {
            var list = new List<InfoMsOfficeAddIn>();
            // Each program is queried separately and _getAddIns catches its own errors, so a
            // failure for one program does not drop the add-ins of the others.
            foreach (var program in new[] { "Word", "Excel", "Outlook", "PowerPoint" })
            {
                list.AddRange(_getAddIns(program));
            }
            return list;
        }

        /// <summary>
        /// Word performs the automatic check-in through its add-ins: one row for the items Word
        /// has disabled after a crash, then one row per add-in, OK when it loads at startup.
        /// </summary>
        public static List<InfoCheckResult> GetInfoWordAutomaticCheckIn()
        {
            return _getOfficeAddInChecks(OfficeApplication.Word.ToString());
        }

        /// <summary>
        /// Same checks for Outlook, whose add-ins perform the synchronization.
        /// </summary>
        public static List<InfoCheckResult> GetOutlookSync()
        {
            return _getOfficeAddInChecks(OfficeApplication.Outlook.ToString());
        }
        #endregion

        #region Installed programs
        public static List<InfoInstalledPrograms> GetInfoInstalledPrograms()
        {
            var list = new List<InfoInstalledPrograms>();
            try
            {
                _forEachUninstallEntry((key, installationType) =>
                {
                    list.Add(new InfoInstalledPrograms
                    {
                        DisplayName = Convert.ToString(key.GetValue("DisplayName")),
                        DisplayVersion = Convert.ToString(key.GetValue("DisplayVersion")),
                        InstallDate = Convert.ToString(key.GetValue("InstallDate")),
                        Publisher = Convert.ToString(key.GetValue("Publisher")),
                        InstallationType = installationType
                    });
                });
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            // Sorting happens after the try block, so a list cut short by an exception is still
            // returned in DisplayName order.
            return list.OrderBy(a => a.DisplayName).ToList();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Calls action for every visible entry (DisplayName set, not a system component) of the
        /// machine Uninstall lists of both registry views and of the user's list.
        /// </summary>
        private static void _forEachUninstallEntry(Action<RegistryKey, string> action)
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // Item3 is the installation type passed to the action: "x86" for the 32-bit machine
            // view and "User" for the current user's list.
            var sources = new List<Tuple<RegistryHive, RegistryView, string>>
            {
                Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry32, "x86"),
                Tuple.Create(RegistryHive.CurrentUser, RegistryView.Default, "User")
            };
            // The 64-bit machine list is inserted first, so on a 64-bit system the order is x64,
            // x86, then User.
            if (Environment.Is64BitOperatingSystem)
                sources.Insert(0, Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry64, "x64"));

            foreach (var source in sources)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(source.Item1, source.Item2))
                using (var key = baseKey.OpenSubKey(uninstall))
                {
                    if (key == null)
                        continue;
                    foreach (var name in key.GetSubKeyNames())
                    {
                        using (var entry = key.OpenSubKey(name))
                        {
                            // Entries without a DisplayName or flagged SystemComponent=1 are
                            // hidden from the user's program list and are skipped here too.
                            if (entry == null || string.IsNullOrEmpty(Convert.ToString(entry.GetValue("DisplayName")))
                                || Convert.ToInt32(entry.GetValue("SystemComponent", 0)) == 1)
                                continue;
                            action(entry, source.Item3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full path registered under App Paths for exeName (user, then 64-bit and 32-bit machine
        /// view); null when not registered or the file is missing.
        /// </summary>
        private static string _getAppPath(string exeName)
        {
            try
            {
                // The default value of an App Paths key holds the full executable path.
                string subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exeName;
                // Sources are tried in order (user, 64-bit machine, 32-bit machine); the first one
                // that gives an existing file wins.
                foreach (var source in new[] { Tuple.Create(RegistryHive.CurrentUser, RegistryView.Default), Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry64), Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry32) })
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(source.Item1, source.Item2))
                    using (var key = baseKey.OpenSubKey(subKey))
                    {
                        // A missing key gives an empty string through Convert.ToString; the quotes
                        // are trimmed because some registrations wrap the path in them.
                        string path = Convert.ToString(key?.GetValue(string.Empty)).Trim('"');
                        if (!string.IsNullOrEmpty(path) && File.Exists(path))
                            return path;
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Turns a path into a four-part version such as "139.0.7258.139"; null when the path is
        /// empty or reading the version fails.
        /// </summary>
        private static string _getFileVersion(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            try
            {
                var version = FileVersionInfo.GetVersionInfo(path);
                return version.FileMajorPart + "." + version.FileMinorPart + "." + version.FileBuildPart + "." + version.FilePrivatePart;
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the key or the value is missing; callers wrap the result in
        /// Convert.ToString to get an empty string instead.
        /// </summary>
        private static object _getLocalMachineValue(string subKey, string name)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(subKey))
            {
                return key?.GetValue(name);
            }
        }

        /// <summary>
        /// "x86" when the PE header machine type is i386 (0x14c), otherwise "x64".
        /// </summary>
        private static string _getExeBitness(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                // Offset 0x3C of the DOS header holds the file offset of the PE header.
                reader.BaseStream.Seek(0x3C, SeekOrigin.Begin);
                // Adding 4 skips the "PE\0\0" signature and lands on the COFF Machine field, a
                // 16-bit value.
                reader.BaseStream.Seek(reader.ReadInt32() + 4, SeekOrigin.Begin);
                return reader.ReadUInt16() == 0x14c ? "x86" : "x64";
            }
        }

        /// <summary>
        /// Edition of the Office installation holding exePath: for Click-to-Run (a "\root\" path)
        /// taken from ProductReleaseIds ("365", "2024", "2021", "2019"), otherwise from the major
        /// version (16 = 2016, 15 = 2013, 14 = 2010).
        /// </summary>
        private static string _getOfficeType(string exePath, int major)
        {
            // Click-to-Run installs place the executables under a "root" folder, so the edition is
            // taken from the release ids instead of the version number.
            if (exePath.IndexOf(@"\root\", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string ids = Convert.ToString(_getLocalMachineValue(_C2R_CONFIGURATION, "ProductReleaseIds"));
                // "365" is tested first, so "O365ProPlusRetail" gives "365" even when other ids
                // are listed; otherwise "ProPlus2021Volume" gives "2021", the years being tried
                // newest first.
                if (ids.Contains("365"))
                    return "365";
                foreach (var year in new[] { "2024", "2021", "2019" })
                {
                    if (ids.Contains(year))
                        return year;
                }
            }
            // Reached for MSI installs and for Click-to-Run ids that match none of the above;
            // major 16 gives "2016", and an unlisted major such as 12 is returned as "12".
            switch (major)
            {
                case 16: return "2016";
                case 15: return "2013";
                case 14: return "2010";
                default: return major.ToString();
            }
        }

        /// <summary>
        /// Name of the channel whose id appears in the CDN or policy URL.
        /// </summary>
        private static string _getChannelName(string channelUrl)
        {
            var channels = new Dictionary<string, string>
            {
                { "492350f6-3a01-4f97-b9c0-c7c6ddf67d60", "Current Channel" },
                { "64256afe-f5d9-4f86-8936-8840a6a4f5be", "Current Channel (Preview)" },
                { "55336b82-a18d-4dd6-b5f6-9e5095c314a6", "Monthly Enterprise Channel" },
                { "7ffbc6bf-bc32-4f92-8982-f9dd17fd3114", "Semi-Annual Enterprise Channel" },
                { "b8f9b850-328d-4355-9145-c59439a0c4cf", "Semi-Annual Enterprise Channel (Preview)" },
                { "5440fd1f-7ecb-4221-8110-145efaa6372f", "Beta Channel" },
                { "f2e724c1-748f-4b47-8fb8-8e0d210e9208", "Office LTSC 2019" },
                { "5030841d-c919-4594-8d2d-84ae4f96e58e", "Office LTSC 2021" },
                { "7983bac0-e531-40cf-be00-fd24fe66619c", "Office LTSC 2024" }
            };
            // The id is matched as a substring anywhere in the URL, ignoring case, so a CDN URL
            // ending in "/492350f6-3a01-4f97-b9c0-c7c6ddf67d60" gives "Current Channel".
            var channel = channels.FirstOrDefault(a => channelUrl.IndexOf(a.Key, StringComparison.OrdinalIgnoreCase) >= 0);
            // With no match, FirstOrDefault returns a default pair whose Value is null, so the URL
            // itself is returned, and an empty URL gives an empty name.
            return channel.Value ?? channelUrl;
        }

        /// <summary>
        /// Add-ins of one Office program from Software\Microsoft\Office\program\Addins of the user
        /// and of both machine registry views.
        /// </summary>
        private static List<InfoMsOfficeAddIn> _getAddIns(string program)
        {
            var list = new List<InfoMsOfficeAddIn>();
            try
            {
                // The user hive and the 64-bit machine view are always read, and the 32-bit
                // machine view is added on a 64-bit system.
                var sources = new List<Tuple<RegistryHive, RegistryView>> { Tuple.Create(RegistryHive.CurrentUser, RegistryView.Default), Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry64) };
                if (Environment.Is64BitOperatingSystem)
                    sources.Add(Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry32));

                foreach (var source in sources)
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(source.Item1, source.Item2))
                    using (var key = baseKey.OpenSubKey(@"Software\Microsoft\Office\" + program + @"\Addins"))
                    {
                        if (key == null)
                            continue;
                        foreach (var progId in key.GetSubKeyNames())
                        {
                            using (var addIn = key.OpenSubKey(progId))
                            {
                                // A subkey that cannot be opened, for example one deleted during
                                // the enumeration, is skipped.
                                if (addIn == null)
                                    continue;
                                string friendlyName = Convert.ToString(addIn.GetValue("FriendlyName"));
                                list.Add(new InfoMsOfficeAddIn
                                {
                                    FriendlyName = string.IsNullOrEmpty(friendlyName) ? progId : friendlyName,
                                    LoadBehavior = Convert.ToString(addIn.GetValue("LoadBehavior")),
                                    OfficeProgram = program
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// Rows "OK"/"KO": the program is installed, its Resiliency\DisabledItems list is empty,
        /// and each of its add-ins loads at startup (LoadBehavior 3).
        /// </summary>
        private static List<InfoCheckResult> _getOfficeAddInChecks(string program)
        {
            var list = new List<InfoCheckResult>();
            try
            {
                var office = GetCurrentOfficeInfo(program);
                // When the program is not installed a single KO row is returned, with no
                // disabled-items or add-in rows.
                if (!office.Installed)
                {
                    list.Add(new InfoCheckResult { Result = "KO", Description = program + " is not installed" });
                    return list;
                }

                // Office keeps per-user settings under "major.0": a DisplayVersion of
                // "16.0.17928.20114" gives "16.0", so the key read is
                // Office\16.0\Word\Resiliency\DisabledItems.
                string version = Version.Parse(office.DisplayVersion).Major + ".0";
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\" + version + @"\" + program + @"\Resiliency\DisabledItems"))
                {
                    // Each value under DisabledItems is one item the program disabled; a missing
                    // key counts as none, giving OK.
                    int disabled = key?.ValueCount ?? 0;
                    list.Add(new InfoCheckResult
                    {
                        Result = disabled == 0 ? "OK" : "KO",
                        Description = disabled == 0 ? "No item disabled by " + program : disabled + " item(s) disabled by " + program + " (File > Options > Add-ins > Disabled Items)"
                    });
                }

                foreach (var addIn in _getAddIns(program))
                {
                    list.Add(new InfoCheckResult
                    {
                        Result = addIn.LoadBehavior == "3" ? "OK" : "KO",
                        Description = addIn.FriendlyName + " - LoadBehavior " + addIn.LoadBehavior
                    });
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }
        #endregion
    }
}
