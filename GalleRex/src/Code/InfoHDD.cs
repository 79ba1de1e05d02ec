using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Type of the disk Galrolix runs from. Only a rotational disk ("HDD") fails: an unknown or
    /// unspecified type cannot be judged. The PRE_DISKTYPE resource is the text shown as the
    /// recommendation.
    /// </summary>
    public class InfoHDD : GalrolixRequisiteBase
    {
        public InfoHDD()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_DISKTYPE.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelDiskType.ToString()); }
        }

        /// <summary>
        /// "HDD", "SSD", "SCM", "Unspecified", "Unknow" or empty.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// The disk type found, as the report shows it against the threshold.
        /// </summary>
        public string ThresholdValue
        {
            get { return Caption; }
        }

        public override bool IsRespected()
        {
            bool result = Caption != "HDD";
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string> { Caption };
            }
        }
    }
}
