/*
 * Checks whether the installed Word and Outlook builds have the bitness set in the
 * SUGG_OFFICEBITSNUMBER resource. Program details come from ClientMachineInfo once, in the
 * constructor. IsRespected tests each program and then passes both results to
 * SetErrorMessage(params bool[]), which turns them into localized lines in DiscardMessage.
 * GetBitnessUserFriendly turns a bitness string into the text shown to the user.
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
    public class BitnessInfoOfficeSuggest : GalrolixRequisiteBase
    {
        /// <summary>
        /// Reads Word and Outlook details once, so later checks use this snapshot. Each bitness
        /// string comes from a second GetCurrentOfficeInfo call for its program, not from the
        /// stored InfoMsWord or InfoMsOutLook objects.
        /// </summary>
        public BitnessInfoOfficeSuggest()
        {
            // The recommended-bitness text used as the threshold is the same text
            // GetBitnessUserFriendly returns for "x64".
            InformationThreshold.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_RecommOfficeProgramsBitness.ToString()));
            InfoMsWord = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Word.ToString());
            InfoMsOutLook = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Outlook.ToString());
            InfoMsWordBitness = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Word.ToString()).Bitness;
            InfoMsOutLookBitness = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Outlook.ToString()).Bitness;
        }

        /// <summary>
        /// True only when Outlook and Word are both installed; if either one is missing, this is
        /// false.
        /// </summary>
        public bool Installed
        {
            get
            {
                return InfoMsOutLook.Installed && InfoMsWord.Installed;
            }
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelOfficeProgramsBitness.ToString()); }
        }
        public ClientMachineInfo.InfoMsOffice InfoMsWord
        {
            get;
            set;
        }
        public ClientMachineInfo.InfoMsOffice InfoMsOutLook
        {
            get;
            set;
        }

        public string InfoMsWordBitness
        {
            get;
            set;
        }
        public string InfoMsOutLookBitness
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false when Word details or Word bitness are missing. Otherwise it compares the
        /// bitness with the resource value using case-sensitive ordinal equality, so a difference
        /// in case or padding counts as a failure.
        /// </summary>
        public bool IsCurrentWordBitnessGalrolixCompliant()
        {
            if (InfoMsWord == null || string.IsNullOrEmpty(InfoMsWord.Bitness))
                return false;
            string modernOfficeBitness = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_OFFICEBITSNUMBER.ToString());
            return InfoMsWord.Bitness.Equals(modernOfficeBitness);
        }
        /// <summary>
        /// Runs the same test as the Word check, on Outlook's details.
        /// </summary>
        public bool IsCurrentOutLookBitnessGalrolixCompliant()
        {
            if (InfoMsOutLook == null || string.IsNullOrEmpty(InfoMsOutLook.Bitness))
                return false;
            string modernOfficeBitness = Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_OFFICEBITSNUMBER.ToString());
            return InfoMsOutLook.Bitness.Equals(modernOfficeBitness);
        }

        /// <summary>
        /// Both checks run before the results are combined, so SetErrorMessage always gets two
        /// flags (Word first, then Outlook), even when Word has already failed.
        /// </summary>
        public override bool IsRespected()
        {
            bool respectedValueWord = this.IsCurrentWordBitnessGalrolixCompliant();
            bool respectedValueOutLook = this.IsCurrentOutLookBitnessGalrolixCompliant();
            bool _isRespected = respectedValueWord && respectedValueOutLook;
            SetErrorMessage(respectedValueWord, respectedValueOutLook);
            return _isRespected;
        }

        /// <summary>
        /// Empty; IsRespected calls the params overload below, and that overload builds the
        /// messages.
        /// </summary>
        public override void SetErrorMessage()
        {

        }

        /// <summary>
        /// Fills DiscardMessage only on the first call, while it is still null; later calls keep
        /// the first set of messages.
        /// </summary>
        public void SetErrorMessage(params bool[]respectedValue)
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
               
                // When Word and Outlook report different OfficeType values, each failing program
                // gets its own line, starting with its name. The flags are read by position: index
                // 0 is Word and index 1 is Outlook.
                if (InfoMsWord != null && !InfoMsWord.OfficeType.Equals(InfoMsOutLook.OfficeType))
                {
                    if (respectedValue != null)
                    {
                        if (respectedValue.Length != 0 && !respectedValue[0])
                            DiscardMessage.Add("Word "+( !respectedValue[0] ? GetBitnessUserFriendly(InfoMsWord.Bitness) : " is correct "));
                        if (respectedValue.Length > 1  && !respectedValue[1])
                            DiscardMessage.Add("Outlook " + (!respectedValue[1] ? GetBitnessUserFriendly(InfoMsOutLook.Bitness) : " is correct "));
                    }
                }
                else if (InfoMsWord != null && InfoMsWord.Bitness.Equals(InfoMsOutLook.Bitness))
                {
                    // Same OfficeType with the same bitness adds one shared line. Same OfficeType
                    // with different bitness adds nothing, so DiscardMessage stays an empty list.
                    DiscardMessage.Add(GetBitnessUserFriendly(InfoMsWord.Bitness));
                }
            }
        }
        /// <summary>
        /// "x64" maps to the recommended-bitness text. "x86" and any other value, including null
        /// (which a string switch sends to default), map to the minimum-bitness text.
        /// </summary>
        private string GetBitnessUserFriendly(string bitness)
        {
            string msgUserFriendly = "";
            switch (bitness)
            {
                case "x64":
                    msgUserFriendly = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_RecommOfficeProgramsBitness.ToString());
                    break;
                case "x86":
                    msgUserFriendly = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_MinimumOfficeProgramsBitness.ToString());
                    break;
                default:
                    msgUserFriendly = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_MinimumOfficeProgramsBitness.ToString());
                    break;
            }
            return msgUserFriendly;
        }

    }
}
