/*
 * Collects Galrolix Assistant diagnostics on macOS into a zip. It reuses the base-class app-data
 * helpers, then adds logs, matching processes, a Launch Services dump, keychain entry attributes
 * and system logs. External tools run through RunCommand, and their output goes to report files in
 * the working directory before being zipped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net;

namespace GalrolixExperienceCommon.Code
{
  public class GalrolixAssistantInfoMac : GalrolixAssistantInfo
  {
    private readonly ILog logger = LogManager.GetLogger(typeof(GalrolixAssistantInfoMac));

    public override void AddAssistantInfo(ZipFile zipFile)
    {
      // One try covers every step, so the first step that throws skips all later ones, and the zip
      // keeps whatever was already added.
      try
      {
        // Both base-class helpers look under this path, followed by the company and product
        // folders.
        var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Application Support");
        AddAppDataDir(zipFile, appDataPath);

        AddAssistantDocumentSyncTempList(zipFile, appDataPath);

        AddLogs(zipFile, "/tmp/kleosassistant_logs", "GalrolixAssistantLogs");

        AddMacProcessList(zipFile, "GalrolixAssistant.app", "AssistantProcesses.txt");

        AddLaunchServiceDatabaseDump(zipFile, "GalrolixAssistantLsRegisterDump");

        // Writes the attributes of the keychain entry for this user and service into the zip, not
        // its secret.
        AddGalrolixAssistantToken(zipFile, "SolritiaDalnovik:Galrolix:Assistant", "AssistantToken.txt");

        AddLogFile(zipFile, "/private/var/log/install.log");

        AddLogFile(zipFile, "/private/var/log/system.log");

      }
      catch (Exception ex)
      {
        logger.Error("Unable to zip the Galrolix Assistant data", ex);
      }

    }


    private void AddLogs(ZipFile zipFile, string galrolixAssistantLogsPath, string zipDirectoryName)
    {
      if (Directory.Exists(galrolixAssistantLogsPath))
      {
        zipFile.AddDirectory(galrolixAssistantLogsPath, zipDirectoryName);
      }
    }

    private void AddLogFile(ZipFile zipFile, string logFileName)
    {
      if (File.Exists(logFileName))
      {
        // "/" puts the file at the root of the zip instead of recreating its full directory path.
        zipFile.AddFile(logFileName, "/");
      }
    }

    private void AddMacProcessList(ZipFile zipFile, string processCriteria, string reportFileName)
    {
      // Output is split on Environment.NewLine and kept only where a line contains the criterion.
      // When nothing matches, the report holds a one-line note instead, so the file is always
      // added.
      var procs = RunCommand("ps", "-ax").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(x => x.Contains(processCriteria)).ToArray();
      if (procs.Count() > 0)
      {
        File.WriteAllLines(reportFileName, procs);
      }
      else
      {
        File.WriteAllText(reportFileName, processCriteria + " processes not found.");
      }

      zipFile.AddFile(reportFileName);
    }

    private void AddLaunchServiceDatabaseDump(ZipFile zipFile, string dumpFileName)
    {
      var res = RunCommand("/System/Library/Frameworks/CoreServices.framework/Frameworks/LaunchServices.framework/Support/lsregister", "-dump");
      File.WriteAllText(dumpFileName, res);
      zipFile.AddFile(dumpFileName);
    }

    private void AddGalrolixAssistantToken(ZipFile zipFile, string entryName, string reportFileName)
    {
      var res = RunCommand("/usr/bin/security", "find-generic-password -a " + QuoteArgument(Environment.UserName) + " -s " + QuoteArgument(entryName));
      File.WriteAllText(reportFileName, res);
      zipFile.AddFile(reportFileName);
    }

    private static string QuoteArgument(string value)
    {
      // Backslashes are escaped before quotes so the added escape backslashes are not doubled: a"b
      // becomes "a\"b", and null becomes "".
      return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    private string RunCommand(string command, string args)
    {
      Process proc = new Process();

      proc.StartInfo.FileName = command;
      proc.StartInfo.Arguments = args;
      proc.StartInfo.UseShellExecute = false;
      proc.StartInfo.RedirectStandardOutput = true;
      proc.StartInfo.CreateNoWindow = true;
      try
      {
        // If Start fails, the error is logged, but the StandardOutput read below then throws,
        // which ends the whole collection in AddAssistantInfo's catch.
        proc.Start();
      }
      catch (Exception ex)
      {
        logger.Error(ex);
      }

      // Reading all output before WaitForExit keeps the child from blocking on a full output pipe.
      string res = proc.StandardOutput.ReadToEnd();

      proc.WaitForExit();
      //log an error if the process exited with a non-zero code
      int exitCode = proc.ExitCode;
      proc.Close();
      if (exitCode != 0)
      {
        // A non-zero exit is only logged, and whatever output was captured is still returned.
        logger.ErrorFormat("exit code: {0}", exitCode);
      }

      return res;
    }
  }
}
