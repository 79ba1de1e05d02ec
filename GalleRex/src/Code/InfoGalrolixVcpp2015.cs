using System;
using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Visual C++ 2015 runtime against the version Galrolix needs (VCPP2015VERSION): the x86 runtime
    /// always, the x64 runtime too on a 64-bit system.
    /// </summary>
    public class InfoGalrolixVcpp2015 : GalrolixRequisiteBase
    {
        public InfoGalrolixVcpp2015()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.VCPP2015VERSION.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_Vcpp2015.ToString()); }
        }

        public bool Is64BitOperatingSystem { get; set; }

        public Version TargetVersion { get; set; }

        /// <summary>
        /// Null when the runtime is not installed.
        /// </summary>
        public Version ClientVersion32Bit { get; set; }

        /// <summary>
        /// Null when the runtime is not installed; not read on a 32-bit system.
        /// </summary>
        public Version ClientVersion64Bit { get; set; }

        /// <summary>
        /// The versions found, one per runtime, on one line.
        /// </summary>
        public string CheckerReportMessage
        {
            get { return string.Join(" - ", _GetVersionsFound()); }
        }

        public override bool IsRespected()
        {
            bool result = _IsTargetReached(ClientVersion32Bit)
                && (!Is64BitOperatingSystem || _IsTargetReached(ClientVersion64Bit));
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = _GetVersionsFound();
            }
        }

        private bool _IsTargetReached(Version clientVersion)
        {
            return clientVersion != null && TargetVersion != null && clientVersion.CompareTo(TargetVersion) >= 0;
        }

        private List<string> _GetVersionsFound()
        {
            var versions = new List<string> { "x86: " + _VersionText(ClientVersion32Bit) };
            if (Is64BitOperatingSystem)
            {
                versions.Add("x64: " + _VersionText(ClientVersion64Bit));
            }
            return versions;
        }

        private static string _VersionText(Version version)
        {
            return version != null
                ? version.ToString()
                : LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_NotInstalled.ToString());
        }
    }
}
