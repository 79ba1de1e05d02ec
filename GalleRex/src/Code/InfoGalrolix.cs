/*
 * Holds diagnostic data about the Galrolix client: file entries, a Redemption component's install
 * state, a numeric KeiValue with text for its status codes, user and product details, and a
 * front-end service endpoint. Most members are plain settable properties. The computed ones are
 * evaluated again on each read, and some of them call the file system or other classes.
 */
using System;
using System.Security.Principal;

namespace GalleRex.Code
{
    public class InfoGalrolixFilesCompatibilityMode
    {
        public string RootPathGalrolix { get; set; }
        public string FullFileName { get; set; }
        public string SettingsMode { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// True when FullFileName starts with RootPathGalrolix, compared case-sensitively. Only
        /// when either path is empty does it fall back to case-insensitive checks. Those checks
        /// compare against the folders of the Outlook, Excel and Word executables reported by
        /// ClientMachineInfo, then test for a name ending in explorer.exe or iexplore.exe. Example:
        /// root C:\G and file C:\G\a.dll give true.
        /// </summary>
        public bool IsResourceGalrolix
        {
            get
            {
                bool result = false;
                if (!string.IsNullOrEmpty(FullFileName) && !string.IsNullOrEmpty(RootPathGalrolix) )
                {
                    result = FullFileName.StartsWith(RootPathGalrolix);
                }
                else
                {
                    // Each check assigns only while result is still false, so the first
                    // application folder that matches stands.
                    if (!string.IsNullOrEmpty(ClientMachineInfo.GetCurrentOfficeInfo("Outlook").FullName) && !result)
                    {
                        // GetParent drops the executable name, so the prefix is that application's
                        // folder, and both sides are lower-cased.
                        result = FullFileName.ToLower().StartsWith(System.IO.Directory.GetParent(ClientMachineInfo.GetCurrentOfficeInfo("Outlook").FullName.ToLower()).ToString());
                    }
                    if (!string.IsNullOrEmpty(ClientMachineInfo.GetCurrentOfficeInfo("Excel").FullName) && !result)
                    {
                        result = FullFileName.ToLower().StartsWith(System.IO.Directory.GetParent(ClientMachineInfo.GetCurrentOfficeInfo("Excel").FullName.ToLower()).ToString());
                    }
                    if (!string.IsNullOrEmpty(ClientMachineInfo.GetCurrentOfficeInfo("Word").FullName) && !result)
                    {
                        result = FullFileName.ToLower().StartsWith(System.IO.Directory.GetParent(ClientMachineInfo.GetCurrentOfficeInfo("Word").FullName.ToLower()).ToString());
                    }
                    if (!result)
                    {
                        result = FullFileName.ToLower().EndsWith("explorer.exe") || FullFileName.ToLower().EndsWith("iexplore.exe");
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Checks the disk on every read. Any exception is logged through App.log and the property
        /// reads as false.
        /// </summary>
        public bool Exists
        {
            get
            {
                bool result = false;
               
                try
                {
                    if (System.IO.File.Exists(FullFileName))
                    {
                        result = true;
                    }

                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                }
                return result;
            }
        }
    }
    
    /// <summary>
    /// InstalledDescription turns Installed into Yes or No for display.
    /// </summary>
    public class InfoGalrolixRedemption
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Bitness { get; set; }
        public string  Path { get; set; }
        public bool Installed { get; set; }
        public string InstalledDescription
        {
            get
            {
                if (!Installed)
                {
                    return "No";
                }
                else
                {
                    return "Yes";
                }
            }
        }
    }

    public class InfoKeiValue
    {

        private int _KeiValue;
        public bool Calculated { get; set; }
        /// <summary>
        /// Any assignment, even of 0, sets Calculated to true, which tells a computed value apart
        /// from the default 0.
        /// </summary>
        public int KeiValue
        {
            get
            {
                return _KeiValue;
            }
            set
            {
                _KeiValue = value;
                Calculated = true;
            }
        }


        /// <summary>
        /// Maps the listed negative codes to messages. Zero, positive values and unlisted negatives
        /// give an empty string; for example, -4 gives the Web Api message while -8 gives empty.
        /// </summary>
        public string KeiValueDescription
        {
            get
            {
                string result = string.Empty;

                switch (KeiValue)
                {
                    case 0:
                        result = string.Empty;
                        break;
                    case -1:
                        result = "Data unavailable for this user";
                        break;
                    case -2:
                        result = "Data not available for this machine";
                        break;
                    case -3:
                        result = "No Internet connection";
                        break;
                    case -4:
                        result = "Galrolix Checker Web Api unavailable";
                        break;
                    case -5:
                        result = "Multiple installations of Galrolix";
                        break;
                    case -6:
                        result = "Galrolix not installed";
                        break;
                    case -7:
                        result = "Disabled by Galrolix Administrator";
                        break;
                    case -500:
                        result = "Internal Server Error";
                        break;
                    default:
                        break;
                }
                return result;
            }

        }


    }
    public class InfoGalrolix
    {
        /// <summary>
        /// Creates InfoKeiValue here, so callers can read or set it without a null check.
        /// </summary>
        public InfoGalrolix() {
            ProcessGalrolixFileName = "TelroVo.ELSA.SmartClient";
            InfoKeiValue = new InfoKeiValue();
        }
        public string ProcessGalrolixFileName { get; set; }
        public string UserName { get; set; }
        public string Office { get; set; }
        public string Product { get; set; }
        public string CountryCode { get; set; }
        public InfoKeiValue InfoKeiValue { get; set; }


    }
    public class InfoUrlGalrolixService
    {
        /// <summary>
        /// Built on each read, so it follows changes to UrlGalrolixService.
        /// </summary>
        public string Name { get => "Front-End Service - " + UrlGalrolixService; }
        public string UrlGalrolixService { get; set; }
        public string Status { get; set; }
        public string IPAddress { get; set; }
        /// <summary>
        /// Passes the current HostName and IPAddress to AppConfigManager.IPAddressCorrect on each
        /// read, so it follows later changes to either value.
        /// </summary>
        public bool IsCorrectIPAddress { get => AppConfigManager.IPAddressCorrect(HostName, IPAddress); }
        public string HostName { get; set; }
    }
}
