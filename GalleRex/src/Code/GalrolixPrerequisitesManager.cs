/*
 * Collects hardware and software facts about the local Windows machine from WMI queries, the
 * registry, the kernel memory-status call and the XML report written by dxdiag. Each fact is
 * wrapped in a requisite object that judges itself through IsRespected. IsMinimumRequirements and
 * IsGalrolixBrowserMinimumRequirements run the probes, combine the verdicts with AND, and replace
 * the static lists AllGalrolixPreRequisites and AllGalrolixBrowserPreRequisites for display.
 * Graphics data comes first from a dxdiag.xml file that is rebuilt only when it is 300 seconds old
 * or more, with WMI as the fallback when its numbers are zero; the Office analysis files follow
 * the same five-minute reuse rule. Most probes catch and log their exceptions and return a partly
 * filled object, so a failed probe shows up as default values rather than as an error.
 */
using GalrolixExperienceCommon.Code;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Xml.Linq;


namespace GalleRex.Code
{
    /// <summary>
    /// Every member is static, so the two result lists are shared by all callers, and each run of
    /// the matching check replaces them rather than adding to them.
    /// </summary>
    public class GalrolixPrerequisitesManager
    {
        /// <summary>
        /// Null until IsMinimumRequirements first runs. Each run assigns a new list, so code that
        /// kept the old reference still sees the previous results.
        /// </summary>
        public static List<GalrolixRequisiteBase> AllGalrolixPreRequisites = null;
        /// <summary>
        /// Null until IsGalrolixBrowserMinimumRequirements first runs; it is replaced as a whole on
        /// each run, the same way as AllGalrolixPreRequisites.
        /// </summary>
        public static List<GalrolixRequisiteBase> AllGalrolixBrowserPreRequisites = null;

        #region SO
        /// <summary>
        /// Kernel call used by GetInfoRamStatus to read total and available physical memory into a
        /// MEMORYSTATUSEX instance. SetLastError lets Marshal.GetLastWin32Error report a failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);


        /// <summary>
        /// Passes a supported list with a single entry to the full overload; the returned object
        /// does any matching against that list itself.
        /// </summary>
        public static GalrolixRequisiteInfoOperatingSystem GetInfoOs()
        {
            return GetInfoOs(new List<string>() { "Windows 10" });
        }
        public static GalrolixRequisiteInfoOperatingSystem GetInfoOs(List<string> supportedOperatingSystems)
        {
            // Created before the try block so the caller always receives an instance. If WMI or
            // the registry throws, the fields not yet reached keep their defaults.
            GalrolixRequisiteInfoOperatingSystem osInfo = new GalrolixRequisiteInfoOperatingSystem(supportedOperatingSystems);
            try
            {
                //https://msdn.microsoft.com/en-us/library/windows/desktop/aa394239(v=vs.85).aspx
                //https://msdn.microsoft.com/en-us/library/windows/desktop/ee251010(v=vs.85).aspx
                //https://msdn.microsoft.com/en-us/library/aa394239(v=vs.85).aspx
                var baseObj =
                    (from ManagementObject x in
                         new ManagementObjectSearcher("SELECT Caption,BuildNumber,ServicePackMajorVersion,ServicePackMinorVersion,OSLanguage,Version FROM Win32_OperatingSystem").Get()
                     select x).FirstOrDefault();

                // FirstOrDefault yields null when the query returns no row. In that case neither
                // the WMI fields nor the registry values are filled in.
                if (baseObj != null)
                {
                    osInfo.Caption = baseObj["Caption"].ToString();
                    // BuildNumber is kept as text. IsMinimumRequirements converts it with
                    // Convert.ToInt32 to compare it with the PRE_OSBUILDNUMBER_BASE resource, and
                    // a null string there converts to 0.
                    osInfo.BuildNumber = baseObj["BuildNumber"].ToString();
                    osInfo.ServicePackMajorVersion = Convert.ToUInt16(baseObj["ServicePackMajorVersion"]);
                    osInfo.ServicePackMinorVersion = Convert.ToUInt16(baseObj["ServicePackMinorVersion"]);
                    osInfo.OsLanguage = Convert.ToUInt32(baseObj["OSLanguage"]);
                    // Bitness comes from Environment.Is64BitOperatingSystem rather than from WMI,
                    // so a 64-bit Windows is reported as x64 even when this process runs as
                    // 32-bit.
                    osInfo.BitNess = Environment.Is64BitOperatingSystem ? ClientMachineInfo.OperatingSystemBitness.x64 : ClientMachineInfo.OperatingSystemBitness.x86;
                    osInfo.Version = Convert.ToString(baseObj["Version"]);
                    // Both the base key and the subkey are disposed by the using blocks once the
                    // version values have been read.
                    using (var mainKey = Microsoft.Win32.Registry.LocalMachine)
                    {
                        using (var key = mainKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                        {
                            if (key != null)
                            {
                                // ReleaseId is preferred and CurrentVersion is only a fallback.
                                // The "as string" cast leaves WinVer_Version null if the stored
                                // value is not a string.
                                if (key.GetValue("ReleaseId") != null)
                                {
                                    // Microsoft Windows NT\CurrentVersion\ReleaseId
                                    osInfo.WinVer_Version = key.GetValue("ReleaseId") as string;
                                }
                                else if (key.GetValue("CurrentVersion") != null)
                                {
                                    // Microsoft Windows NT\CurrentVersion\CurrentVersion
                                    osInfo.WinVer_Version = key.GetValue("CurrentVersion") as string;
                                }

                                // Microsoft Windows NT\CurrentVersion\CurrentBuild y Microsoft Windows NT\CurrentVersion\UBR
                                string osBuild = string.Empty;
                                // CurrentBuild and UBR are read separately and joined below. A
                                // missing CurrentBuild leaves WinVer_OSBuild unset even when UBR
                                // exists.
                                if (key.GetValue("CurrentBuild") != null)
                                {
                                    osBuild = Convert.ToString(key.GetValue("CurrentBuild"));
                                }
                                // Decimal keeps the UBR number exact. The invariant culture below
                                // keeps the dot separator and avoids any culture-specific
                                // grouping.
                                decimal osUbr = 0;
                                if (key.GetValue("UBR") != null)
                                {
                                    osUbr = Convert.ToDecimal(key.GetValue("UBR"));
                                }
                                // Worked example: CurrentBuild "19045" with UBR 3803 gives
                                // "19045.3803". UBR 0 or a missing UBR gives just "19045", because
                                // the suffix is added only when osUbr > 0.
                                if (!string.IsNullOrEmpty(osBuild))
                                {
                                    osInfo.WinVer_OSBuild = osBuild + (osUbr > 0 ? "." + Convert.ToString(osUbr, CultureInfo.InvariantCulture) : string.Empty);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The error is only logged; the caller gets whatever was filled in before the
                // exception.
                App.log.Error(ex);
            }
            return osInfo;
        }
        /// <summary>
        /// Fills bitness and a localized caption. The caption text depends only on whether Windows
        /// is 64-bit.
        /// </summary>
        public static BitnessOperatingSystem GetBitnessOs()
        {
            BitnessOperatingSystem osInfo = new BitnessOperatingSystem();
            try
            {
                osInfo.BitNess = Environment.Is64BitOperatingSystem ? ClientMachineInfo.OperatingSystemBitness.x64 : ClientMachineInfo.OperatingSystemBitness.x86;
                // Passes the enum name as text, so the switch labels in GetBitnessUserFriendly
                // must match the enum member names "x64" and "x86".
                osInfo.Caption = GetBitnessUserFriendly(osInfo.BitNess.ToString());
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return osInfo;
        }
        #endregion


        #region Office
        /// <summary>
        /// "x64" selects the RecommOSBitness text. "x86" and any other value share the
        /// MinimumOfficeBitness text, so an unexpected bitness name falls back to the minimum
        /// message.
        /// </summary>
        private static string GetBitnessUserFriendly(string bitness)
        {
            string strBitnessUser = "";
            switch (bitness)
            {
                case "x64":
                    strBitnessUser = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_RecommOSBitness.ToString());
                    break;
                case "x86":
                    strBitnessUser = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_MinimumOfficeBitness.ToString());
                    break;
                default:
                    strBitnessUser = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_MinimumOfficeBitness.ToString());
                    break;
            }
            return strBitnessUser;
        }
        /// <summary>
        /// Runs the analysis tool from ProgramPath.OffCatDir for one application and blocks until
        /// it exits. The run is skipped when a matching .offx file under five minutes old already
        /// exists.
        /// </summary>
        private static void _generateFileOffx(string officeTool, string officeToolVersion)
        {

            // JustCreatedOffxCat searches for "WK_Check." + officeTool + "-*.offx", which matches
            // the file name built just below. Changing that name pattern here without changing the
            // search there would make the tool run every time.
            if (!JustCreatedOffxCat(officeTool))
            {
                //OFFCATCMD -dat WK_CHECK.<APPLICATION>-<PCNAME>_<USERNAME>.YYYYMMDDHHMMSS.offx -cfg <APPLICATION> -gs MAJORVERSION <31 or 25> -AE -PIIAck -NoRTS
                var fullpathFileOffx = Path.Combine(ProgramPath.OffCatLogDir, "WK_Check." + officeTool + "-" + ClientMachineInfo.GetMachineName() + "_" + ClientMachineInfo.GetUserName() + "." + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".offx");
                var psi = new ProcessStartInfo();
                psi.FileName = Path.Combine(ProgramPath.OffCatDir, "OffCATcmd.exe");
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // The output path is wrapped in quotes because machine and user names can hold
                // spaces. officeToolVersion is appended as raw text, so for Word it also carries
                // the "INSTALLTYPE …" pair. Worked example: Outlook 16.x gives "-cfg Outlook -gs
                // MAJORVERSION 16 -AE -PIIAck -NoRTS".
                psi.Arguments = @" -dat """ + fullpathFileOffx + @""" -cfg " + officeTool + " -gs MAJORVERSION " + officeToolVersion + " -AE -PIIAck -NoRTS";
                App.log.Debug("Executing: " + psi.FileName + " " + psi.Arguments);
                // Process.Start returns null when no new process is started. In that case nothing
                // is waited for and no finished message is logged.
                var cmd = Process.Start(psi);
                if (cmd != null)
                {
                    App.log.Debug("STARTED: Offcat check for " + officeTool);
                    // WaitForExit has no timeout, so the calling thread is blocked for as long as
                    // the tool runs.
                    cmd.WaitForExit();
                    cmd.Close();
                    App.log.Debug("FINISHED: Offcat check for " + officeTool);
                }


            }
        }
        /// <summary>
        /// Both version strings are parsed before either tool runs. A malformed or null Word
        /// version therefore throws before the Outlook run as well, and the exception is only
        /// logged, so no file is produced.
        /// </summary>
        public static void GenerateOffCatOfficeAnalisysFile(string currentOutlookVersion, string currentMsWordVersion)
        {
            try
            {
                Version outlookVersion = Version.Parse(currentOutlookVersion);
                Version msWordVersion = Version.Parse(currentMsWordVersion);
                // Only the major part of each version is passed. Worked example: "16.0.1234.1000"
                // becomes "16".
                _generateFileOffx("Outlook", Convert.ToString(outlookVersion.Major));
                ReportManager.New_BackgroundWorkerCheckProgress(400);
                // Word's argument is the major version followed by the install type. Worked
                // example: "16 INSTALLTYPE ClicktoRun", which ends up after "-gs MAJORVERSION" on
                // the command line.
                _generateFileOffx("Word", Convert.ToString(msWordVersion.Major) + " " + _getInstallTYPEWORD());
                ReportManager.New_BackgroundWorkerCheckProgress(100);
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
        }
        /// <summary>
        /// Reports "INSTALLTYPE ClicktoRun" when the ClickToRun\Configuration key exists under
        /// HKLM, and "INSTALLTYPE MSI" otherwise. The presence of the key is the only test.
        /// </summary>
        private static string _getInstallTYPEWORD()
        {
            string installTYPE = "INSTALLTYPE ";

            // “ClicktoRun”, “MSI”
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration"))
            {
                installTYPE = installTYPE + (key != null ? "ClicktoRun" : "MSI");
            }

            return installTYPE;
        }
        /// <summary>
        /// Returns true when the newest matching .offx file, ordered by LastWriteTime, was written
        /// 300 seconds ago or less. The bound is inclusive, while the dxdiag check uses a strict
        /// bound.
        /// </summary>
        private static bool JustCreatedOffxCat(string officeTool)
        {
            bool response = false;
            try
            {

                // A missing log directory makes GetFiles throw. The catch turns that into false,
                // so the tool runs and creates the file.
                DirectoryInfo d = new DirectoryInfo(ProgramPath.OffCatLogDir);
                FileInfo[] Files = d.GetFiles("WK_Check." + officeTool + "-*.offx", SearchOption.TopDirectoryOnly).OrderByDescending(a => a.LastWriteTime).ToArray();
                if (Files.Length > 0)
                {
                    var Selected = Files[0];
                    TimeSpan TimeStamp = DateTime.Now.Subtract(Selected.LastWriteTime);
                    // Worked example: a file written 299 or 300 seconds ago is reused; one written
                    // 301 seconds ago is not.
                    if (TimeStamp.TotalSeconds <= 300)
                    {
                        App.log.Debug("Using Offcat file: " + Files[0].FullName);
                        response = true;
                    }

                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return response;
        }


        #endregion


        #region MS TOOL DxDiag
        //https://docs.microsoft.com/en-us/windows-hardware/drivers/devtest/printing-a-dxdiag-xml-report-from-a-command-line
        public static GalrolixRequisiteInfoGraphicCard GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard typeInfoGraphicCard)
        {
            // Created before the try block so the caller always gets an object. When the report
            // cannot be read its numbers stay 0, and callers then switch to the WMI path.
            GalrolixRequisiteInfoGraphicCard gc = new GalrolixRequisiteInfoGraphicCard(typeInfoGraphicCard);

            try
            {
                // The XML report is reused when it is under 300 seconds old. IsMinimumRequirements
                // and the report methods call this method twice in a row, once for memory and once
                // for resolution, so the second call normally reads the file written by the first.
                if (!JustCreatedDxdiagXml())
                {
                    //Lanzamos el proceso dxdiag con el output en xml

                    var psi = new ProcessStartInfo
                    {
                        FileName = Path.Combine(ClientMachineScore.GetMyDxDiagPath(), "dxdiag.exe"),
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Normal,
                        Arguments = @" /whql:off /x """ + _FullPathdxDiagXml + @""""

                    };
                    App.log.Debug("Executing: " + psi.FileName + " " + psi.Arguments);
                    var cmd = Process.Start(psi);
                    if (cmd != null)
                    {
                        App.log.Debug("Started dxdiag check");

                        // Blocks until dxdiag exits. The exit code is only logged; whether the XML
                        // file exists is what decides if data is read.
                        cmd.WaitForExit();
                        App.log.Debug("Finished dxdiag check - cmd.ExitCode = " + cmd.ExitCode);
                        cmd.Dispose();
                    }
                }

                // Checked after the run, so a dxdiag run that wrote nothing leads to the error log
                // below and a result whose numbers are all 0.
                if (File.Exists(_FullPathdxDiagXml))
                {
                    XDocument doc = XDocument.Load(_FullPathdxDiagXml);
                    if (doc != null)
                    {
                        //Memory
                        uint dedicatedMemory;
                        uint displayMemory;
                        // Both values come back in whole megabytes; see _getVideoMemory for the
                        // unit conversion.
                        _getVideoMemory(doc, out dedicatedMemory, out displayMemory);
                        gc.CurrentDedicatedMemory = dedicatedMemory;
                        gc.CurrentDisplayMemory = displayMemory;
                        //CurrentResolution
                        Regex regCurrentResolution = new Regex(@"(\d+)\s\S\s(\d+)");

                        // Only the first CurrentMode element is read, so in a report that lists
                        // several displays the first one sets the resolution.
                        if (doc.Descendants("CurrentMode").First() != null)
                        {
                            string sCurrentResolution = doc.Descendants("CurrentMode").First().Value;//1920 x 1080 (32 bit) (60Hz)
                            // The pattern takes two numbers around a single non-space separator.
                            // Worked example: "1920 x 1080 (32 bit) (60Hz)" gives group 1 "1920"
                            // and group 2 "1080", and only the first match is used.
                            MatchCollection matchesCurrentResolution = regCurrentResolution.Matches(sCurrentResolution);
                            if (matchesCurrentResolution != null)
                            {
                                if (matchesCurrentResolution[0].Groups[1].Value != null)
                                {
                                    gc.CurrentHorizontalResolution = Convert.ToUInt32(matchesCurrentResolution[0].Groups[1].Value);
                                }
                                if (matchesCurrentResolution[0].Groups[2].Value != null)
                                {
                                    gc.CurrentVerticalResolution = Convert.ToUInt32(matchesCurrentResolution[0].Groups[2].Value);
                                }
                            }
                        }



                        //Information about Graphic Card
                        if (doc.Descendants("ChipType").First() != null)
                        {
                            // The description prefers ChipType and falls back to CardName only
                            // when the ChipType text is null or empty.
                            gc.Description = doc.Descendants("ChipType").First().Value;
                        } if ((string.IsNullOrEmpty(gc.Description)) && (doc.Descendants("CardName").First() != null))
                        {
                            gc.Description = doc.Descendants("CardName").First().Value;
                        }

                        if (doc.Descendants("DxDiagNotes").First() != null)
                        {
                            if (doc.Descendants("DxDiagNotes").Descendants("DisplayTab").First() != null)
                            {
                                // Passes every DisplayTab note under DxDiagNotes; the helper keeps
                                // only the notes that report something other than no problems.
                                gc.ListDisplayTabDiffNoProblemsFound = _getListDisplayTabDiffNoProblemsFound(doc.Descendants("DxDiagNotes").Descendants("DisplayTab"));
                            }

                        }


                    }
                }
                else
                {
                    App.log.Error(_FullPathdxDiagXml + " NOT FOUND ");
                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return gc;
        }

        /// <summary>
        /// Upper-cases each note for the comparison but adds the original text, so kept notes keep
        /// their casing. Worked example: "No problems found." is dropped and any other note is
        /// kept. An empty input yields an empty list.
        /// </summary>
        private static List<string> _getListDisplayTabDiffNoProblemsFound(IEnumerable<XElement> listDisplayTab)
        {
            string word2Test = "NO PROBLEMS FOUND.";
            List<string> response = new List<string>();
            try
            {

                foreach (XElement element in listDisplayTab)
                {
                    if (!element.Value.ToUpper().StartsWith(word2Test))
                    {
                        response.Add(element.Value);
                    }
                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return response;
        }

        /// <summary>
        /// True only when dxdiag.xml was written less than 300 seconds ago. For a missing file
        /// FileInfo reports a write time far in the past, so the result is false and dxdiag runs.
        /// </summary>
        private static bool JustCreatedDxdiagXml()
        {
            bool response = false;
            try
            {

                FileInfo d = new FileInfo(_FullPathdxDiagXml);
                TimeSpan TimeStamp = DateTime.Now.Subtract(d.LastWriteTime);
                if (TimeStamp.TotalSeconds < 300)
                {
                    App.log.Debug("Using DXDIAG xml already created: " + _FullPathdxDiagXml);
                    response = true;
                }

            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return response;
        }

        /// <summary>
        /// Computed once when the class is initialized. Every dxdiag run, freshness check and load
        /// uses this same path.
        /// </summary>
        private static string _FullPathdxDiagXml = Path.Combine(ProgramPath.SystemLogDir, "dxdiag.xml");
        /// <summary>
        /// Reads the first DedicatedMemory and DisplayMemory texts and turns each into whole
        /// megabytes. regNumber takes the first number with an optional fraction, Split('.') drops
        /// the fraction, and regSize picks the unit. A text with no unit is taken as MB. Exceptions
        /// here are not caught in this method and reach the catch in GetInfoGraphicCardByDxdiag.
        /// </summary>
        private static void _getVideoMemory(XDocument doc, out uint dedicatedMemory, out uint displayMemory)
        {

            //Ejemplos a tener en cuenta para su trataminto
            //https://support.microsoft.com/en-us/kb/311084
            //Display                 dxdiag                  769,023 KB
            //Display Drivers         DisplayDrivers.log
            //Dedicated Memory        K307 300GS-G6           128.0 MB
            //Shared Memory           K307 300GS-G6           2047.5 MB
            //Display                 dxdiag                  895,648 KB
            //Display Drivers         DisplayDrivers.log                         
            //Display Memory          Onboard Graphics        1.68 GB
            //Dedicated Memory        Onboard Graphics        128.0 MB
            //Shared Memory           Onboard Graphics        1.55 GB
            //Display                 dxdiag                  660.34 MB
            //Display Drivers         DisplayDrivers.log      
            //Display Memory          Intel(R) HD Graphics    1748 MB
            //Dedicated Memory        Intel(R) HD Graphics    128.0 MB
            //Shared Memory           Intel(R) HD Graphics    1620 MB


            Regex regNumber = new Regex(@"(\d+)(\.|,)?(\d+)?");
            Regex regSize = new Regex(@"(GB|MB|KB)");

            //Información de la tarjeta grafica
            string sDisplayMemory = string.Empty;
            string sDedicatedMemory = string.Empty;

            // Count() > 0 ensures First() has an element to return, and empty text is treated the
            // same as an absent element.
            if (doc.Descendants("DedicatedMemory").Count() > 0 && doc.Descendants("DedicatedMemory").First() != null
                && !string.IsNullOrEmpty(doc.Descendants("DedicatedMemory").First().Value))
            {
                sDedicatedMemory = doc.Descendants("DedicatedMemory").First().Value;//128 MB
            }
            if (doc.Descendants("DisplayMemory").Count() > 0 && doc.Descendants("DisplayMemory").First() != null
                && !string.IsNullOrEmpty(doc.Descendants("DisplayMemory").First().Value))
            {
                sDisplayMemory = doc.Descendants("DisplayMemory").First().Value;
            }


            // Obtenemos la memoria en MB
            uint iDedicatedMemory = 0;
            if (!string.IsNullOrEmpty(sDedicatedMemory))
            {
                var resultRegDedicatedMemory = regNumber.Match(sDedicatedMemory);
                if (resultRegDedicatedMemory.Success)
                {
                    // Worked example: "128.0 MB" matches "128.0", and Split('.')[0] gives 128.
                    iDedicatedMemory = Convert.ToUInt32(resultRegDedicatedMemory.Value.Split('.')[0]);
                    if (iDedicatedMemory > 0)
                    {
                        // The unit is searched in the upper-cased text, so "mb", "Mb" and "MB" are
                        // all recognized.
                        var resultRegUnity = regSize.Match(sDedicatedMemory.ToUpper());
                        if (resultRegUnity.Success)
                        {
                            string unity = resultRegUnity.Value;
                            if (!unity.Equals("MB"))
                            {
                                if (unity.Equals("KB"))
                                {
                                    // Integer division truncates. Worked example: "2048 KB" gives
                                    // 2, and anything under 1024 KB gives 0.
                                    iDedicatedMemory = iDedicatedMemory / 1024; //MB
                                }
                                else if (unity.Equals("GB"))
                                {
                                    // Because the fraction was dropped first, "1.68 GB" becomes 1
                                    // × 1024 = 1024 MB, not about 1720.
                                    iDedicatedMemory = iDedicatedMemory * 1024; //MB
                                }
                            }

                        }
                    }
                }
            }

            // Same steps as for dedicated memory. Worked example: "1748 MB" has no fraction and no
            // conversion, so it stays 1748.
            uint iDisplayMemory = 0;
            if (!string.IsNullOrEmpty(sDisplayMemory))
            {
                var resultRegDisplayMemory = regNumber.Match(sDisplayMemory);
                if (resultRegDisplayMemory.Success)
                {
                    iDisplayMemory = Convert.ToUInt32(resultRegDisplayMemory.Value.Split('.')[0]);
                    if (iDisplayMemory > 0)
                    {
                        var resultRegUnity = regSize.Match(sDisplayMemory.ToUpper());
                        if (resultRegUnity.Success)
                        {
                            string unity = resultRegUnity.Value;
                            if (!unity.Equals("MB"))
                            {
                                if (unity.Equals("KB"))
                                {
                                    iDisplayMemory = iDisplayMemory / 1024; //MB
                                }
                                else if (unity.Equals("GB"))
                                {
                                    iDisplayMemory = iDisplayMemory * 1024; //MB
                                }
                            }

                        }
                    }
                }
            }
            // Both outputs are assigned only at the end and are 0 whenever the element was
            // missing, empty or had no number.
            dedicatedMemory = iDedicatedMemory;
            displayMemory = iDisplayMemory;
        }

        #endregion
        #region MS WMI GraphicCard
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx
        //Memory
        public static GalrolixRequisiteInfoGraphicCard GetInfoGraphicCard(enTypeInfoGraphicCard typeInfoGraphicCard)
        {
            // Only controllers whose WMI Status is 'OK' are queried. With several, only those
            // whose Availability is 3 write into gc, and each later one overwrites the earlier, so
            // the last such controller wins. With exactly one, Availability is ignored. With none,
            // gc keeps its defaults.
            GalrolixRequisiteInfoGraphicCard gc = new GalrolixRequisiteInfoGraphicCard(typeInfoGraphicCard);
            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher("root\\CIMV2", " SELECT AdapterRAM, Description, VideoModeDescription,CurrentHorizontalResolution,CurrentVerticalResolution,Availability FROM WIN32_VIDEOCONTROLLER WHERE STATUS='OK' ");
                var results = search.Get();
                // Count enumerates the query result; the branch below depends on whether it is 1
                // or more.
                int cTarjetasGraficas = results.Count;
                foreach (ManagementObject mo in results)
                {
                    var availability = mo.Properties["Availability"].Value as UInt16?;
                    if (cTarjetasGraficas > 1)
                    {

                        if (availability.HasValue && availability.Value == 3) //Availability –3 (0x3)–Running or Full Power -  The device is running and at full power.
                        {
                            uint AdapterRAM = 0;
                            var value = mo.Properties["AdapterRAM"].Value as UInt32?;
                            if (value.HasValue)
                            {
                                // AdapterRAM is in bytes. Worked example: 1073741824 / 1024 / 1024
                                // = 1024 MB. A null value leaves 0.
                                AdapterRAM = value.Value / 1024 / 1024;
                            }

                            gc.Description = mo.Properties["Description"].Value as string;
                            gc.VideoModeDescription = mo.Properties["VideoModeDescription"].Value as string;
                            gc.CurrentAdapterRAM = AdapterRAM;
                            // In this branch the resolution values are cast directly, while the
                            // single-controller branch below first checks that a value is present.
                            gc.CurrentVerticalResolution = (uint)mo.Properties["CurrentVerticalResolution"].Value;
                            gc.CurrentHorizontalResolution = (uint)mo.Properties["CurrentHorizontalResolution"].Value;
                        }

                    }
                    else if (cTarjetasGraficas == 1)
                    {
                        uint AdapterRAM = 0;
                        var value = mo.Properties["AdapterRAM"].Value as UInt32?;
                        if (value.HasValue)
                        {
                            AdapterRAM = value.Value / 1024 / 1024;
                        }

                        gc.Description = mo.Properties["Description"].Value as string;
                        gc.VideoModeDescription = mo.Properties["VideoModeDescription"].Value as string;
                        gc.CurrentAdapterRAM = AdapterRAM;
                        // The resolution is copied only when WMI reports one, so a controller with
                        // no active mode leaves the defaults.
                        var CurrentVerticalResolution = mo.Properties["CurrentVerticalResolution"].Value as UInt32?;
                        if (CurrentVerticalResolution.HasValue)
                        {
                            gc.CurrentVerticalResolution = (uint)mo.Properties["CurrentVerticalResolution"].Value;
                        }
                        var CurrentHorizontalResolution = mo.Properties["CurrentHorizontalResolution"].Value as UInt32?;
                        if (CurrentHorizontalResolution.HasValue)
                        {
                            gc.CurrentHorizontalResolution = (uint)mo.Properties["CurrentHorizontalResolution"].Value;
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return gc;
        }
        #endregion

        #region MS WMI RAM

        public static GalrolixRequisiteInfoRAMStatus GetInfoRamStatus(TypeCheck type)
        {
            return GetInfoRamStatus(type, false);
        }
        /// <summary>
        /// Total is rounded to two decimals, and TotalUsed is total minus available in GB. Worked
        /// example: 16 GiB total and 4 GiB available give Total 16, TotalUsed 12, TotalFree 4 and
        /// PercUsed (int)(100 × 12 / 16) = 75.
        /// </summary>
        public static GalrolixRequisiteInfoRAMStatus GetInfoRamStatus(TypeCheck type, bool galrolixBrowser)
        {
            GalrolixRequisiteInfoRAMStatus statusRAM = new GalrolixRequisiteInfoRAMStatus();
            try
            {
                MEMORYSTATUSEX memStatus = new MEMORYSTATUSEX();
                GlobalMemoryStatusEx(memStatus);
                // The 1024d literals move the rest of the calculation to double, so the gigabyte
                // value keeps its fraction before Math.Round.
                statusRAM.Total = Math.Round(memStatus.ullTotalPhys / 1024 / 1024d / 1024d, 2);
                statusRAM.TotalUsed = statusRAM.Total - (memStatus.ullAvailPhys / 1024 / 1024d / 1024d);//in GB
                statusRAM.TotalFree = Math.Round(statusRAM.Total - statusRAM.TotalUsed, 2);
                statusRAM.PercUsed = (int)(100 * statusRAM.TotalUsed / statusRAM.Total);
                // Prerequisite mode reads installed capacity plus minimum and recommended
                // thresholds. Suggestion mode reads only the free-memory minimum. Any other
                // TypeCheck fills usage figures alone.
                if (type == TypeCheck.Prerequisite)
                {
                    statusRAM.TotalInstalled = _GetMemoryRamTotalInstalled();
                    // The browser check reads its own threshold resources. Int32.Parse throws on a
                    // missing or non-numeric resource; the catch logs it, and thresholds not yet
                    // set keep their defaults.
                    if (galrolixBrowser)
                    {
                        statusRAM.ThresholdMEMORYMIN = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSBROWSER_MEMORYMIN.ToString()));
                        statusRAM.ThresholdMEMORYRECOMM = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSBROWSER_MEMORYRECOMM.ToString()));
                    }
                    else
                    {
                        statusRAM.ThresholdMEMORYMIN = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYMIN.ToString()));
                        statusRAM.ThresholdMEMORYRECOMM = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MEMORYRECOMM.ToString()));
                    }
                    // The recommended value is shown as text. Worked example: a recommendation of
                    // 8 adds "8 GB".
                    statusRAM.InformationThreshold.Add(statusRAM.ThresholdMEMORYRECOMM.ToString() + " GB");
                }
                else if (type == TypeCheck.Suggestion)
                {
                    statusRAM.ThresholdMEMORYFREEMIN = Int32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_MEMORYFREEMIN.ToString()));
                    // Worked example: a free-memory minimum of 2 adds "> 2 GB".
                    statusRAM.InformationThreshold.Add("> " + statusRAM.ThresholdMEMORYFREEMIN.ToString() + " GB");
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return statusRAM;
        }
        /// <summary>
        /// Adds the Capacity in bytes of every memory module WMI lists, then converts the sum to GB
        /// with two decimals. Worked example: two 8589934592-byte modules give 16. With no modules,
        /// or on an error, the result is 0.
        /// </summary>
        private static double _GetMemoryRamTotalInstalled()
        {
            double response = 0;
            try
            {
                ManagementScope scope = new ManagementScope();
                ObjectQuery query = new ObjectQuery("SELECT Capacity FROM Win32_PhysicalMemory");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                foreach (ManagementObject ram in searcher.Get())
                {
                    response += Convert.ToDouble(ram["Capacity"]);
                }

                if (response > 0)
                {
                    response = Math.Round((response / 1024) / 1024 / 1024, 2);//in GB
                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return response;
        }
        #endregion


        #region MS WMI HDD
        /// <summary>
        /// Builds the WHERE text for the volume query. Worked example: volumes "c" and "d" give
        /// "DriveLetter ='c:' OR DriveLetter ='d:'".
        /// </summary>
        private static string BuildClauseWhereDriveLetter(List<GalrolixRequisiteInfoVolumeHDD> lst)
        {
            var sLst = lst.Select(a => "DriveLetter ='" + a.Volume + ":'").ToArray();
            return string.Join(" OR ", sLst);
        }

        /// <summary>
        /// Returns the first character of %windir%, lower-cased. Worked example: "C:\Windows" gives
        /// "c". The result is empty when the variable is unset.
        /// </summary>
        private static string GetWindowsDriveLetter()
        {
            string response = string.Empty;
            string pathwindows = Environment.GetEnvironmentVariable("windir");
            if (!string.IsNullOrEmpty(pathwindows))
            {
                response = pathwindows.Substring(0, 1).ToLower();
            }

            return response;
        }

        /// <summary>
        /// Takes the drive of %localappdata% as the installation drive. This is the letter
        /// GetInfoHddVolumeAppdata uses to choose the volume it returns.
        /// </summary>
        private static string GetGalrolixInstallationDriveLetter()
        {
            string response = string.Empty;
            string pathLocalAppData = Environment.GetEnvironmentVariable("localappdata");
            if (!string.IsNullOrEmpty(pathLocalAppData))
            {
                response = pathLocalAppData.Substring(0, 1).ToLower();
            }

            return response;
        }
        /// <summary>
        /// Facilitar los datos del HDD
        /// </summary>
        /// <param name="galrolixBrowser"></param>
        /// <param name="volumeWithoutFreeSpace"></param>
        /// <returns></returns>
        public static GalrolixRequisiteInfoVolumeHDD GetInfoHddVolumeAppdata(bool galrolixBrowser, out string volumeWithoutFreeSpace)
        {
            // Items from GetInfoVolumeLetter are changed in place below, and the same list
            // supplies both the returned item and the BAD list.
            var lstItemsHDD = ClientMachineInfo.GetInfoVolumeLetter(galrolixBrowser);

            volumeWithoutFreeSpace = string.Empty;

            ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM  WIN32_VOLUME WHERE " + BuildClauseWhereDriveLetter(lstItemsHDD));

            foreach (ManagementObject mo in search.Get())
            {
                if (mo["FreeSpace"] != null)
                {
                    string DriveLetter = mo["DriveLetter"] as string;
                    if (DriveLetter != null)
                    {
                        string volumeletter = DriveLetter.ToLower();
                        // The match compares the lower-case first letter from WMI with Volume, so
                        // an item matches only while its Volume is still lower-case. The item is
                        // upper-cased at the end of this block, so a second WMI row with the same
                        // letter no longer matches it.
                        if (lstItemsHDD.Any(a => a.Volume.Equals(volumeletter.Substring(0, 1))))
                        {
                            var item = lstItemsHDD.Find(delegate (GalrolixRequisiteInfoVolumeHDD a) { return a.Volume.Equals(volumeletter.Substring(0, 1)); });
                            // The multiplication happens before the division, and integer division
                            // truncates. Worked example: 51 GB free of 200 GB gives 5100 / 200 =
                            // 25.
                            ulong PercFreeSpace = (((ulong.Parse(mo["FreeSpace"].ToString()) * 100) / (ulong.Parse(mo["Capacity"].ToString()))));
                            item.Size = ulong.Parse(mo["Capacity"].ToString()) / 1024 / 1024; //in MB
                            item.FreeSpace = ulong.Parse(mo["FreeSpace"].ToString()) / 1024 / 1024; //in MB
                            item.FreeSpacePerc = PercFreeSpace;
                            // The percentage is compared with the SUGG_FREEDISKSPACEPERC resource.
                            // Worked example: with a threshold of 15, 25 is "GOOD" and 10 is
                            // "BAD"; a value equal to the threshold counts as GOOD.
                            item.FreeSpaceColor = PercFreeSpace >= Convert.ToDecimal(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_FREEDISKSPACEPERC.ToString())) ? "GOOD" : "BAD";
                            item.Volume = item.Volume.ToUpper();

                        }

                    }
                }

            }

            if (lstItemsHDD.Count > 0)
            {
                // Lists the volumes marked BAD, comma-separated. Worked example: "C,D". It stays
                // empty when the list has no items.
                volumeWithoutFreeSpace = string.Join(",", lstItemsHDD.Where(a => a.FreeSpaceColor.Equals("BAD")).ToList().Select(a => a.Volume).ToList());
            }


            // Volume is lower-cased again to compare with the lower-case installation letter.
            // FirstOrDefault yields null when that drive is not in the list.
            return lstItemsHDD.FirstOrDefault(a => a.Volume.ToLower().Equals(GetGalrolixInstallationDriveLetter()));
        }


        /// <summary>
        /// Uses the Storage WMI namespace. It finds the first partition whose drive letter is in
        /// the volume list and keeps its UniqueId, then looks for the physical disk whose UniqueId
        /// occurs inside it and maps MediaType to a caption. "Unknow" remains whenever no partition
        /// or disk matches.
        /// </summary>
        public static InfoHDD GetTypeOfDisk()
        {
            InfoHDD id = new InfoHDD();
            id.Caption = "Unknow";
            try
            {


                string uniqueid = string.Empty;
                var lstItemsHDD = ClientMachineInfo.GetInfoVolumeLetter();
                ManagementScope msStorage = new ManagementScope(@"\\localhost\ROOT\Microsoft\Windows\Storage");
                ObjectQuery oQueryPartition = new ObjectQuery("SELECT * FROM MSFT_Partition");

                ManagementObjectSearcher mosPhysicalDiskPartition = new ManagementObjectSearcher(msStorage, oQueryPartition);
                var resultsPartition = mosPhysicalDiskPartition.Get();
                if (resultsPartition != null)
                {
                    foreach (ManagementObject mo in resultsPartition)
                    {
                        var winDriveLetter = mo["DriveLetter"].ToString().ToLower();

                        // The loop stops at the first matching partition, so with several listed
                        // volumes the partition WMI returns first decides which disk is examined.
                        if (lstItemsHDD.Any(a => a.Volume.ToLower().Equals(winDriveLetter.Substring(0, 1))))
                        {
                            uniqueid = mo["UniqueId"].ToString();
                            break;
                        }
                    }
                }
                else
                {
                    id.Caption = "Unknow";
                }

                if (!string.IsNullOrWhiteSpace(uniqueid))
                {

                    ObjectQuery oQueryPhysicalDisk = new ObjectQuery("SELECT * FROM MSFT_PhysicalDisk");
                    ManagementObjectSearcher mosPhysicalDisk = new ManagementObjectSearcher(msStorage, oQueryPhysicalDisk);
                    resultsPartition = mosPhysicalDisk.Get();

                    if (resultsPartition != null)
                    {
                        foreach (ManagementObject mo in resultsPartition)
                        {
                            var UniqueId = mo["UniqueId"].ToString();
                            // The match is a substring test: a disk matches when its UniqueId
                            // appears inside the partition's UniqueId.
                            if (uniqueid.Contains(UniqueId))
                            {
                                int mediatype = int.Parse(mo["MediaType"].ToString());
                                string caption = string.Empty;
                                // MediaType 0, 3, 4 and 5 map to "Unspecified", "HDD", "SSD" and
                                // "SCM". Any other number leaves an empty caption, not "Unknow".
                                switch (mediatype)
                                {
                                    case 0:
                                        caption = "Unspecified";
                                        break;
                                    case 3:
                                        caption = "HDD";
                                        break;
                                    case 4:
                                        caption = "SSD";
                                        break;

                                    case 5:
                                        caption = "SCM";
                                        break;

                                }
                                id.Caption = caption;
                                break;
                            }
                            else
                            {
                                // A disk that does not match sets "Unknow", which a later matching
                                // disk overwrites before the loop breaks.
                                id.Caption = "Unknow";
                            }
                        }
                    }
                    else
                    {
                        id.Caption = "Unknow";
                    }


                }
                else
                {
                    id.Caption = "Unknow";
                }
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return id;
        }
        #endregion

        #region UPN SERVER
        public static InfoIE GetInfoIE()
        {
            InfoIE iie = new InfoIE();

            try
            {
                // Both versions go through Version.Parse. If the current version cannot be parsed,
                // the required version is not read either and both stay unset.
                iie.CurrentIEVersion = Version.Parse(ClientMachineInfo.GetIExplorerVersion());
                iie.ReqIEVersion = Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_IEVERSION.ToString()));
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return iie;
        }
        #endregion

        #region PREREQUISITES
        public static GalrolixRequisiteInfoBrowser GetInfoBrowser()
        {
            GalrolixRequisiteInfoBrowser browserInfo = new GalrolixRequisiteInfoBrowser();
            try
            {
                // Only the current browser versions are read here; the returned object applies its
                // own IsRespected rule to them.
                browserInfo.CurrentChromeVersion = ClientMachineInfo.GetChromeVersion();
                browserInfo.CurrentEdgeVersion = ClientMachineInfo.GetEdgeVersion();
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
            }
            return browserInfo;
        }

        //https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
        //Detectar la versión de .NET que está en uso en Windows mediante el editor del Registro
        //https://support.microsoft.com/es-es/help/3151800/how-to-determine-the-version-release-and-servicing-level-of-the-netweb
        public static InfoGalrolixDotnet GetInfoGalrolixDotnet()
        {
            InfoGalrolixDotnet id = new InfoGalrolixDotnet();
            try
            {
                int releaseDotnetVersion = 0;
                // The release number comes back through the out parameter, alongside the version
                // text.
                id.CurrentClientDotnetVersion = GetDotNetVersion.Get45PlusFromRegistry(out releaseDotnetVersion);
                id.CurrentClientDotnetRelease = releaseDotnetVersion;
                // Convert.ToInt32 of a null resource string gives 0, while non-numeric text throws
                // and is caught below.
                id.DotnetReleaseGalrolix = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETRELEASEKLEOS.ToString()));
                id.DotnetVersionGalrolix = Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETVERSIONKLEOS.ToString());

            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return id;
        }

        public static InfoGalrolixVcpp2013 GetInfoGalrolixVcpp2013()
        {
            InfoGalrolixVcpp2013 id = new InfoGalrolixVcpp2013();
            try
            {
                // The 32-bit registry view is always read. The 64-bit view is read only on a
                // 64-bit Windows, so ClientVersion64Bit keeps its default on 32-bit systems.
                bool isOs64Bit = Environment.Is64BitOperatingSystem;
                id.Is64BitOperatingSystem = isOs64Bit;
                // new Version throws on a missing or malformed resource, and then neither client
                // version is read.
                id.TargetVersion = new Version(Properties.Resources.ResourceManager.GetString(EnKeyResource.VCPP2013VERSION.ToString()));
                id.ClientVersion32Bit = Vcpp2013Version.GetClientVersion(Microsoft.Win32.RegistryView.Registry32);
                if (isOs64Bit)
                {
                    id.ClientVersion64Bit = Vcpp2013Version.GetClientVersion(Microsoft.Win32.RegistryView.Registry64);
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return id;
        }


        /// <summary>
        /// Same steps as GetInfoGalrolixVcpp2013 but with the 2015 resource and reader; this
        /// variant is the one IsMinimumRequirements checks.
        /// </summary>
        public static InfoGalrolixVcpp2015 GetInfoGalrolixVcpp2015()
        {
            InfoGalrolixVcpp2015 id = new InfoGalrolixVcpp2015();
            try
            {
                bool isOs64Bit = Environment.Is64BitOperatingSystem;
                id.Is64BitOperatingSystem = isOs64Bit;
                id.TargetVersion = new Version(Properties.Resources.ResourceManager.GetString(EnKeyResource.VCPP2015VERSION.ToString()));
                id.ClientVersion32Bit = Vcpp2015Version.GetClientVersion(Microsoft.Win32.RegistryView.Registry32);
                if (isOs64Bit)
                {
                    id.ClientVersion64Bit = Vcpp2015Version.GetClientVersion(Microsoft.Win32.RegistryView.Registry64);
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return id;
        }



        /// <summary>
        /// Runs every desktop check, rebuilds AllGalrolixPreRequisites for display and returns true
        /// only if all of them pass. It runs dxdiag, WMI, registry and network probes, so it is
        /// slow.
        /// </summary>
        public static bool IsMinimumRequirements()
        {
            string volumeWithoutFreeSpace = null;
            
            // The out text with the volumes low on space is not used further in this method.
            var statusHDD = GetInfoHddVolumeAppdata(false, out volumeWithoutFreeSpace);
            var statusRAM = GetInfoRamStatus(TypeCheck.Prerequisite);

            var infoOsSuggest = GetInfoOs();
            InfoHDD typeOfDisk = null;
            

            // The disk type is probed only on builds at or above PRE_OSBUILDNUMBER_BASE. On older
            // builds a fixed "Unknow" entry is used instead.
            if (Convert.ToInt32(infoOsSuggest.BuildNumber) >= Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBER_BASE.ToString())))
            {
                try
                {
                    typeOfDisk = GetTypeOfDisk();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                }
            }
            else
            {
                typeOfDisk = new InfoHDD();
                typeOfDisk.Caption = "Unknow";
            }

            var statusBitOS = GetBitnessOs();

            // The dxdiag report is tried first and WMI only when it gives no video memory. The
            // resolution call that follows normally reuses the same report file.
            var status = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyMemory);
            
            if (status.CurrentVIDEOMEMORY == 0) //No hay resultados avanzamos por la otra opción
            {
                status = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyMemory);
            }

            var statusResolution = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyResolution);
            if ((statusResolution.CurrentHorizontalVIDEORESOLUTION == 0) || (statusResolution.CurrentVerticalVIDEORESOLUTION == 0))
            {
                statusResolution = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyResolution);
            }

            var galrolixDotnet = GetInfoGalrolixDotnet();
            var galrolixVcpp2015 = GetInfoGalrolixVcpp2015();
            var statusIE = GetInfoIE();


            // The && chain stops at the first check that fails, so IsRespected is not called on
            // the checks after it.
            var response = statusHDD.IsRespected()
                && typeOfDisk.IsRespected()
                && statusRAM.IsRespected()
                && infoOsSuggest.IsRespected_WinBase()
                && status.IsRespected()
                && statusResolution.IsRespected()


            && galrolixDotnet.IsRespected()
            && galrolixVcpp2015.IsRespected()
            && statusIE.IsRespected()
            ;



            // Installed is read right after construction. If either Office object says it is not
            // installed, the result is false whatever the other checks returned.
            var infoOffice = new GalrolixRequisiteInfoOfficeSuggest();
            var infoOfficeBitness = new BitnessInfoOfficeSuggest();

            if (infoOffice.Installed && infoOfficeBitness.Installed)
            {
                // &= is applied to the whole && expression, so if infoOffice fails, IsRespected is
                // not called on infoOfficeBitness.
                response &= infoOffice.IsRespected()
                    && infoOfficeBitness.IsRespected();

            }
            else
            {
                //No tiene la version 32 o 64 de Office instalada
                response = false;
            }
           
            
            // Clock information is collected here and used below only to decide which entries the
            // display list receives.
            InfoRealTimeClockPrereq infoRTCPrerequisite = new InfoRealTimeClockPrereq();
            infoRTCPrerequisite.InfoRealTimeClock = ClientMachineInfo.GetInfoRealTimeClock();

            // The list order is the display order. A missing internet connection adds its entry
            // first and forces a false result.
            AllGalrolixPreRequisites = new List<GalrolixRequisiteBase>();
            if (!KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
            {

                InfoReqInternetConnection infoInternetConnection = new InfoReqInternetConnection() ;
                AllGalrolixPreRequisites.Add(infoInternetConnection);
                response = false;//No respetamos los prerrequisitos

            }
            AllGalrolixPreRequisites.Add(infoOsSuggest);
            AllGalrolixPreRequisites.Add(statusRAM);
            // The internet probe runs a second time here, so its answer can differ from the first
            // call. The OS bitness entry is listed only when this second probe succeeds.
            if (KCTestInternetConnectionManager.IsInternetConnected(AppConfigManager.URLSTESTINTERNETCONNECTION))
            {
                AllGalrolixPreRequisites.Add(statusBitOS);
            }
                
            AllGalrolixPreRequisites.Add(typeOfDisk);
            AllGalrolixPreRequisites.Add(infoOffice);
            // The Office bitness entry is listed only when the clock check passes, although it
            // still counted toward the result above.
            if (infoRTCPrerequisite.IsRespected() )
            {
                AllGalrolixPreRequisites.Add(infoOfficeBitness);
            }
                
            AllGalrolixPreRequisites.Add(statusHDD);
            AllGalrolixPreRequisites.Add(statusResolution);
            AllGalrolixPreRequisites.Add(galrolixDotnet);
            AllGalrolixPreRequisites.Add(galrolixVcpp2015);
            AllGalrolixPreRequisites.Add(statusIE);

            // The clock entry is added at the end, and only when its check fails.
            if (!infoRTCPrerequisite.IsRespected())
            {
                AllGalrolixPreRequisites.Add(infoRTCPrerequisite);
            }

            return response;
        }

        public static bool IsGalrolixBrowserMinimumRequirements()
        {
            // The supported OS and Office names are fixed here rather than read from resources.
            List<string> listOs2Test = new List<string>() { "Windows 11 x64" };

            List<string> listOffice2Test = new List<string>();
            listOffice2Test.Add("Microsoft Office 2021 x64");
            listOffice2Test.Add("Microsoft Office 2024 x64");
            listOffice2Test.Add("Microsoft 365 x64");

            GalrolixRequisiteInfoOperatingSystem os = GetInfoOs(listOs2Test);
            GalrolixRequisiteInfoBrowser browser = GetInfoBrowser();
            GalrolixRequisiteInfoOfficeSuggest office = new GalrolixRequisiteInfoOfficeSuggest(listOffice2Test);
            // This check reads resolution from WMI only and does not use the dxdiag report.
            GalrolixRequisiteInfoGraphicCard graphicCard = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyResolution);
            GalrolixRequisiteInfoRAMStatus ram = GetInfoRamStatus(TypeCheck.Prerequisite, true);
            string volumeWithoutFreeSpace = null;
            GalrolixRequisiteInfoVolumeHDD infoHarddisk = GetInfoHddVolumeAppdata(true, out volumeWithoutFreeSpace);


            // The display list is filled before any evaluation, so it is available even when the
            // method returns early below.
            AllGalrolixBrowserPreRequisites = new List<GalrolixRequisiteBase>() { os, browser, office, graphicCard,ram, infoHarddisk };

            // The stricter minimum disk test can end the check early, before any other IsRespected
            // is called.
            if (!infoHarddisk.IsRespectedMinimum())
            {
                return false;
            }
            // office.Installed is tested before office.IsRespected, and && stops at the first
            // false value.
            return os.IsRespected() && browser.IsRespected() && office.Installed
                && office.IsRespected() && graphicCard.IsRespected() && ram.IsRespected() && infoHarddisk.IsRespected();
        }

        #endregion

        #region REPORT
        /// <summary>
        /// Uses the same dxdiag-then-WMI fallback for memory as IsMinimumRequirements.
        /// </summary>
        internal static GalrolixRequisiteInfoGraphicCard GetInfoGraphicCardMemoryForReport()
        {
            //Información de la tarjeta gráfica - Sólo memoria

            GalrolixRequisiteInfoGraphicCard status = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyMemory);

            if (status.CurrentVIDEOMEMORY == 0) //No hay resultados avanzamos por la otra opción
            {
                status = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyMemory);
            }
            return status;
        }

        /// <summary>
        /// Uses the same fallback for resolution, switching to WMI when either dimension is 0.
        /// </summary>
        internal static GalrolixRequisiteInfoGraphicCard GetInfoGraphicCardResolutionForReport()
        {
            //Información de la tarjeta gráfica - Sólo resolución
            GalrolixRequisiteInfoGraphicCard infoGraphicCardResolution = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyResolution);

            if ((infoGraphicCardResolution.CurrentHorizontalVIDEORESOLUTION == 0) || (infoGraphicCardResolution.CurrentVerticalVIDEORESOLUTION == 0)) //No hay resultados avanzamos por la otra opción
            {
                infoGraphicCardResolution = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyResolution);
            }
            return infoGraphicCardResolution;
        }

        /// <summary>
        /// Builds one line of text from the memory result and the resolution result. Worked
        /// example: "Card, Video: Dedicated Memory: &lt;message&gt;, Resolution: 1920X1080".
        /// </summary>
        internal static string GetInfoGraphicCardForReport()
        {
            string graphicCardInfoText = "{0}, Video: {1} Memory: {2}, Resolution: {3}X{4}";
            try
            {

                //Información de la tarjeta gráfica - Sólo memoria
                GalrolixRequisiteInfoGraphicCard infoGraphicCardMemory = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyMemory);
                if (infoGraphicCardMemory.CurrentVIDEOMEMORY == 0) //No hay resultados avanzamos por la otra opción
                {
                    infoGraphicCardMemory = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyMemory);
                }
                //Información de la tarjeta gráfica - Sólo resolución
                GalrolixRequisiteInfoGraphicCard infoGraphicCardResolution = GetInfoGraphicCardByDxdiag(enTypeInfoGraphicCard.OnlyResolution);
                if ((infoGraphicCardResolution.CurrentHorizontalVIDEORESOLUTION == 0) || (infoGraphicCardResolution.CurrentVerticalVIDEORESOLUTION == 0)) //No hay resultados avanzamos por la otra opción
                {
                    infoGraphicCardResolution = GetInfoGraphicCard(enTypeInfoGraphicCard.OnlyResolution);
                }

                // IsRespected runs on both objects before their properties are read into the text;
                // the returned values are not kept.
                infoGraphicCardMemory.IsRespected();
                infoGraphicCardResolution.IsRespected();

                graphicCardInfoText = String.Format(graphicCardInfoText, infoGraphicCardMemory.Description, _getTypeVideoMemory(infoGraphicCardMemory), infoGraphicCardMemory.DiscardMessageToDisplay, infoGraphicCardResolution.CurrentHorizontalResolution, infoGraphicCardResolution.CurrentVerticalResolution);
            }
            catch (Exception ex)
            {

                App.log.Error(ex);
                // On any error, all five placeholders become empty, giving ", Video:  Memory: ,
                // Resolution: X".
                graphicCardInfoText = String.Format(graphicCardInfoText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }

            return graphicCardInfoText;

        }
        /// <summary>
        /// Names the memory figure that is set, in the order dedicated, display, then AdapterRAM.
        /// The first two come from the dxdiag report and the last from WMI; when all three are 0
        /// the result is empty.
        /// </summary>
        private static string _getTypeVideoMemory(GalrolixRequisiteInfoGraphicCard infoGraphicCardMemory)
        {
            string response = string.Empty;
            if (infoGraphicCardMemory.CurrentDedicatedMemory > 0)
            {
                response = "Dedicated";
            }
            else if (infoGraphicCardMemory.CurrentDisplayMemory > 0)
            {
                response = "Display";
            }
            else if (infoGraphicCardMemory.CurrentAdapterRAM > 0)
            {
                response = "AdapterRAM";
            }

            return response;
        }
        #endregion
    }
}
