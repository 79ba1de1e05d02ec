/*
 * Runs the set of suggestion checks: disk space, drive health, Windows Update, antivirus, network,
 * RAM, Office and system uptime. It logs how long the slow collection steps take, publishes the
 * check objects in AllGalrolixSuggestions for later display, and returns whether they passed.
 * GetInfoPDFCreator separately reads the PDFCreator install state from the uninstall registry key,
 * together with the list of accepted versions.
 */
using log4net.Filter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using GalleRex.Code.DTOModel;
using GalleRex.Properties;

namespace GalleRex.Code
{
    /// <summary>
    /// Runs every suggestion check, publishes the results in AllGalrolixSuggestions and reports
    /// whether all of them passed.
    /// </summary>
    public class GalrolixSuggestionsManager
    {
        /// <summary>
        /// Reused for every timed step: Reset and Start before the step, Stop and log after it.
        /// Being static, one timer serves every call.
        /// </summary>
        static Stopwatch _processTimer = new Stopwatch();
	/// <summary>
	/// Stays null until IsMinimumSuggestions first runs; each run replaces it with a new list.
	/// </summary>
	public static List<GalleRex.Code.GalrolixRequisite.GalrolixRequisiteBase> AllGalrolixSuggestions = null;
        /// <summary>
        /// Splits the SUGG_PDFCREATORVERSION resource on '|', e.g. "a|b" gives two entries.
        /// Version.Parse throws on any malformed entry.
        /// </summary>
        static Version[] _GetPDFCreatorVersions()
        {
            string[] versionArray = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_PDFCREATORVERSION.ToString()).Split(new Char[] { '|' });
            Version[] versions = new System.Version[versionArray.Length];
            int i = 0;
            foreach (var item in versionArray)
            {
                versions[i] = Version.Parse(item);
                i++;
            }
            return versions;
        }

        /// <summary>
        /// Loads the accepted versions first, so a parse failure skips the registry lookup and the
        /// returned object keeps its defaults.
        /// </summary>
        public static InfoPDFCreator GetInfoPDFCreator()
        {
            InfoPDFCreator infoPDF = new InfoPDFCreator();

            try
            {
                infoPDF.VersionsPDFCreatorCompliant = _GetPDFCreatorVersions();

                // Looks in the 32-bit registry view first and sets Installed and Version only when
                // the uninstall key exists there.
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey rkVersion = rk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{0001B4FD-9EA3-4D90-A79E-FD14BA3AB01D}"))
                    {
                        if (rkVersion != null)
                        {
                            string version = rkVersion.GetValue("PDFCreatorVersion").ToString();

                            infoPDF.Installed = true;
                            infoPDF.Version = version;
                        }
                        else
                        {
                            // Checks the 64-bit view only when the 32-bit key is missing and the
                            // OS is 64-bit; on a 32-bit OS a missing key leaves Installed unset.
                            if (Environment.Is64BitOperatingSystem)
                            {
                                using (RegistryKey rk64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                                {
                                    using (RegistryKey rkVersion64 = rk64.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{0001B4FD-9EA3-4D90-A79E-FD14BA3AB01D}"))
                                    {
                                        if (rkVersion64 != null)
                                        {
                                            string version64 = rkVersion64.GetValue("PDFCreatorVersion").ToString();

                                            infoPDF.Installed = true;
                                            infoPDF.Version = version64;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a missing PDFCreatorVersion value, is logged,
                // and the object filled so far is still returned.
                App.log.Error(ex);
            }

            return infoPDF;
        }

        /// <summary>
        /// Collects every check object, combines their results into one flag, and rebuilds
        /// AllGalrolixSuggestions as a side effect.
        /// </summary>
        public static bool IsMinimumSuggestions()
        {
            string volumeWithoutFreeSpace = string.Empty;

            ////// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();

            GalrolixRequisiteInfoVolumeHDD infoHddVolumeLocalAppData = GalrolixPrerequisitesManager.GetInfoHddVolumeAppdata(false, out volumeWithoutFreeSpace);
            
            _processTimer.Stop();
            // ElapsedMilliseconds / 1000 is integer division, so times are logged in whole seconds
            // rounded down (1999 ms logs as 0).
            GalleRex.App.log.Info("              GalrolixPrerequisitesManager.GetInfoHddVolumeAppdata -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            infoHddVolumeLocalAppData.Volume = volumeWithoutFreeSpace;
            // UInt64.Parse throws on a non-numeric resource value, and nothing in this method
            // catches it.
            infoHddVolumeLocalAppData.ThresholdSuggestionValue = UInt64.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_FREEDISKSPACEPERC.ToString()));

            //// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();

            InfoSmartHDD _infoHdd = new InfoSmartHDD();
            _infoHdd.list = ClientMachineInfo.GetInfoSmartHdd();

            _processTimer.Stop();
            GalleRex.App.log.Info("              ClientMachineInfo.GetInfoSmartHdd -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            //// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();

            // Only the construction of this object is timed, under the label in the log line.
            WinUpdateItemSuggest _winUpdate = new WinUpdateItemSuggest();

            _processTimer.Stop();
            GalleRex.App.log.Info("              ClientMachineInfo.GetInfoLastUpdateWindowsUpdate -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            var infoAntivirus = new InfoAntivirusSuggest();
            infoAntivirus.ListAntivirus = ClientMachineInfo.GetInfoAntivirus();

            //// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();

            InfoConnectionNetWorkSuggest _netWorkChecker = new InfoConnectionNetWorkSuggest();
            _netWorkChecker.InfoConnectionNetWork = ClientMachineInfo.GetInfoNetWork();

            _processTimer.Stop();
            GalleRex.App.log.Info("              ClientMachineInfo.GetInfoNetWork -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            //// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();

            GalrolixRequisiteInfoRAMStatus infoRAM = GalrolixPrerequisitesManager.GetInfoRamStatus(TypeCheck.Prerequisite);
            GalrolixRequisiteInfoRAMStatus infoRAMSugg = null;
            // The suggestion-level RAM check exists only when the prerequisite-level check passes.
            // Otherwise infoRAMSugg stays null, is left out of the result, and is not listed.
            if (infoRAM.IsRespected())
            {
                infoRAMSugg = GalrolixPrerequisitesManager.GetInfoRamStatus(TypeCheck.Suggestion);
            }

            _processTimer.Stop();
            GalleRex.App.log.Info("              GalrolixPrerequisitesManager.GetInfoRamStatus(TypeCheck.Prerequisite) -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            //// #### Begin Monitoring;
            _processTimer.Reset();
            _processTimer.Start();
            GalleRex.Code.GalrolixRequisite.GalrolixRequisiteInfoOfficeSuggest infoOffice = new Code.GalrolixRequisite.GalrolixRequisiteInfoOfficeSuggest();
            _processTimer.Stop();
            GalleRex.App.log.Info("              new InfoOfficeSuggest() -- the time spent on: " + (_processTimer.ElapsedMilliseconds / 1000).ToString() + " seconds");
            //// #### End Monitoring;

            bool isRespected = infoHddVolumeLocalAppData.IsRespected()
                            && _infoHdd.IsRespected()
                            && _winUpdate.IsRespected()
                            && infoAntivirus.IsRespected()
                            && _netWorkChecker.IsRespected();

            // The operands above use &&, so once one check fails the checks after it are not
            // called there. The single & here always calls IsRespected, whatever the current
            // result.
            if (infoRAMSugg != null)
                isRespected = isRespected & infoRAMSugg.IsRespected();
            AllGalrolixSuggestions = new List<GalrolixRequisiteBase>();

            // Calls _infoHdd.IsRespected again. On failure, whatever DiscardMessage held is
            // replaced with the one ErrorMessage line.
            if(!_infoHdd.IsRespected())
            {
                _infoHdd.DiscardMessage.Clear();
                _infoHdd.DiscardMessage.Add(_infoHdd.ErrorMessage);
            }

            // adding Office suggestion if is not respected
            // NOTICE: the order must be followed due to the "MS Office bitness check" and its wizard windows chain
            if (!infoOffice.Installed)
            {
                // The Office check is listed, and counted in the result, only when Word or Outlook
                // is missing.
                AllGalrolixSuggestions.Add(infoOffice);
                // Single & makes IsRespected run even when isRespected is already false, before
                // DiscardMessage is cleared below.
                isRespected = isRespected & infoOffice.IsRespected();
                // The messages from IsRespected are discarded and replaced by exactly one line
                // naming what is missing: both programs, Outlook only, or Word only.
                infoOffice.DiscardMessage.Clear();
                if (!infoOffice.InfoMsOutLook.Installed && !infoOffice.InfoMsWord.Installed)
                {
                    infoOffice.DiscardMessage.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageNoOfficeProgram.ToString()));
                }
                else if (!infoOffice.InfoMsOutLook.Installed)
                {
                    infoOffice.DiscardMessage.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageNoMSOutLook.ToString()));
                }
                else if (!infoOffice.InfoMsWord.Installed)
                {
                    infoOffice.DiscardMessage.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageNoMSWord.ToString()));
                }
            }

            // adding suggestions to the list
            AllGalrolixSuggestions.Add(infoHddVolumeLocalAppData);
            // After the optional Office entry, the list order is fixed: volume, drive, updates,
            // antivirus, network, then RAM when present.
            AllGalrolixSuggestions.Add(_infoHdd);
            AllGalrolixSuggestions.Add(_winUpdate);
            AllGalrolixSuggestions.Add(infoAntivirus);
            AllGalrolixSuggestions.Add(_netWorkChecker);
            if (infoRAMSugg != null)
                AllGalrolixSuggestions.Add(infoRAMSugg);

            var resultSysUptime = true;
            var sysUptime = new SystemUptimeSuggest();
            var optionFastBoot = sysUptime.OptionFastBoot;
            // The uptime check is skipped only when fast boot reports exactly 1; with fast boot
            // off or unknown it runs, and it is listed only when it fails.
            if (optionFastBoot == null || optionFastBoot.Value != 1)
            {
                resultSysUptime = sysUptime.IsRespected();
                if (!resultSysUptime)
                {
                    // adding System Uptime. Suggestion if is not respected
                    AllGalrolixSuggestions.Add(sysUptime);
                }
            }

            // A skipped or passing uptime check leaves resultSysUptime true and does not change
            // the result.
            isRespected = isRespected && resultSysUptime;
            return isRespected;
        }
    }
}
