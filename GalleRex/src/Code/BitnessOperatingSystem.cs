using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Bitness of the operating system: Galrolix needs x64. PRE_OSBITSNUMBER is the text shown as
    /// the recommendation.
    /// </summary>
    public class BitnessOperatingSystem : GalrolixRequisiteBase
    {
        public BitnessOperatingSystem()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_OSBITSNUMBER.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelOperatingSystemBitness.ToString()); }
        }

        public ClientMachineInfo.OperatingSystemBitness BitNess { get; set; }

        /// <summary>
        /// Localized text of the bitness found.
        /// </summary>
        public string Caption { get; set; }

        public override bool IsRespected()
        {
            bool result = BitNess == ClientMachineInfo.OperatingSystemBitness.x64;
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
