/*
 * Resolves the program's working folders under the application base directory, creating each one
 * on first access. It also resolves a temp path from TEMP or, failing that, TMPDIR.
 */
using System;
using System.IO;
using log4net;
using System.Reflection;

namespace GalrolixExperienceCommon.Code
{
    public class ProgramPath
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A create failure is only logged, so callers still receive the path even when it does not
        /// exist.
        /// </summary>
        private static string _GetFullDirectory(string dir)
        {
            var fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
            try
            {
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return fullPath;
        }

        /// <summary>
        /// Every getter call re-checks the folder and creates it if needed, so a folder deleted
        /// while the program runs comes back on next access.
        /// </summary>
        public static string SystemLogDir
        {
            get
            {
                return _GetFullDirectory(Path.Combine("LOG", "System"));
            }
        }
        public static string OffCatLogDir
        {
            get
            {
                return _GetFullDirectory(Path.Combine("LOG", "OffCat"));
            }
        }

        /// <summary>
        /// ReportDir and LogDir resolve to the same LOG folder, which also holds the System, OffCat
        /// and Events subfolders.
        /// </summary>
        public static string ReportDir
        {
            get
            {
                return _GetFullDirectory("LOG");
            }
        }

        public static string TVDir
        {
            get
            {
                return _GetFullDirectory("TV");
            }
        }

        public static string OffCatDir
        {
            get
            {
                return _GetFullDirectory(Path.Combine("Tools", "OffCat"));
            }
        }

        public static string LogDir
        {
            get
            {
                return _GetFullDirectory("LOG");
            }
        }

        public static string ArchiveDir
        {
            get
            {
                return _GetFullDirectory("Archive");
            }
        }

        public static string EventsDir
        {
            get
            {
                return _GetFullDirectory(Path.Combine("LOG", "Events"));
            }
        }

        public static string WinSatPathFile()
        {
            string path = Environment.GetEnvironmentVariable("TEMP");
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Environment.GetEnvironmentVariable("TMPDIR");
            }
            // Path.Combine sits outside the try. If TEMP is blank and TMPDIR is unset, path is
            // null and this throws to the caller.
            path = Path.Combine(path, "WinSatFile");
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return path;
        }

        /// <summary>
        /// Returns null when TEMP is blank and TMPDIR is unset, or TMPDIR's blank value when both
        /// are blank.
        /// </summary>
        public static string GetTempPath()
        {
            string path = Environment.GetEnvironmentVariable("TEMP");
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Environment.GetEnvironmentVariable("TMPDIR");
            }
            return path;
        }
    }
}
