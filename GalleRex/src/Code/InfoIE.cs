using System;
using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Internet Explorer version against the one Galrolix needs (PRE_IEVERSION). An unknown
    /// version fails.
    /// </summary>
    public class InfoIE : GalrolixRequisiteBase
    {
        public InfoIE()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_IEVERSION.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelIE.ToString()); }
        }

        /// <summary>
        /// Null when the installed version could not be read.
        /// </summary>
        public Version CurrentIEVersion { get; set; }

        public Version ReqIEVersion { get; set; }

        public override bool IsRespected()
        {
            bool result = CurrentIEVersion != null && ReqIEVersion != null && CurrentIEVersion.CompareTo(ReqIEVersion) >= 0;
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string> { CurrentIEVersion != null ? CurrentIEVersion.ToString() : "Not found" };
            }
        }
    }
}
