using GalrolixExperienceCommon.Code;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Win32;

namespace GalleRex.Code
{
    /// <summary>
    /// Windows System Assessment Tool (WinSAT) scores and the location of the system tools.
    /// </summary>
    public static class ClientMachineScore
    {
        /// <summary>
        /// Assessments run by GetListWinsatInfo: WinSAT command, XML file name (the names the log
        /// archive looks for in ProgramPath.WinSatPathFile()), report name and WinSPR score element.
        /// </summary>
        private static readonly string[][] _ASSESSMENTS =
        {
            new[] { "cpuformal", "cpu.xml", "CPU", "CpuScore" },
            new[] { "memformal", "mem.xml", "Memory", "MemoryScore" },
            new[] { "dwmformal", "dwm.xml", "Graphics (DWM)", "GraphicsScore" }
        };

        /// <summary>
        /// Folder of the native system tools (dxdiag.exe, winsat.exe). A 32-bit process on 64-bit
        /// Windows is redirected from System32 to SysWOW64, so it gets the Sysnative alias.
        /// </summary>
        public static string GetMyDxDiagPath()
        {
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative");
            }
            return Environment.SystemDirectory;
        }

        /// <summary>
        /// Runs the CPU, memory and DWM formal assessments with their XML written into
        /// ProgramPath.WinSatPathFile() and reads score and metrics back. At the first run that
        /// cannot start or exits with an error, the WinSAT requirements window is shown (on the UI
        /// thread, since this runs on the report worker) and the remaining assessments are skipped.
        /// </summary>
        public static List<WinsatInfo> GetListWinsatInfo()
        {
            var list = new List<WinsatInfo>();
            string winSatDir = ProgramPath.WinSatPathFile();

            foreach (var assessment in _ASSESSMENTS)
            {
                string xmlFile = Path.Combine(winSatDir, assessment[1]);
                string errorDescription = null;
                var stopwatch = new Stopwatch();
                int exitCode = -1;
                try
                {
                    // An older result must not be read as the result of this run.
                    if (File.Exists(xmlFile))
                        File.Delete(xmlFile);

                    var psi = new ProcessStartInfo
                    {
                        FileName = Path.Combine(GetMyDxDiagPath(), "winsat.exe"),
                        Arguments = assessment[0] + " -xml \"" + xmlFile + "\"",
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    App.log.Debug("Executing: " + psi.FileName + " " + psi.Arguments);
                    stopwatch.Start();
                    using (var process = Process.Start(psi))
                    {
                        var errorTask = process.StandardError.ReadToEndAsync();
                        string output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        stopwatch.Stop();
                        exitCode = process.ExitCode;
                        App.log.Debug("Finished winsat " + assessment[0] + " - ExitCode = " + exitCode);

                        if (exitCode != 0)
                        {
                            string lastLine = (errorTask.Result + Environment.NewLine + output)
                                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select(a => a.Trim()).LastOrDefault(a => a.Length > 0);
                            errorDescription = "WinSAT " + assessment[0] + ": " + _getExitDescription(exitCode)
                                + (string.IsNullOrEmpty(lastLine) ? string.Empty : Environment.NewLine + lastLine);
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                    errorDescription = "WinSAT " + assessment[0] + ": " + ex.Message;
                }

                if (errorDescription != null)
                {
                    App.log.Error(errorDescription);
                    Application.Current.Dispatcher.Invoke(() => new AlertRequirementsWinSat(errorDescription).ShowDialog());
                    break;
                }

                list.Add(_readWinsatXml(xmlFile, assessment[2], assessment[3], stopwatch.Elapsed, _getExitDescription(exitCode)));
            }
            return list;
        }

        /// <summary>
        /// Score from WinSAT/WinSPR/scoreElement and every leaf under WinSAT/Metrics as
        /// "name: value units". A missing or unreadable file gives no score and no metrics.
        /// </summary>
        private static WinsatInfo _readWinsatXml(string xmlFile, string name, string scoreElement, TimeSpan elapsed, string completionStatus)
        {
            var info = new WinsatInfo
            {
                Name = name,
                Metrics = new List<string>(),
                ExecutionTime = elapsed.TotalSeconds.ToString("0.00", CultureInfo.InvariantCulture) + " s",
                CompletionStatus = completionStatus
            };
            try
            {
                XDocument doc = XDocument.Load(xmlFile);
                var score = doc.Root.Element("WinSPR")?.Element(scoreElement);
                if (score != null && double.TryParse(score.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    info.Score = value;
                }
                var metrics = doc.Root.Element("Metrics");
                if (metrics != null)
                {
                    foreach (var metric in metrics.Descendants().Where(a => !a.HasElements))
                    {
                        info.Metrics.Add((metric.Name.LocalName + ": " + metric.Value.Trim() + " " + (string)metric.Attribute("units")).Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return info;
        }

        /// <summary>
        /// Meaning of the WinSAT command-line exit values.
        /// </summary>
        private static string _getExitDescription(int exitCode)
        {
            switch (exitCode)
            {
                case 0: return "Success";
                case 1: return "The assessment failed because of an internal or system error";
                case 2: return "The assessment was canceled because of system activity";
                case 3: return "The assessment was canceled";
                case 4: return "The command line passed to WinSAT was not valid";
                case 5: return "Insufficient privileges to run WinSAT";
                case 6: return "Another instance of WinSAT is already running";
                default: return "WinSAT ended with exit code " + exitCode;
            }
        }
    }
}
