using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace GalleRex.Code
{
    /// <summary>
    /// Installed .NET Framework versions read from the NDP registry keys, as described in
    /// "How to determine which .NET Framework versions are installed".
    /// </summary>
    public static class GetDotNetVersion
    {
        private const string _NDP_KEY = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        /// <summary>
        /// Version text of the 4.5+ runtime from NDP\v4\Full\Release, e.g. "4.8"; empty when the
        /// key or the value is missing. release receives the Release DWORD (0 when missing).
        /// </summary>
        public static string Get45PlusFromRegistry(out int release)
        {
            release = 0;
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var ndpKey = baseKey.OpenSubKey(_NDP_KEY + @"v4\Full\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        release = Convert.ToInt32(ndpKey.GetValue("Release"));
                        return _checkFor45PlusVersion(release);
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Versions 1.0 to 4.0 found under NDP, each as "key version [SPn]", joined with ", ".
        /// </summary>
        public static string GetFrameworkVersions1To4FromRegistry()
        {
            var versions = new List<string>();
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var ndpKey = baseKey.OpenSubKey(_NDP_KEY))
                {
                    if (ndpKey == null)
                        return string.Empty;

                    foreach (var versionKeyName in ndpKey.GetSubKeyNames())
                    {
                        // Skip .NET Framework 4.5 and later, reported by Get45PlusFromRegistry.
                        if (versionKeyName == "v4" || !versionKeyName.StartsWith("v"))
                            continue;

                        using (var versionKey = ndpKey.OpenSubKey(versionKeyName))
                        {
                            var name = (string)versionKey.GetValue("Version", "");
                            var sp = versionKey.GetValue("SP", "").ToString();
                            if (!string.IsNullOrEmpty(name))
                            {
                                versions.Add(versionKeyName + " " + name + (string.IsNullOrEmpty(sp) || sp == "0" ? string.Empty : " SP" + sp));
                                continue;
                            }
                            // v4.0 and older layouts keep the version in sub-keys (Client, Full).
                            foreach (var subKeyName in versionKey.GetSubKeyNames())
                            {
                                using (var subKey = versionKey.OpenSubKey(subKeyName))
                                {
                                    name = (string)subKey.GetValue("Version", "");
                                    sp = subKey.GetValue("SP", "").ToString();
                                    if (!string.IsNullOrEmpty(name))
                                        versions.Add(versionKeyName + " " + subKeyName + " " + name + (string.IsNullOrEmpty(sp) || sp == "0" ? string.Empty : " SP" + sp));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return string.Join(", ", versions);
        }

        /// <summary>
        /// Minimum Release value of each version, from the Microsoft table.
        /// </summary>
        private static string _checkFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= 533320) return "4.8.1 or later";
            if (releaseKey >= 528040) return "4.8";
            if (releaseKey >= 461808) return "4.7.2";
            if (releaseKey >= 461308) return "4.7.1";
            if (releaseKey >= 460798) return "4.7";
            if (releaseKey >= 394802) return "4.6.2";
            if (releaseKey >= 394254) return "4.6.1";
            if (releaseKey >= 393295) return "4.6";
            if (releaseKey >= 379893) return "4.5.2";
            if (releaseKey >= 378675) return "4.5.1";
            if (releaseKey >= 378389) return "4.5";
            return string.Empty;
        }
    }
}
