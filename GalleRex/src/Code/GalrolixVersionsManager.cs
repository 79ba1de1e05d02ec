/*
 * Builds the list of installed Galrolix editions by walking the machine and user uninstall keys,
 * passing each entry's DisplayName through _IsGalrolixProduct and turning accepted entries into
 * GalrolixVersions objects. The Country is the text after the product name, and the Version comes
 * from DisplayVersion. Nothing is cached, so each call, including IsOneGalrolixVersion, reads the
 * registry again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GalleRex.Code
{
    /// <summary>
    /// Galrolix products installed on this machine, read from the registry uninstall keys.
    /// </summary>
    public static class GalrolixVersionsManager
    {
        private const string GALROLIX_PRODUCT_NAME = "Galrolix";
        private const string UNINSTALL_KEY = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Entries whose DisplayName is "Galrolix" or "Galrolix &lt;country&gt;" (this tool's own entry
        /// excluded), from the machine (both registry views) and the user uninstall keys; an entry
        /// seen in two views is listed once.
        /// </summary>
        public static List<GalrolixVersions> GetListGalrolixVersions()
        {
            var result = new List<GalrolixVersions>();
            // The 32-bit machine view and the user key are always read; the 64-bit machine view is
            // added only on a 64-bit system.
            var roots = new List<Tuple<RegistryHive, RegistryView>>
            {
                Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry32),
                Tuple.Create(RegistryHive.CurrentUser, RegistryView.Default)
            };
            if (Environment.Is64BitOperatingSystem)
            {
                roots.Add(Tuple.Create(RegistryHive.LocalMachine, RegistryView.Registry64));
            }

            foreach (var root in roots)
            {
                // An error in one root, such as denied access, is logged and the loop moves on, so
                // entries gathered from earlier roots are kept.
                try
                {
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(root.Item1, root.Item2))
                    using (RegistryKey uninstall = baseKey.OpenSubKey(UNINSTALL_KEY))
                    {
                        // A missing Uninstall key gives null, and that root is skipped.
                        if (uninstall == null)
                        {
                            continue;
                        }
                        foreach (string subKeyName in uninstall.GetSubKeyNames())
                        {
                            using (RegistryKey entry = uninstall.OpenSubKey(subKeyName))
                            {
                                // An entry that cannot be opened, or a DisplayName that is missing
                                // or not a string, yields null, which _IsGalrolixProduct rejects.
                                string displayName = (entry?.GetValue("DisplayName") as string)?.Trim();
                                if (!_IsGalrolixProduct(displayName))
                                {
                                    continue;
                                }
                                // For example, "Galrolix Italia" gives Country "Italia", while
                                // plain "Galrolix" gives an empty Country; Version is null when
                                // DisplayVersion is missing or not a string.
                                var version = new GalrolixVersions
                                {
                                    ProductName = GALROLIX_PRODUCT_NAME,
                                    Country = displayName.Substring(GALROLIX_PRODUCT_NAME.Length).Trim(),
                                    Version = entry.GetValue("DisplayVersion") as string
                                };
                                // Duplicates are judged on Country and Version only, so the same
                                // install seen in two views is added once, but two versions of one
                                // country are both kept.
                                if (!result.Any(a => a.Country == version.Country && a.Version == version.Version))
                                {
                                    result.Add(version);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                }
            }
            return result;
        }

        public static bool IsOneGalrolixVersion()
        {
            // Returns false both when no edition is found and when more than one distinct
            // country/version pair is found.
            return GetListGalrolixVersions().Count == 1;
        }

        private static bool _IsGalrolixProduct(string displayName)
        {
            if (string.IsNullOrEmpty(displayName) || displayName.Equals(AppConfigManager.PRODUCTNAME, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // The match ignores case; a name such as "GalrolixTools" has no space after the
            // product name and is rejected.
            return displayName.Equals(GALROLIX_PRODUCT_NAME, StringComparison.OrdinalIgnoreCase)
                || displayName.StartsWith(GALROLIX_PRODUCT_NAME + " ", StringComparison.OrdinalIgnoreCase);
        }
    }
}
