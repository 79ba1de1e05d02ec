/*
 * Holds three hardware and runtime checks that all follow the same pattern: the caller fills in
 * measured values, IsRespected (or a variant) compares them with thresholds, and SetErrorMessage
 * fills DiscardMessage. The .NET Core check scans runtime description lines for a 3.1 runtime. The
 * RAM check compares installed or free memory with whichever threshold is non-zero. The graphics
 * check reads its thresholds from resources in the constructor, then compares video memory and
 * screen resolution according to TypeInfo. In every class the message list is built only on the
 * first SetErrorMessage call, so later checks do not refresh it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GalleRex.Resources.Utils;

namespace GalleRex.Code.GalrolixRequisite
{
    public class GalrolixRequisiteInfoGalrolixDotNetCore : GalrolixRequisiteBase
    {
        public GalrolixRequisiteInfoGalrolixDotNetCore()
        {
            // The DOTNETCOREVERSIONKLEOS resource string becomes the threshold text shown for this
            // check.
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.DOTNETCOREVERSIONKLEOS.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelNETVersion.ToString()); }
        }
        /// <summary>
        /// Get the string .net version of the user client
        /// </summary>
        public string CurrentClientDotnetVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Must be assigned before IsRespected runs, because IsRespected iterates it directly; each
        /// entry is one runtime description line.
        /// </summary>
        public string[] Runtimes
        {
            get;
            set;
        }
        List<String> DotNetCoreRuntimes
        {
            get;
            set;
        }

        /// <summary>
        /// Starts a new DotNetCoreRuntimes list on every call, so its contents reflect only the
        /// current Runtimes array.
        /// </summary>
        public override bool IsRespected()
        {
            bool _isRespected = false;
            DotNetCoreRuntimes = new List<String>();
            foreach (string runtime in Runtimes)
            {
                // The pattern needs the "Microsoft.NETCore.App" prefix, a space, then three
                // dot-separated number parts, and it captures the first two. For
                // "Microsoft.NETCore.App 3.1.22 [path]", the match value is "Microsoft.NETCore.App
                // 3.1.22" and group 1 is "3.1".
                Match m = Regex.Match(runtime, @"Microsoft.NETCore.App (\d+.\d+)" + @"." + @"\d+");
                // A successful match has two groups: group 0 is the whole match and group 1 is the
                // captured major.minor.
                if (m.Success && m.Groups.Count == 2)
                {
                    DotNetCoreRuntimes.Add(m.Value);
                    double valueReel;
                    // The invariant culture makes "3.1" parse with a dot in every locale. If
                    // parsing fails, valueReel stays 0, which never equals 3.1.
                    double.TryParse(m.Groups[1].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out valueReel);
                    // A single 3.1 runtime makes the check pass; runtimes with other versions are
                    // still listed but do not change the result.
                    if (3.1 == valueReel)
                        _isRespected = true;
                }
            }

            // Joins every input line, including lines the pattern did not match, e.g. two entries
            // become "a, b".
            CurrentClientDotnetVersion = String.Join(", ", Runtimes);
            SetErrorMessage();
            return _isRespected;
        }

        /// <summary>
        /// Set the values of the OBJ DiscardMessage
        /// </summary>
        public override void SetErrorMessage()
        {
            // Set only once. A later IsRespected call rebuilds DotNetCoreRuntimes, but
            // DiscardMessage keeps the list from the first call.
            if (DiscardMessage == null)
            {
                if (DotNetCoreRuntimes.Count > 0)
                {
                    // Assigns the same list instance, not a copy, so DiscardMessage holds the
                    // matched runtime strings.
                    DiscardMessage = DotNetCoreRuntimes;
                }
                else
                {
                    DiscardMessage = new List<String>();
                    // With no matching runtime, the message is the fixed text "Not found".
                    DiscardMessage.Add("Not found");
                }
            }
        }
    }

    /// <summary>
    /// Checks memory against one of several thresholds. A threshold left at zero is treated as not
    /// configured.
    /// </summary>
    public class GalrolixRequisiteInfoRAMStatus : GalrolixRequisiteBase
    {
        public int ThresholdMEMORYMIN
        {
            get;
            set;
        }
        public int ThresholdMEMORYRECOMM
        {
            get;
            set;
        }
        public int ThresholdMEMORYFREEMIN
        {
            get;
            set;
        }

        private double _TotalInstalled;
        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelMemory.ToString()); }

        }
        public int PercUsed
        {
            get;
            set;
        }
        public double TotalUsed
        {
            get;
            set;
        }
        public double TotalFree
        {
            get;
            set;
        }
        public double Total
        {
            get;
            set;
        }
        /// <summary>
        /// Returns the value set explicitly when it is above zero; otherwise it falls back to
        /// Total. The unset default of 0 therefore also means "use Total".
        /// </summary>
        public double TotalInstalled
        {
            get
            {
                if (_TotalInstalled > 0)
                    return _TotalInstalled;
                return Total;
            }
            set
            {
                _TotalInstalled = value;
            }
        }

        /// <summary>
        /// ThresholdMEMORYMIN takes priority. Installed memory passes when it is equal to or above
        /// the threshold (4 with a threshold of 4 passes; 3.9 fails). If ThresholdMEMORYMIN is
        /// zero, free memory must be strictly above ThresholdMEMORYFREEMIN. If both are zero, the
        /// result is false.
        /// </summary>
        public override bool IsRespected()
        {
            bool _isRespected = false;
            if (ThresholdMEMORYMIN > 0)
            {
                _isRespected = TotalInstalled >= ThresholdMEMORYMIN;
            }
            else if (ThresholdMEMORYFREEMIN > 0)
            {
                _isRespected = TotalFree > ThresholdMEMORYFREEMIN;
            }
            SetErrorMessage();
            return _isRespected;
        }
        /// <summary>
        /// Same decision as IsRespected, but with ThresholdMEMORYRECOMM in place of
        /// ThresholdMEMORYMIN; the free-memory fallback and its strict comparison are unchanged.
        /// </summary>
        public bool IsRespectedRecomm()
        {
            bool _isRespected = false;
            if (ThresholdMEMORYRECOMM > 0)
            {
                _isRespected = TotalInstalled >= ThresholdMEMORYRECOMM;
            }
            else if (ThresholdMEMORYFREEMIN > 0)
            {
                _isRespected = TotalFree > ThresholdMEMORYFREEMIN;
            }
            SetErrorMessage();
            return _isRespected;
        }

        /// <summary>
        /// Set the values of the OBJ DiscardMessage
        /// </summary>
        public override void SetErrorMessage()
        {
            // The message branch depends on ThresholdMEMORYMIN and ThresholdMEMORYFREEMIN only.
            // With both at zero, the list stays empty, even when the recommended check was the one
            // that ran.
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
                // Prints the installed amount with a " GB" suffix, e.g. 8 becomes "8 GB".
                if (ThresholdMEMORYMIN > 0)
                    DiscardMessage.Add(TotalInstalled.ToString() + " GB");
                else if (ThresholdMEMORYFREEMIN > 0)
                {
                    DiscardMessage.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageExpandYourMemoryRam.ToString()));
                }
            }
        }

    }

    /// <summary>
    /// TypeInfo decides whether the graphics check covers video memory, resolution or both. For any
    /// other TypeInfo value, Name is empty and both checks return false.
    /// </summary>
    public class GalrolixRequisiteInfoGraphicCard : GalrolixRequisiteBase
    {
        public enTypeInfoGraphicCard TypeInfo { get; set; }
        /// <summary>
        /// Adds the threshold text only while InformationThreshold is empty, so repeated checks do
        /// not add it twice. It reads ThresholdVIDEOMEMORY, which depends on the current memory
        /// values, so it must run after those have been assigned.
        /// </summary>
        private void _SetInformationThreshold()
        {
            try
            {
                if (InformationThreshold.Count == 0)
                {
                    if (TypeInfo == enTypeInfoGraphicCard.OnlyMemory)
                        InformationThreshold.Add(ThresholdVIDEOMEMORY.ToString() + " MB");
                    else if (TypeInfo == enTypeInfoGraphicCard.OnlyResolution)
                        InformationThreshold.Add(ThresholdVIDEORESOLUTION.ToString());
                    else if (TypeInfo == enTypeInfoGraphicCard.All)
                        InformationThreshold.Add(ThresholdVIDEOMEMORY.ToString() + " MB, " + ThresholdVIDEORESOLUTION.ToString());
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// TypeInfo is set first, so it survives a failure later on. If any resource parse throws,
        /// the exception is swallowed and the thresholds assigned after that point keep their
        /// defaults (0 or null).
        /// </summary>
        public GalrolixRequisiteInfoGraphicCard(enTypeInfoGraphicCard typeInfo)
        {
            try
            {
                this.TypeInfo = typeInfo;
                // UInt32.Parse throws on a missing or non-numeric resource value; the catch below
                // absorbs it.
                ThresholdDedicatedMemory = UInt32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEODEDICATEDMEMORY.ToString()));
                ThresholdDisplayMemory = UInt32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEODISPLAYMEMORY.ToString()));
                ThresholdAdapterRAM = UInt32.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VIDEOADAPTERRAM.ToString()));
                // Builds display strings of the form "<horizontal> x <vertical>". The separate
                // horizontal and vertical strings below are the ones the comparisons parse.
                ThresholdVIDEORESOLUTION = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONRECOMM.ToString()) + " x " + Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONRECOMM.ToString());
                ThresholdVIDEORESOLUTIONMINIMUM = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONMIN.ToString()) + " x " + Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONMIN.ToString());
                ThresholdHorizontalVIDEORESOLUTIONMIN = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONMIN.ToString());
                ThresholdVerticalVIDEORESOLUTIONMIN = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONMIN.ToString());
                ThresholdHorizontalVIDEORESOLUTION = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_HORIZONTALVIDEORESOLUTIONRECOMM.ToString());
                ThresholdVerticalVIDEORESOLUTION = Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_VERTICALVIDEORESOLUTIONRECOMM.ToString());
            }
            catch (Exception)
            { }


        }

        private UInt32 ThresholdDedicatedMemory
        {
            get;
            set;
        }
        private UInt32 ThresholdDisplayMemory
        {
            get;
            set;
        }

        public override string Name
        {
            get
            {
                var nameGraphicCard = string.Empty;
                if (TypeInfo == enTypeInfoGraphicCard.OnlyMemory)
                    nameGraphicCard = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelVideoMemory.ToString());
                else if (TypeInfo == enTypeInfoGraphicCard.OnlyResolution)
                    nameGraphicCard = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelScreenResolution.ToString());
                else if (TypeInfo == enTypeInfoGraphicCard.All)
                    nameGraphicCard = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelVideoCard.ToString());
                return nameGraphicCard;
            }
        }
        public string Description
        {
            get;
            set;
        }

        public UInt32 CurrentHorizontalResolution
        {
            get;
            set;
        }
        public UInt32 CurrentVerticalResolution
        {
            get;
            set;
        }
        public UInt32 CurrentDedicatedMemory
        {
            get;
            set;
        }
        public UInt32 CurrentDisplayMemory
        {
            get;
            set;
        }
        public UInt32 CurrentAdapterRAM
        {
            get;
            set;
        }
        public string VideoModeDescription
        {
            get;
            set;
        }

        public UInt32 ThresholdAdapterRAM
        {
            get;
            set;
        }

        #region OutPut mixed
        /// <summary>
        /// Uses the first non-zero source, in this order: dedicated memory, then display memory,
        /// then adapter RAM. If all three are zero, the result is 0.
        /// </summary>
        public UInt32 CurrentVIDEOMEMORY
        {
            get
            {
                UInt32 _currentVIDEOMEMORY = 0;
                if (CurrentDedicatedMemory > 0)
                    _currentVIDEOMEMORY = CurrentDedicatedMemory;
                else if (CurrentDisplayMemory > 0)
                    _currentVIDEOMEMORY = CurrentDisplayMemory;
                else if (CurrentAdapterRAM > 0)
                    _currentVIDEOMEMORY = CurrentAdapterRAM;

                return _currentVIDEOMEMORY;
            }
        }
        public string CurrentVIDEORESOLUTION
        {
            get
            {
                return CurrentHorizontalResolution + " x " + CurrentVerticalResolution;
            }
        }
        #endregion



        #region Outputs Split
        public UInt32 CurrentHorizontalVIDEORESOLUTION
        {
            get
            {
                return CurrentHorizontalResolution;
            }
        }
        public UInt32 CurrentVerticalVIDEORESOLUTION
        {
            get
            {
                return CurrentVerticalResolution;
            }
        }
        #endregion

        #region Thresholds
        public string ThresholdVIDEORESOLUTION
        {
            get;
            set;
        }
        public string ThresholdVIDEORESOLUTIONMINIMUM
        {
            get;
            set;
        }
        public string ThresholdHorizontalVIDEORESOLUTION
        {
            get;
            set;
        }
        public string ThresholdVerticalVIDEORESOLUTION
        {
            get;
            set;
        }
        public string ThresholdHorizontalVIDEORESOLUTIONMIN
        {
            get;
            set;
        }
        public string ThresholdVerticalVIDEORESOLUTIONMIN
        {
            get;
            set;
        }

        /// <summary>
        /// Picks the threshold from the same source CurrentVIDEOMEMORY used, so the two are
        /// compared like for like. With no non-zero current value both are 0, and
        /// isMinimReqVideoMemory is then true (0 &gt;= 0).
        /// </summary>
        public UInt32 ThresholdVIDEOMEMORY
        {
            get
            {
                UInt32 _thresholdVIDEOMEMORY = 0;
                if (CurrentDedicatedMemory > 0)
                    _thresholdVIDEOMEMORY = ThresholdDedicatedMemory;
                else if (CurrentDisplayMemory > 0)
                    _thresholdVIDEOMEMORY = ThresholdDisplayMemory;
                else if (CurrentAdapterRAM > 0)
                    _thresholdVIDEOMEMORY = ThresholdAdapterRAM;

                return _thresholdVIDEOMEMORY;
            }
        }
        #endregion

        #region isRespectedValues
        bool isMinimReqResolution
        {
            get
            {
                bool _isMinimReqResolution = false;
                try
                {
                    // Both dimensions must reach the minimum. A null or non-numeric threshold
                    // string makes UInt32.Parse throw, which the catch turns into false.
                    _isMinimReqResolution =
                        CurrentHorizontalVIDEORESOLUTION >= UInt32.Parse(ThresholdHorizontalVIDEORESOLUTIONMIN) &&
                        (CurrentVerticalVIDEORESOLUTION >= UInt32.Parse(ThresholdVerticalVIDEORESOLUTIONMIN));
                    return _isMinimReqResolution;
                }
                catch (Exception)
                {
                    return _isMinimReqResolution;
                }
            }
        }

        bool isRecommReqResolution
        {
            get
            {
                bool _isRecommReqResolution = false;
                try
                {
                    // Same test against the recommended resolution strings; a parse failure again
                    // gives false.
                    _isRecommReqResolution =
                        CurrentHorizontalVIDEORESOLUTION >= UInt32.Parse(ThresholdHorizontalVIDEORESOLUTION) &&
                        (CurrentVerticalVIDEORESOLUTION >= UInt32.Parse(ThresholdVerticalVIDEORESOLUTION));
                    return _isRecommReqResolution;
                }
                catch (Exception)
                {
                    return _isRecommReqResolution;
                }
            }
        }

        bool isMinimReqVideoMemory
        {
            get
            { return CurrentVIDEOMEMORY >= ThresholdVIDEOMEMORY; }
        }

        /// <summary>
        /// Verify if the PC configuration is included in the minimum requirisites
        /// </summary>
        public bool IsRespectedMinimum()
        {
            // Uses minimum video memory and minimum resolution; an unlisted TypeInfo value gives
            // false.
            bool _isRespected = false;
            if (TypeInfo == enTypeInfoGraphicCard.OnlyMemory)
                _isRespected = isMinimReqVideoMemory;
            else if (TypeInfo == enTypeInfoGraphicCard.OnlyResolution)
                _isRespected = isMinimReqResolution;
            else if (TypeInfo == enTypeInfoGraphicCard.All)
                _isRespected = isMinimReqVideoMemory && isMinimReqResolution;
            SetErrorMessage();
            _SetInformationThreshold();
            return _isRespected;
        }

        /// <summary>
        /// Verify if the PC configuration is included in the recommended requirisites
        /// </summary>
        public override bool IsRespected()
        {
            // The recommended check differs from IsRespectedMinimum only in resolution: video
            // memory is still compared with the minimum thresholds.
            bool _isRespected = false;
            if (TypeInfo == enTypeInfoGraphicCard.OnlyMemory)
                _isRespected = isMinimReqVideoMemory;
            else if (TypeInfo == enTypeInfoGraphicCard.OnlyResolution)
                _isRespected = isRecommReqResolution;
            else if (TypeInfo == enTypeInfoGraphicCard.All)
                _isRespected = isMinimReqVideoMemory && isRecommReqResolution;
            // Messages are built before the threshold text. Whichever of the two checks runs first
            // fixes both, because neither is rebuilt afterwards.
            SetErrorMessage();
            _SetInformationThreshold();
            return _isRespected;
        }
        #endregion
        /// <summary>
        /// Set the values of the OBJ DiscardMessage
        /// </summary>
        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
                // For All, the line reads "<Name> has " Video Memory = N MB, Current Resolution =
                // H x V "". The single-type cases show only the measured value.
                if (TypeInfo == enTypeInfoGraphicCard.All)
                    DiscardMessage.Add(Name + " has \" Video Memory = " + CurrentVIDEOMEMORY + " MB, Current Resolution = " + CurrentVIDEORESOLUTION + " \"");
                else if (TypeInfo == enTypeInfoGraphicCard.OnlyMemory)
                    DiscardMessage.Add(CurrentVIDEOMEMORY.ToString() + " MB");
                else if (TypeInfo == enTypeInfoGraphicCard.OnlyResolution)
                    DiscardMessage.Add(CurrentVIDEORESOLUTION);
            }
        }

        public List<string> ListDisplayTabDiffNoProblemsFound
        {
            get;
            set;
        }
    }
}
