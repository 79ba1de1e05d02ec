/*
 * Checks clock drift: IsRespected passes when the difference in minutes is no greater than the
 * limit carried by InfoRealTimeClock. The found column shows that difference, and the threshold
 * column shows the resource limit.
 */
using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Difference between the system clock and the NTP time, against the allowed minutes
    /// (PRE_MAXDIFFREALCLOCKTIME).
    /// </summary>
    public class InfoRealTimeClockPrereq : GalrolixRequisiteBase
    {
        public InfoRealTimeClockPrereq()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MAXDIFFREALCLOCKTIME.ToString()) + " min");
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelRealTimeClock.ToString()); }
        }

        public ClientMachineInfo.InfoRealTimeClock InfoRealTimeClock { get; set; }

        public override bool IsRespected()
        {
            // InfoRealTimeClock must be set first. The limit is read from that object, not from
            // the resource used in the constructor. An equal value passes: a 5-minute difference
            // against a limit of 5 is respected.
            bool result = InfoRealTimeClock.DifferenceInMinute <= InfoRealTimeClock.PRE_MAXDIFFREALCLOCKTIME;
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                // Built only once: later calls keep the first text even if InfoRealTimeClock
                // changes.
                DiscardMessage = new List<string> { InfoRealTimeClock.DifferenceInMinute + " min" };
            }
        }
    }
}
