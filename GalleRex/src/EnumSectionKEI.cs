/*
 * Three enums whose member names act as string keys. The requisite classes pass EnKeyResource
 * names to the resource manager and EnKeyLocalization names to LocalizationManager.GetResourceText
 * through ToString, so what counts is each name's exact text, not its numeric value. Renaming a
 * member used this way breaks its lookup unless the entry it is looked up in is renamed too.
 */
namespace GalleRex
{
    /// <summary>
    /// Enum Application configurations. Cause Appconfig can be different based on environment this setting was reverse in a config class.
    /// </summary>
    public enum EnKeyConfig
    {
        /// <summary>
        /// Lookups by name do not depend on member order. Inserting a member shifts the numeric
        /// values after it, which matters only where the integers themselves are stored or
        /// compared.
        /// </summary>
        URLROOT,
        NTPServers,

        URLSPEEDTESTKLEOSSERVICEDOWNLOAD,
        URLSPEEDTESTKLEOSSERVICEUPLOAD,
        URLGETKEI,
        URLVALIDTOKEN,
        URLPOSTERRORSARCHIVE,
        URLSTESTINTERNETCONNECTION,
        URL_DOWNLOAD_QUICKSUPPORT_BLOB,
        URLINFOSTATUSWAPI,        
        URLGETKEYWEBAPI,
        AUTOUPDATE,
        URLDOWNLOADUPDATE,
        PRODUCTNAME,
        PRODUCTVERSION,
        WEBAPI_APPLICATIONNAME,        
        URLDOWNLOADPDFCREATORSETUP,

    }

    /// <summary>
    /// Lookups use the exact name, including case and underscores. For example,
    /// WindowGalrolixPrerequisites_LabelBrowser.ToString() yields that same text as the key.
    /// </summary>
    public enum EnKeyLocalization
    {
         WindowAuth_Title,
         WindowAuth_Office,
         WindowAuth_UserName,
         WindowAuth_OK,
         WindowKEIMain_Title,
         WindowKEIMain_BtnSupport,
         WindowKEIMain_BtnCheck,
         WindowKEIMain_BtnCheck2,
         WindowKEIMain_LbIntro,
         WindowKEIMain_SpinnerTextBottom,
         WindowKEIMain_SpinnerTextBottomDownloading,
         WindowSuggestions_SpinnerTextBottomDownloadingPDFCreator,
         FileNotFound,
         ErrorInDownloading,
         NoInternetConnection,
         Token,
         InvalidToken,
         UnableToCollectGalrolixLogs,
         SendGalrolixLogsOK, 
         WindowGalrolixChecker_Title,
         WindowGalrolixBrowserChecker_Title,
         LinkChangeCredentials,
         WindowGalrolixPerformanceMonitor_CheckAgain,
         WindowGalrolixPerformanceMonitor_Details,
         WindowGalrolixPerformanceMonitor_WrongCredentials,
         WindowGalrolixPerformanceMonitor_Installed,
         WindowGalrolixPerformanceMonitor_GalrolixInstalledVersions,
         WindowGalrolixPerformanceMonitor_GalrolixNotInstalled,
         WindowGalrolixPerformanceMonitor_UnexpectedInterruption,
         WindowGalrolixPerformanceMonitor_KEI,
         WindowGalrolixPerformanceMonitor_PREREQUISITES,
         WindowGalrolixPerformanceMonitor_INTERNETSPEED,
         WindowGalrolixPerformanceMonitor_IMPROVEMENTS,
         WindowGalrolixPerformanceMonitor_KLEOSVERSIONS,
         WindowGalrolixPerformanceMonitor_CHECKINPROGRESS,
         WindowGalrolixVersions_Title,
         WindowGalrolixSpeedTest_LabelMinimum,
         WindowGalrolixPrerequisites_LabelMinimumRequi,
         WindowGalrolixPrerequisites_LabelYourComputerSettings,
         /// <summary>
         /// Used as the display Name of the operating system requisite.
         /// </summary>
         WindowGalrolixPrerequisites_LabelOperatingSystem,
         WindowGalrolixPrerequisites_LabelVideoMemory,
         WindowGalrolixPrerequisites_LabelScreenResolution,
         WindowGalrolixPrerequisites_LabelVideoCard,
         WindowGalrolixPrerequisites_LabelFreeDiskSpace,
         WindowGalrolixPrerequisites_LabelMemory,
         WindowGalrolixPrerequisites_LabelNETVersion,
         WindowGalrolixPrerequisites_LabelPDFCreatorVersion,
         /// <summary>
         /// Used as the display Name of the Office requisite.
         /// </summary>
         WindowGalrolixPrerequisites_LabelOfficePrograms,
         WindowGalrolixPrerequisites_MinimumOfficePrograms,
         WindowGalrolixPrerequisites_LabelRealTimeClock,
         WindowGalrolixSuggestions_ErrorMessageFREEDISKSPACEPERC,
         WindowGalrolixSuggestions_ErrorMessagehealthAccessDenied,
         WindowGalrolixSuggestions_ErrorMessageHardDiskFailure,
         WindowGalrolixSuggestions_ErrorMessageRebootYourPC,
         WindowGalrolixSuggestions_ErrorMessageConsiderWired,
         WindowGalrolixSuggestions_ErrorMessageAntivirus,
         WindowGalrolixSuggestions_ErrorMessageKeepUpdatedYourSystem,
         WindowGalrolixSuggestions_ErrorMessageExpandYourMemoryRam,
         WindowGalrolixSuggestions_ErrorMessageNoOfficeProgram,
         WindowGalrolixSuggestions_ErrorMessageNoMSOutLook,
         WindowGalrolixSuggestions_ErrorMessageNoMSWord,
         WindowGalrolixPerformanceMonitor_NoOS,
         WindowGalrolixChecker_BtnClose,
         WindowGalrolixPerformanceMonitor_NoInternet,
         WindowGalrolixPerformanceMonitor_NotConnected,
         WindowGalrolixPerformanceMonitor_Connected,
         WindowGalrolixPerformanceMonitor_NoInternetConnection,
         WindowGalrolixPerformanceMonitor_DataUnavailable_Machine,
         WindowGalrolixPerformanceMonitor_DataUnavailable_User,
         WindowGalrolixSpeedTest_LabelConsiderSimNote,
         WindowGalrolixPerformanceMonitor_SpinnerText2,
         WindowKEIMain_IntroButton1,
         WindowKEIMain_IntroButton2,
         WindowKEIMain_SpinnerText2,
         WindowKEIMain_DescriptionProcessOTP,
         WindowSpeedTest_Internet,
         WindowSpeedTest_Galrolix,
         WindowSpeedTest_CHECKINPROGRESS,
         WindowSpeedTest_Error,
         WindowGalrolixChecker_SpeedTestExecutionDate,
         WindowKCUpdate_SpinnerTextBottomDownloading,
         KCNeedsUpdate,
         KCNeedsUpdate_OK,
         WindowKEIMain_CheckBoxOffCat,
         WindowKEIMain_CheckBoxOffCatToolTip,
         WindowKEIMain_TVSetupUnavailableOnLine,
         ErrorInWaitingExecutingTV,
         MessageWaitingExecutingTV,
         WindowKEIAdv_UnableToGenerateArchive,
         WindowKEIAdv_ViewErrorLogsArchive,
         WindowGalrolixPrerequisites_LabelIE,
         /// <summary>
         /// Used as the display Name of the browser requisite.
         /// </summary>
         WindowGalrolixPrerequisites_LabelBrowser,
         WindowGalrolixSuggestions_ErrorMessageNoPDFCREATOR,
         ErrorInExecutingPDFCreator_Setup,
         GDPR,
         Accept_GDPR,
         WindowGalrolixPrerequisites_Vcpp2013,
         WindowGalrolixPrerequisites_NotInstalled,
         WindowGalrolixPrerequisites_LabelOperatingSystemBitness,
         WindowGalrolixPrerequisites_MinimumOfficeProgramsBitness,
         WindowGalrolixPrerequisites_LabelOfficeProgramsBitness,
         WindowGalrolixPrerequisites_LabelDiskType,
         WindowGalrolixPrerequisites_LabelRecommendedRequi,
         /// <summary>
         /// The default Office requisite constructor shows this text as its threshold.
         /// </summary>
         WindowGalrolixPrerequisites_RecommOfficePrograms,
         WindowGalrolixPrerequisites_RecommOfficeProgramsBitness,
         WindowGalrolixPrerequisites_MinimumOfficeBitness,
         WindowGalrolixPrerequisites_RecommOSBitness,
         WindowGalrolixPrerequisites_unabletoretrievedotnet,
         WindowGalrolixPrerequisites_RecommOfficeBitness,
         WindowGalrolixPrerequisites_Vcpp2015
    }

    /// <summary>
    /// Each name is read through Properties.Resources.ResourceManager.GetString, which returns null
    /// when no entry exists. The callers then parse that value, and Version.Parse or int.Parse
    /// throws on null or malformed text.
    /// </summary>
    public enum EnKeyResource
    {
        DOTNETRELEASEKLEOS,          
        DOTNETVERSIONKLEOS,
        DOTNETCOREVERSIONKLEOS,

        NDAYSUPDATES,
        
        PRE_FREEDISKSPACE,
        PRE_KLEOSBROWSERFREEDISKSPACE,
        PRE_KLEOSBROWSER_FREEDISKSPACEMIN,
        PRE_KLEOSBROWSER_FREEDISKSPACERECOMM,
        /// <summary>
        /// PRE_OSBUILDNUMBER, PRE_OSBUILDNUMBERMIN, PRE_OSBUILDNUMBER_BASE and PRE_OSSP_BASE must
        /// hold integers, because the operating system requisite parses them with int.Parse.
        /// </summary>
        PRE_OSBUILDNUMBER,
        /// <summary>
        /// The operating system requisite does not read PRE_OSSP; its ThresholdValueSP is not
        /// loaded from resources.
        /// </summary>
        PRE_OSSP,
        PRE_VIDEOADAPTERRAM,
        PRE_HORIZONTALRESOLUTION,
        PRE_MEMORYMIN,
        PRE_KLEOSBROWSER_MEMORYMIN,

        SUGG_FREEDISKSPACEPERC,
        SUGG_PDFCREATORVERSION,       

        SUGG_MEMORYFREEMIN,
        
        SUGG_PDFCREATORURLFIX,

        /// <summary>
        /// The recommended Word and Outlook values must be dotted versions. They are parsed in Init
        /// and parsed again on each recommended check.
        /// </summary>
        RECOMM_WORDVERSION,
        RECOMM_OUTLOOKVERSION,

        SUGG_MAXDAYSFROMLASTREBOOT,

        URLGalrolixServices,

        PRE_MAXDIFFREALCLOCKTIME,

        SYS_ZIPPASSWORD,
        PRE_VIDEODISPLAYMEMORY,
        PRE_VIDEODEDICATEDMEMORY,

        PRE_SPEEDTESTMINDOWNLOAD,
        PRE_SPEEDTESTMINUPLOAD,
        PRE_KLEOSMINDOWNLOAD,
        PRE_KLEOSMINUPLOAD,

        NUMBERMINUTESCACHESPEEDTEST,

        INCORRECTATTEMPTNUMBERMINUTES,
        MAXNUMBERINCORRECTATTEMPT,

        INCORRECTATTEMPTNUMBERMINUTES2,
        MAXNUMBERINCORRECTATTEMPT2,

        NUMBERMINUTESARCHIVELIVE,

        PRE_KLEOSSPEEDDOWNLOAD_SIZE,
        PRE_KLEOSSPEEDUPLOAD_SIZE,

        LEVEL2_TIMEOUT1WAITINGSTARTTV,
        LEVEL2_TIMEOUT2STARTCHECKAFTERERRORTV,
        PRE_IEVERSION,
        /// <summary>
        /// Only display text is read for the browsers. The minimum versions actually compared are
        /// constants in the browser requisite.
        /// </summary>
        PRE_BROWSERCHROME,
        PRE_BROWSERSAFARI,
        PRE_BROWSEREDGE,
        TEAMVIEWER_FILEVERSION,
        TIMEOUT_VIEWERROR_FOR_DOWNLOADTV,
        LEVEL2_TIMEOUT_CORRECTSTART_TV,
        PRE_SPEEDTEST_TIMEOUT,
        VCPP2013VERSION,
        PRE_OSBITSNUMBER,
        SUGG_OFFICEBITSNUMBER,
        PRE_DISKTYPE,
        PRE_VIDEORESOLUTION,
        PRE_HORIZONTALVIDEORESOLUTION,
        PRE_VERTICALVIDEORESOLUTION,
        PRE_MINDISKTYPE,
        PRE_MEMORYRECOMM,
        PRE_KLEOSBROWSER_MEMORYRECOMM,
        PRE_HORIZONTALVIDEORESOLUTIONMIN,
        PRE_VERTICALVIDEORESOLUTIONMIN,
        PRE_HORIZONTALVIDEORESOLUTIONRECOMM,
        PRE_VERTICALVIDEORESOLUTIONRECOMM,
        PRE_OSBUILDNUMBERMIN,
        VCPP2015VERSION,
        PRE_OSBITSNUMBERMIN,
        /// <summary>
        /// The minimum Word and Outlook values are parsed as dotted versions by the Office
        /// requisite, in Init and in each minimum check.
        /// </summary>
        MIN_WORDVERSION,
        MIN_OUTLOOKVERSION,
        PRE_OSBUILDNUMBER_BASE,
        PRE_OSSP_BASE
    }

}
