using GalleRex.Code;
using GalrolixExperienceCommon.Code;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Management;

namespace GalleRex
{
    /// <summary>
    /// Volumes and the Application event log export.
    /// </summary>
    public static partial class ClientMachineInfo
    {
        private const string _APPLICATION_ERRORS_FILE = "ApplicationErrors.evtx";

        /// <summary>
        /// The volumes the checks need: the Windows drive (%windir%) and the Galrolix drive
        /// (%LOCALAPPDATA%), once each, Volume being the lower-case letter without colon.
        /// galrolixBrowser selects the browser-edition thresholds.
        /// </summary>
        public static List<GalrolixRequisiteInfoVolumeHDD> GetInfoVolumeLetter(bool galrolixBrowser = false)
        {
            var list = new List<GalrolixRequisiteInfoVolumeHDD>();
            try
            {
                foreach (var used in new[] { Tuple.Create("windir", "Windows"), Tuple.Create("LOCALAPPDATA", "Galrolix") })
                {
                    string path = Environment.GetEnvironmentVariable(used.Item1);
                    if (string.IsNullOrEmpty(path))
                        continue;

                    string letter = path.Substring(0, 1).ToLower();
                    var item = list.FirstOrDefault(a => a.Volume == letter);
                    if (item != null)
                        item.UsedBy += ", " + used.Item2;
                    else
                        list.Add(new GalrolixRequisiteInfoVolumeHDD(galrolixBrowser) { Volume = letter, UsedBy = used.Item2 });
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// Every local fixed volume with a drive letter (Win32_Volume), size and free space in MB,
        /// free percentage and what it is used by; Volume is the upper-case letter.
        /// </summary>
        public static List<GalrolixRequisiteInfoVolumeHDD> GetInfoVolumeWmi()
        {
            var list = new List<GalrolixRequisiteInfoVolumeHDD>();
            try
            {
                var usedBy = GetInfoVolumeLetter();
                using (var searcher = new ManagementObjectSearcher("SELECT DriveLetter, Capacity, FreeSpace FROM Win32_Volume WHERE DriveType = 3 AND DriveLetter IS NOT NULL"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        ulong capacity = Convert.ToUInt64(mo["Capacity"]);
                        if (capacity == 0)
                            continue;

                        ulong freeSpace = Convert.ToUInt64(mo["FreeSpace"]);
                        string letter = Convert.ToString(mo["DriveLetter"]).Substring(0, 1).ToLower();
                        list.Add(new GalrolixRequisiteInfoVolumeHDD(false)
                        {
                            Volume = letter.ToUpper(),
                            Size = capacity / 1024 / 1024,
                            FreeSpace = freeSpace / 1024 / 1024,
                            FreeSpacePerc = freeSpace * 100 / capacity,
                            UsedBy = usedBy.FirstOrDefault(a => a.Volume == letter)?.UsedBy ?? string.Empty
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list.OrderBy(a => a.Volume).ToList();
        }

        /// <summary>
        /// Exports the errors of the Application log of the last 7 days to
        /// ProgramPath.EventsDir\ApplicationErrors.evtx and counts the AppCrash events in it
        /// (provider "Application Error", event 1000): one item per exported file.
        /// </summary>
        public static List<InfoEventLogs> SaveApplicationErrorsEvtx()
        {
            var list = new List<InfoEventLogs>();
            try
            {
                string file = Path.Combine(ProgramPath.EventsDir, _APPLICATION_ERRORS_FILE);
                if (File.Exists(file))
                    File.Delete(file);

                EventLogSession.GlobalSession.ExportLogAndMessages("Application", PathType.LogName,
                    "*[System[(Level=1 or Level=2) and TimeCreated[timediff(@SystemTime) <= 604800000]]]", file);

                int crashes = 0;
                var query = new EventLogQuery(file, PathType.FilePath, "*[System[Provider[@Name='Application Error'] and EventID=1000]]");
                using (var reader = new EventLogReader(query))
                {
                    for (EventRecord record = reader.ReadEvent(); record != null; record = reader.ReadEvent())
                    {
                        record.Dispose();
                        crashes++;
                    }
                }
                list.Add(new InfoEventLogs { FileName = _APPLICATION_ERRORS_FILE, NumberLogs = crashes });
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }
    }
}
