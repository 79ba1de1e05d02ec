/*
 * Decides whether Windows meets build-number thresholds. The constructor copies the caller's
 * threshold texts for display and parses the build thresholds from resources. The caller sets
 * BuildNumber, ServicePackMajorVersion, BitNess and Caption before any check. IsRespected also
 * requires x64 bitness and a non-Arm64 OS, while IsRespected_WinBase and IsRespectedMinimum
 * compare only build and service pack. Each check fills DiscardMessage with the Caption.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalleRex.Properties;
using GalleRex.Resources.Utils;

namespace GalleRex.Code.GalrolixRequisite
{
    /// <summary>
    /// Requisite check for the operating system
    /// </summary>
    public class GalrolixRequisiteInfoOperatingSystem : GalrolixRequisiteBase
    {
        public GalrolixRequisiteInfoOperatingSystem(List<string> thresholds)
        {
            foreach (string item in thresholds)
            {
                InformationThreshold.Add(item);
            }

            // int.Parse throws when a resource entry is missing or is not an integer.
            ThresholdValueBuildNumber = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBER.ToString()));
            ThresholdValueBuildNumber_WinBase = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBER_BASE.ToString()));
            ThresholdValueBuildNumberMin = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBUILDNUMBERMIN.ToString()));
            ThresholdValueSP_WinBase = int.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSSP_BASE.ToString()));
            
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelOperatingSystem.ToString()); }
        }

        public int ThresholdValueBuildNumber { get; set; }

        public int ThresholdValueBuildNumber_WinBase { get; set; }

        public int ThresholdValueBuildNumberMin { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays 0 unless the caller assigns it. At 0, an
        /// exactly equal build passes with any service pack.
        /// </summary>
        public int ThresholdValueSP { get; set; }
        public int ThresholdValueSP_WinBase { get; set; }


        public string Caption { get; set; }

        public string BuildNumber { get; set; }

        public string Version { get; set; }

        public string BuildSO { get; set; }

        public ushort ServicePackMajorVersion { get; set; }

        public ushort ServicePackMinorVersion { get; set; }

        public uint OsLanguage { get; set; }

        public ClientMachineInfo.OperatingSystemBitness BitNess { get; set; }


        /// <summary>
        /// Check that the product respect the minimum requirements
        /// </summary>
        public override bool IsRespected()
        {
            // A higher build passes; an equal build passes when the service pack is at least
            // ThresholdValueSP. With a threshold of 19045, "19046" passes and "19044" fails.
            // Convert.ToInt32 of a null string gives 0, so a missing build fails, while
            // non-numeric text throws.
            bool result = false;

            if (System.Convert.ToInt32(BuildNumber) > ThresholdValueBuildNumber)
            {
                result = true;
            }

            if ((System.Convert.ToInt32(BuildNumber) == ThresholdValueBuildNumber) && (ServicePackMajorVersion >= ThresholdValueSP))
            {
                result = true;
            }

            // Runs after the build tests, so a build that passes still fails on any bitness other
            // than x64.
            if (BitNess != ClientMachineInfo.OperatingSystemBitness.x64)
            {
                result = false;
            }

            // OSArchitecture reports the operating system's architecture, so Arm64 Windows fails
            // even when BitNess says x64.
            if (RuntimeInformation.OSArchitecture == Architecture.Arm64)
            {
                result = false;
            }

            SetErrorMessage();

            return result;
        }

        /// <summary>
        /// Same build and service-pack rule as IsRespected, but with the _WinBase thresholds and no
        /// bitness or architecture test.
        /// </summary>
        public bool IsRespected_WinBase()
        {
            bool result = false;

            if (System.Convert.ToInt32(BuildNumber) > ThresholdValueBuildNumber_WinBase)
            {
                result = true;
            }

            if ((System.Convert.ToInt32(BuildNumber) == ThresholdValueBuildNumber_WinBase) && (ServicePackMajorVersion >= ThresholdValueSP_WinBase))
            {
                result = true;
            }

            SetErrorMessage();

            return result;

        }

        /// <summary>
        /// Check that the product respect the minimum
        /// </summary>
        public bool IsRespectedMinimum()
        {
            // Uses the minimum build threshold but compares the service pack with
            // ThresholdValueSP.
            bool result = false;

            if (System.Convert.ToInt32(BuildNumber) > ThresholdValueBuildNumberMin)
            {
                result = true;
            }

            if ((System.Convert.ToInt32(BuildNumber) == ThresholdValueBuildNumberMin) && (ServicePackMajorVersion >= ThresholdValueSP))
            {
                result = true;
            }

            SetErrorMessage();

            return result;
        }

        /// <summary>
        /// Built once, holding only Caption, so DiscardMessageToDisplay returns the caption alone.
        /// </summary>
        public override  void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string> { Caption };
            }
        }

        /// <summary>
        /// Not read by any check in this class.
        /// </summary>
        public string WinVer_Version { get; set; }
                
        public string WinVer_OSBuild { get; set; }

    }
}
