/*
 * Flags a machine whose time since the last reboot exceeds a day limit taken from the
 * SUGG_MAXDAYSFROMLASTREBOOT resource. The constructor reads the limit, the uptime, the install
 * date and the fast-boot setting. IsRespected compares uptime with the limit and builds the reboot
 * message only on failure.
 */
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using GalleRex.Code.DTOModel;
using System;
using System.Collections.Generic;
using System.Text;

namespace GalleRex.Code
{
    [LevelAlertReqAttribute(AlertColor.Orange)]
    public class SystemUptimeSuggest : GalrolixRequisiteBase
    {
        public override string Name
        {
            get { return "System Uptime"; }
        }
        public TimeSpan LastUptime
        {
            get;
            set;
        }
        /// <summary>
        /// 1 if fastboot is enabled and the machine don't shutdown completly when you choose to shutdown
        /// </summary>
        public Nullable<int> OptionFastBoot
        {
            get;
            set;
        }
        public string InstallDate
        {
            get;
            set;
        }
        
        public SystemUptimeSuggest() 
        {
            // The same resource provides both the threshold text shown to the user and the numeric
            // limit. Convert.ToInt16 throws if the value is not a number that fits in a short.
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_MAXDAYSFROMLASTREBOOT.ToString()));

            this.ThresholdValue = Convert.ToInt16(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_MAXDAYSFROMLASTREBOOT.ToString()));

            ClientMachineInfo.SystemUptime infoSystemUptime = ClientMachineInfo.GetSystemUptime();
            LastUptime = infoSystemUptime.SysUptime;
            InstallDate = infoSystemUptime.InstallDate;
            OptionFastBoot = ClientMachineInfo.GetInfoFastboot();
        }

        public int ThresholdValue
        {
            get;
            set;
        }

        public override bool IsRespected()
        {
            // TotalDays includes fractions: with a limit of 7, an uptime of 7 days and 1 hour is
            // about 7.04 and fails, while exactly 7 days passes.
            bool _isRespected = LastUptime.TotalDays <= ThresholdValue;
            if (!_isRespected)
                this.SetErrorMessage();
            return _isRespected;
        }

        /// <summary>
        /// Set the values of the OBJ DiscardMessage
        /// </summary>
        public override void SetErrorMessage()
        {
            // Built once; the day limit fills the {0} placeholder of the localized reboot text.
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
                DiscardMessage.Add(string.Format(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageRebootYourPC.ToString()), ThresholdValue));
            }
        }

        public string LastUptimeForReport
        {
            get
            {
                // Days holds whole days, so long uptimes never wrap, e.g. 3 days 4:05:06 shows as
                // "3d : 4h : 5m : 6s".
                return String.Format("{0}d : {1}h : {2}m : {3}s", LastUptime.Days, LastUptime.Hours, LastUptime.Minutes, LastUptime.Seconds);
            }
        }
    }
}
