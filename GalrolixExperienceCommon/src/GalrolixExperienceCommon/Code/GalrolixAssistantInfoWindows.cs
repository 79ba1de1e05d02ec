using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net;

namespace GalrolixExperienceCommon.Code
{
  /// <summary>
  /// Windows collector; any exception stops the remaining steps, since one try block covers them all.
  /// </summary>
  public class GalrolixAssistantInfoWindows : GalrolixAssistantInfo
  {
    private readonly ILog logger = LogManager.GetLogger(typeof(GalrolixAssistantInfoWindows));

    public override void AddAssistantInfo(ZipFile zipFile)
    {
      try
      {
        // Roaming AppData (%APPDATA%) holds the app data; Local AppData (%LOCALAPPDATA%) the
        // Squirrel install folder and the settings.
        var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        var localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var tempPath = ProgramPath.GetTempPath();

        AddAppDataDir(zipFile, appDataPath);

        AddAssistantDocumentSyncTempList(zipFile, appDataPath);

        AddLogs(zipFile, Path.Combine(tempPath, "kleosassistant_logs"), "GalrolixAssistantLogs");

        // SquirrelSetup.log and the other install logs sit at the top of the install folder.
        AddLogFiles(zipFile, Path.Combine(localAppDataPath, GALROLIX_ASSISTANT_NAME), GALROLIX_ASSISTANT_SQUIRREL_LOGS_ZIP_DIR);

        AddLogs(zipFile, Path.Combine(localAppDataPath, COMPANY_NAME, GALROLIX_ASSISTANT_NAME), GALROLIX_ASSISTANT_APP_SETTINGS_ZIP_DIR);

        AddLogs(zipFile, Path.Combine(tempPath, "Redemption"), GALROLIX_ASSISTANT_REDEMPTION_LOGS_ZIP_DIR);

        AddWindowsProcessList(zipFile, GALROLIX_ASSISTANT_NAME, "AssistantProcesses.txt");
      }
      catch (Exception ex)
      {
        logger.Error("Unable to zip the Galrolix Assistant data", ex);
      }

    }

    private void AddLogs(ZipFile zipFile, string sourceDir, string zipDirectoryName)
    {
      if (Directory.Exists(sourceDir))
      {
        zipFile.AddDirectory(sourceDir, zipDirectoryName);
      }
    }

    private void AddLogFiles(ZipFile zipFile, string sourceDir, string zipDirectoryName)
    {
      if (Directory.Exists(sourceDir))
      {
        zipFile.AddFiles(Directory.GetFiles(sourceDir, "*.log", SearchOption.TopDirectoryOnly), zipDirectoryName);
      }
    }

    private void AddWindowsProcessList(ZipFile zipFile, string processCriteria, string reportFileName)
    {
      // Id and name of each process whose name contains the criteria.
      var procs = Process.GetProcesses().Where(x => x.ProcessName.Contains(processCriteria)).Select(x => string.Join("\t", x.Id, x.ProcessName)).ToArray();
      if (procs.Length > 0)
      {
        File.WriteAllLines(reportFileName, procs);
      }
      else
      {
        File.WriteAllText(reportFileName, processCriteria + " processes not found.");
      }

      zipFile.AddFile(reportFileName);
    }
  }
}
