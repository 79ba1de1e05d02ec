using System.Collections.Generic;
using System.Linq;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// S.M.A.R.T. health of the disks: fails when a disk predicts a failure (Status false; an
    /// unknown status counts as healthy). DiscardMessage names the failing disks, ErrorMessage holds
    /// the advice shown on its own in the Suggestions window.
    /// </summary>
    public class InfoSmartHDD : GalrolixRequisiteBase
    {
        public InfoSmartHDD()
        {
            InformationThreshold.Add("No disk failure predicted");
        }

        public override string Name => "HDD Smart";

        public List<ClientMachineInfo.HddInfoSmart> list { get; set; }

        public override bool IsRespected()
        {
            bool result = !list.Any(a => a.Status == false);
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = list.Where(a => a.Status == false)
                    .Select(a => a.Model + " (" + a.SerialNumber + "): " + a.StatusDescription)
                    .ToList();
                ErrorMessage = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageHardDiskFailure.ToString());
            }
        }
    }
}
