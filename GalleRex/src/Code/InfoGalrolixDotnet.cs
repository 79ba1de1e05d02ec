using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// .NET Framework 4.5+ release installed against the release Galrolix needs (DOTNETRELEASEKLEOS).
    /// No release found fails.
    /// </summary>
    public class InfoGalrolixDotnet : GalrolixRequisiteBase
    {
        public InfoGalrolixDotnet()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETVERSIONKLEOS.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelNETVersion.ToString()); }
        }

        /// <summary>
        /// Description of the installed version; empty when none was found.
        /// </summary>
        public string CurrentClientDotnetVersion { get; set; }

        /// <summary>
        /// Release number of the installed version (registry NDP v4 Release); 0 when none was found.
        /// </summary>
        public int CurrentClientDotnetRelease { get; set; }

        public int DotnetReleaseGalrolix { get; set; }

        public string DotnetVersionGalrolix { get; set; }

        public override bool IsRespected()
        {
            bool result = CurrentClientDotnetRelease > 0 && CurrentClientDotnetRelease >= DotnetReleaseGalrolix;
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>
                {
                    string.IsNullOrEmpty(CurrentClientDotnetVersion)
                        ? LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_unabletoretrievedotnet.ToString())
                        : CurrentClientDotnetVersion
                };
            }
        }
    }
}
