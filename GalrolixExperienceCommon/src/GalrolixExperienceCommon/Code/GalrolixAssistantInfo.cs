/*
 * Adds Galrolix Assistant diagnostics to a zip for a platform subclass. It provides the
 * application-data folder with document, sync and temp content removed, and a tab-separated
 * listing of exactly those removed files with their creation and write times.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace GalrolixExperienceCommon.Code
{
  public abstract class GalrolixAssistantInfo
  {
    protected readonly string COMPANY_NAME = "Solritia Dalnovik";
    protected readonly string GALROLIX_ASSISTANT_NAME = "Galrolix Assistant";
    protected readonly string GALROLIX_ASSISTANT_APP_DATA_ZIP_DIR = "GalrolixAssistantAppData";
    protected readonly string GALROLIX_ASSISTANT_APP_SETTINGS_ZIP_DIR = "GalrolixAssistantAppSettings";
    protected readonly string GALROLIX_ASSISTANT_SQUIRREL_LOGS_ZIP_DIR = "GalrolixAssistantSquirrelLogs";
    protected readonly string GALROLIX_ASSISTANT_REDEMPTION_LOGS_ZIP_DIR = "GalrolixAssistantRedemptionLogs";

    public abstract void AddAssistantInfo(ZipFile zipFile);

    protected void AddAppDataDir(ZipFile zip, string appDataPath)
    {
      var sourceDir = Path.Combine(appDataPath, COMPANY_NAME, GALROLIX_ASSISTANT_NAME);
      if (Directory.Exists(sourceDir))
      {
        // Entries added here sit under the GalrolixAssistantAppData folder, so the filters below
        // match paths inside the zip.
        zip.AddDirectory(sourceDir, GALROLIX_ASSISTANT_APP_DATA_ZIP_DIR);
        // The filters run over every entry in the zip, so entries added earlier from elsewhere
        // whose path contains these folders are removed as well.
        var docs = zip.Entries.Where(x => x.FileName.Contains("/Documents/")).ToList();
        zip.RemoveEntries(docs);
        var sync = zip.Entries.Where(x => x.FileName.Contains("/Sync/")).ToList();
        zip.RemoveEntries(sync);
        var temp = zip.Entries.Where(x => x.FileName.Contains("/Temp/")).ToList();
        zip.RemoveEntries(temp);
      }

    }

    protected void AddAssistantDocumentSyncTempList(ZipFile zip, string appDataPath)
    {
      var fileName = "GalrolixAssistantDocumentSyncTempList.tsv";
      var sourceDir = Path.Combine(appDataPath, COMPANY_NAME, GALROLIX_ASSISTANT_NAME);
      if (Directory.Exists(sourceDir))
      {
        // Contains tests the whole path, so a file such as "TempNotes.txt" or any path whose
        // parent folders contain these words is also listed. Each line holds the path, creation
        // time and last write time.
        var files = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories).Where(x => x.Contains("Documents") || x.Contains("Sync") || x.Contains("Temp")).Select(x => string.Join("\t", x, File.GetCreationTime(x), File.GetLastWriteTime(x))).ToArray();
        // The relative name writes into the current working directory, replacing any earlier copy,
        // and AddFile below picks it up from there.
        File.WriteAllLines(fileName, files);
      }
      else
      {
        File.WriteAllText(fileName, sourceDir + " does not exist.");
      }
      zip.AddFile(fileName);
    }
  }
}
