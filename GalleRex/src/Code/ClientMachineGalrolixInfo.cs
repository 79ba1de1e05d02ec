using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GalleRex.Utils;
using Microsoft.Win32;

namespace GalleRex.Code
{
    /// <summary>
    /// What this machine holds of the Galrolix client: installation, the sign-in it saved, its
    /// front-end services, the Redemption library it uses and programs run in compatibility mode.
    /// </summary>
    public static class ClientMachineGalrolixInfo
    {
        /// <summary>
        /// Config file the Galrolix client keeps in its roaming AppData folder, holding the saved
        /// sign-in as the XML form of InfoGalrolix (UserName, Office, CountryCode).
        /// </summary>
        private const string CLIENT_CONFIG_FILE_NAME = "ClientConfig.xml";
        private const string REDEMPTION_PROGID = "Redemption.RDOSession";
        private const string COMPATIBILITY_LAYERS_KEY = @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";

        public static bool IsGalrolixInstalled()
        {
            return GalrolixVersionsManager.GetListGalrolixVersions().Count > 0;
        }

        /// <summary>
        /// The sign-in saved by the user in the Galrolix client, with today's KEI for it when office
        /// and user name are both there; null when there is no config file.
        /// </summary>
        public static InfoGalrolix GetInfoGalrolixFromClientConfigXML()
        {
            InfoGalrolix infoGalrolix = null;
            try
            {
                string configFile = Path.Combine(App.AppdataPath, "Galrolix", CLIENT_CONFIG_FILE_NAME);
                if (File.Exists(configFile))
                {
                    // An unreadable file is logged by the serializer and counts as an empty sign-in.
                    infoGalrolix = Serializer.DeSerializeObject<InfoGalrolix>(configFile) ?? new InfoGalrolix();
                    if (!string.IsNullOrEmpty(infoGalrolix.Office) && !string.IsNullOrEmpty(infoGalrolix.UserName))
                    {
                        infoGalrolix.InfoKeiValue = new InfoKeiValue
                        {
                            KeiValue = GalleRexCalculator.GetIndex(infoGalrolix.CountryCode, infoGalrolix.Office, infoGalrolix.UserName, ClientMachineInfo.GetMachineId())
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return infoGalrolix;
        }

        /// <summary>
        /// One item per front-end URL of the URLGalrolixServices resource ('|'-separated): its host,
        /// the IPv4 address the host resolves to and the HTTP status ("OK" when it answers 200).
        /// </summary>
        public static List<InfoUrlGalrolixService> GetInfoUrlGalrolixService()
        {
            var result = new List<InfoUrlGalrolixService>();
            try
            {
                string urls = Properties.Resources.ResourceManager.GetString(EnKeyResource.URLGalrolixServices.ToString());
                foreach (string url in urls.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var item = new InfoUrlGalrolixService { UrlGalrolixService = url.Trim() };
                    try
                    {
                        item.HostName = new Uri(item.UrlGalrolixService).Host;
                        item.IPAddress = Dns.GetHostAddresses(item.HostName)
                            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString();
                        item.Status = _GetHttpStatus(item.UrlGalrolixService);
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex);
                        item.Status = ex.Message;
                    }
                    result.Add(item);
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Status name of a HEAD request ("OK", "NotFound" …), or the kind of failure when no HTTP
        /// answer came ("NameResolutionFailure", "Timeout" …).
        /// </summary>
        private static string _GetHttpStatus(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode.ToString();
                }
            }
            catch (WebException ex)
            {
                App.log.Error(ex);
                using (var response = ex.Response as HttpWebResponse)
                {
                    return response != null ? response.StatusCode.ToString() : ex.Status.ToString();
                }
            }
        }

        /// <summary>
        /// The Redemption library (Outlook access used by Galrolix) as registered for COM, one item
        /// per registry view: x86 always, x64 on a 64-bit system.
        /// </summary>
        public static List<InfoGalrolixRedemption> GetInfoGalrolixRedemption()
        {
            var result = new List<InfoGalrolixRedemption>();
            var views = Environment.Is64BitOperatingSystem
                ? new[] { RegistryView.Registry32, RegistryView.Registry64 }
                : new[] { RegistryView.Registry32 };
            foreach (RegistryView view in views)
            {
                try
                {
                    var item = new InfoGalrolixRedemption
                    {
                        Name = REDEMPTION_PROGID,
                        Bitness = view == RegistryView.Registry64 ? "x64" : "x86"
                    };
                    using (RegistryKey classesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view))
                    using (RegistryKey clsidKey = classesRoot.OpenSubKey(REDEMPTION_PROGID + @"\CLSID"))
                    {
                        string clsid = clsidKey?.GetValue(null) as string;
                        if (!string.IsNullOrEmpty(clsid))
                        {
                            using (RegistryKey serverKey = classesRoot.OpenSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
                            {
                                item.Path = serverKey?.GetValue(null) as string;
                            }
                        }
                    }
                    item.Installed = !string.IsNullOrEmpty(item.Path) && File.Exists(item.Path);
                    if (item.Installed)
                    {
                        item.Version = FileVersionInfo.GetVersionInfo(item.Path).FileVersion;
                    }
                    result.Add(item);
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Programs set to run in compatibility mode (AppCompatFlags\Layers of the user and of the
        /// machine): the file, its compatibility settings and where the setting is stored.
        /// </summary>
        public static List<InfoGalrolixFilesCompatibilityMode> GetInfoGalrolixFilesCompatibilityMode()
        {
            var result = new List<InfoGalrolixFilesCompatibilityMode>();
            RegistryView machineView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            _AddFilesCompatibilityMode(result, RegistryHive.CurrentUser, RegistryView.Default, "HKCU");
            _AddFilesCompatibilityMode(result, RegistryHive.LocalMachine, machineView, "HKLM");
            return result;
        }

        private static void _AddFilesCompatibilityMode(List<InfoGalrolixFilesCompatibilityMode> result, RegistryHive hive, RegistryView view, string type)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey layers = baseKey.OpenSubKey(COMPATIBILITY_LAYERS_KEY))
                {
                    if (layers != null)
                    {
                        foreach (string fileName in layers.GetValueNames())
                        {
                            result.Add(new InfoGalrolixFilesCompatibilityMode
                            {
                                FullFileName = fileName,
                                SettingsMode = Convert.ToString(layers.GetValue(fileName)),
                                Type = type
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
        }
    }
}
