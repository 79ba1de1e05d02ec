using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalrolixExperienceCommon.Code;
using Win32;

namespace GalleRex.Code
{
    /// <summary>
    /// The static part is the sign-in state of the session (monitor and LogOn windows); an instance
    /// holds what ReportManager collects about the machine for the report.
    /// </summary>
    public class ClientInfo
    {
        #region sign-in state

        private static InfoGalrolix _currentInfoGalrolix;

        /// <summary>
        /// The sign-in saved by the user in the Galrolix client. Assigning it also sets
        /// CurrentCredentialFromXML (true only for a saved sign-in) and, when not null, the country
        /// code, which outlives a later sign-in typed in the LogOn window.
        /// </summary>
        public static InfoGalrolix CurrentInfoGalrolix
        {
            get { return _currentInfoGalrolix; }
            set
            {
                _currentInfoGalrolix = value;
                CurrentCredentialFromXML = value != null;
                if (value != null)
                {
                    CurrentGalrolixCountryCode = value.CountryCode;
                }
            }
        }

        /// <summary>
        /// True while the credentials in use came from the saved client config file.
        /// </summary>
        public static bool CurrentCredentialFromXML { get; set; }

        public static string CurrentGalrolixCountryCode { get; private set; }

        public static string CurrentGalrolixOffice { get; set; }

        public static string CurrentGalrolixUserName { get; set; }

        public static string CurrentMachineId { get; set; }

        /// <summary>
        /// Signed in when both office and user name are known.
        /// </summary>
        public static bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(CurrentGalrolixOffice) && !string.IsNullOrEmpty(CurrentGalrolixUserName);
        }

        #endregion

        #region report data

        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public string MachineId { get; set; }
        public string SmartScreenEnabled { get; set; }
        public GalrolixRequisiteInfoOperatingSystem OperatingSystem { get; set; }
        public string OperatingSystemBitness { get; set; }
        public string IexplorerVersion { get; set; }
        public string Cpu { get; set; }
        public string CpuBenchmarkKC { get; set; }
        public string CurrentDotNetVersion { get; set; }
        public string Proxy { get; set; }
        public string InfoRealTimeClockForReport { get; set; }

        public GalrolixRequisiteInfoGraphicCard GraphicCardMemory { get; set; }
        public GalrolixRequisiteInfoGraphicCard GraphicCardResolution { get; set; }
        public string GraphicCardText { get; set; }
        public GalrolixRequisiteInfoRAMStatus InfoRamStatusMEMORYMINREC { get; set; }
        public GalrolixRequisiteInfoRAMStatus InfoRamStatusMEMORYFreeMIN { get; set; }
        public List<GalrolixRequisiteInfoVolumeHDD> InfoVolumeWmi { get; set; }
        public List<ClientMachineInfo.HddInfoSmart> InfoSmartHdd { get; set; }
        public List<WinsatInfo> ListWinsatInfo { get; set; }

        public SystemUptimeSuggest InfoSystemUptime { get; set; }
        public ClientMachineInfo.InfoComputerSystemTimeZone InfoComputerSystemTimeZone { get; set; }
        public ClientMachineInfo.InfoComputerDomain ComputerDomain { get; set; }
        public List<ClientMachineInfo.InfoEnvironmentVariable> ListInfoEnvironmentVariables { get; set; }
        public List<ClientMachineInfo.InfoFolderRedirection> ListInfoFolderRedirection { get; set; }
        public List<ClientMachineInfo.InfoEventLogs> ListInfoEventLogs { get; set; }

        public List<global::ClientMachineInfo.InfoAntivirus> InfoAntivirus { get; set; }
        public List<ClientMachineInfo.InfoInstalledPrograms> InfoInstalledPrograms { get; set; }
        public InfoGalrolixDotnet InfoGalrolixDotnet { get; set; }
        public InfoGalrolixVcpp2015 InfoGalrolixVcpp2015 { get; set; }
        public InfoIE InfoIE { get; set; }

        public InfoConnectionNetWorkSuggest InfoConnectionNetWorkSuggest { get; set; }
        public List<ClientMachineInfo.AdapterConfiguration> ListAdapterConfiguration { get; set; }
        public InfoResultSpeedTestInternet CurrentInfoResultSpeedTestInternet { get; set; }
        public InfoResultSpeedTest CurrentInfoResultSpeedTestGalrolix { get; set; }

        public GalrolixRequisiteInfoOfficeSuggest InfoOfficeSuggest { get; set; }
        public List<ClientMachineInfo.InfoMsOffice> InfoMsOffice { get; set; }
        public ClientMachineInfo.InfoOffice365Channels Office365Channel { get; set; }
        public List<ClientMachineInfo.InfoMsOfficeAddIn> InfoMsOfficeAddIn { get; set; }
        public List<ClientMachineInfo.InfoCheckResult> InfoWordAutomaticCheckIn { get; set; }
        public List<ClientMachineInfo.InfoCheckResult> InfoOutlookSync { get; set; }

        public bool WuauservUp { get; set; }
        public bool BITSUp { get; set; }
        public List<ProcessInfo> ListActiveProcess { get; set; }
        public List<ClientMachineInfo.InfoWindowsService> InfoWindowsServices { get; set; }
        public bool WindowsUpdateServiceEnabled { get; set; }
        public ClientMachineInfo.WinUpdateItem LastWinUpdateItem { get; set; }

        public List<InfoUrlGalrolixService> InfoUrlGalrolixServices { get; set; }
        public List<InfoGalrolixRedemption> InfoGalrolixRedemptions { get; set; }
        public List<InfoGalrolixFilesCompatibilityMode> InfoGalrolixFilesCompatibilityModes { get; set; }
        public ClientMachineInfo.InfoOptions InfoInternationalOptions { get; set; }
        public ClientMachineInfo.InfoUserAccessControl InfoUserAccessControl { get; set; }
        public List<GalrolixVersions> GalrolixVersions { get; set; }
        private InfoGalrolix _infoGalrolix;
        /// <summary>
        /// Without a saved sign-in (no client config file) the report reads an empty one.
        /// </summary>
        public InfoGalrolix InfoGalrolix
        {
            get { return _infoGalrolix ?? new InfoGalrolix(); }
            set { _infoGalrolix = value; }
        }

        #endregion
    }
}
