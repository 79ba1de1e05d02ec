namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// Settings of the error-log archive built by KCZIPDataArchive.
    /// </summary>
    public class DataArchiveConfig
    {
        /// <summary>
        /// Machine name, part of the archive name ErrorLogs_&lt;MachineInfo&gt;_&lt;timestamp&gt;.ZIP.
        /// </summary>
        public string MachineInfo { get; set; }
        /// <summary>
        /// Roaming AppData folder holding the Galrolix folder.
        /// </summary>
        public string AppDataPath { get; set; }
        public string ArchiveDir { get; set; }
        /// <summary>
        /// When true the archive is not protected by ZipPassword.
        /// </summary>
        public bool SkipEncryption { get; set; }
        public string ZipPassword { get; set; }
        /// <summary>
        /// Its LOG *.txt and xml files are archived; a missing folder is skipped.
        /// </summary>
        public string GalrolixSetupPath { get; set; }
        /// <summary>
        /// Deleted when empty; a missing folder is skipped.
        /// </summary>
        public string OffCatLogDir { get; set; }
        /// <summary>
        /// Session log folder, deleted after a successful save.
        /// </summary>
        public string LogDir { get; set; }
        public string WinSatPathFile { get; set; }
        /// <summary>
        /// Application log file, relative to the application folder.
        /// </summary>
        public string LogFileName { get; set; }
        /// <summary>
        /// Searched for setupverifier_main_*.txt.
        /// </summary>
        public string TempPath { get; set; }
        public bool AppCrashIncluded { get; set; }
    }
}
