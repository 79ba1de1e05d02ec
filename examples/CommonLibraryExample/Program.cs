// Example of the common library, called as the app calls it, against the Web API stand-in:
//   dotnet run --project examples/CommonLibraryExample -- http://localhost:5080/ <folder for the archive>
using System;
using System.IO;
using GalleRex.Code;
using GalrolixExperienceCommon.Code;

var root = args.Length > 0 ? args[0] : "http://localhost:5080/";
// Made absolute so that the archive paths in the config below do not depend on the working
// directory when they are later used.
var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "example-data");
const string appName = "GalrolixWebApi";
var status = root + appName + "/api/info/status";
var key = root + appName + "/api/security/key";
var machine = Environment.MachineName;

Console.WriteLine("Web API service up:  " + KCWebAPIManager.IsEnabledWebAPIService(status));
Console.WriteLine("Web API version:     " + KCWebAPIManager.WEBAPIVERSION(status));
Console.WriteLine("Client version:      " + KCWebAPIManager.WEBAPICLIENTVERSION(status));
Console.WriteLine("KEI switch:          " + KCWebAPIManager.KEISWITCH_STATUS(status));
Console.WriteLine("Speed-test switch:   " + KCWebAPIManager.KLEOSSPEEDTESTSWITCH_STATUS(status));

var update = new UpdateService(true, root, appName);
var available = update.GetActualVersionAvailable("{URLROOT}{WEBAPI_APPLICATIONNAME}/api/info/status");
// When no available version is found, the installer URL stays empty and the update line prints
// False without calling UpdateRequired, because the && short-circuits.
var installer = available == null ? string.Empty : update.GetInstallerUrl(root + "downloads/{PRODUCT_NAME}_{VERSION}.msi", "Remote Support Agent", available);
Console.WriteLine("Update from 1.0.0.0: " + (available != null && update.UpdateRequired(new Version(1, 0, 0, 0), available, installer)) + " (" + installer + ")");
Console.WriteLine("Online:              " + KCTestInternetConnectionManager.IsInternetConnected(root + "connectivity"));

// Sizes of 1048576 bytes, a 60-second timeout and minimums of 1 Mbps each. A cache age of 0
// minutes makes any result cached at or before now obsolete, so the speeds are measured again. The
// returned bool is dropped and the result is read from the property, which is null after a
// failure.
KcGalrolixSpeedTestManager.IsMinimumSpeedTest(key, root + appName + "/api/speedtest/download", root + appName + "/api/speedtest/upload",
    1048576, 1048576, 60, 1, 1, 0, machine, "EXAMPLE", null);
var galrolix = KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix;
Console.WriteLine("Galrolix speed test: " + (galrolix == null ? "failed" : $"download {galrolix.DownloadSpeed} Mbps, upload {galrolix.UploadSpeed} Mbps"));
// If the config lists no server in this country, the lowest-latency pick throws, so the test fails
// and the line below prints failed.
KcSpeedTestManager.IsMinimumSpeedTest("Germany", 1, 1, root + "speedtest/config", root + "speedtest/servers", 0, null);
var internet = KcSpeedTestManager.CurrentInfoResultSpeedTestInternet;
Console.WriteLine("Internet speed test: " + (internet == null ? "failed" : $"{internet.Server} ({internet.Country}), {internet.Latency}, download {internet.DownloadSpeed} Mbps, upload {internet.UploadSpeed} Mbps"));

// The archive takes the folders KEIAdv passes; they are made here.
var config = new DataArchiveConfig
{
    MachineInfo = machine,
    AppDataPath = folder,
    ArchiveDir = Directory.CreateDirectory(Path.Combine(folder, "Archive")).FullName,
    SkipEncryption = false,
    ZipPassword = "example",
    GalrolixSetupPath = Directory.CreateDirectory(Path.Combine(folder, "GalrolixSetup")).FullName,
    OffCatLogDir = Directory.CreateDirectory(Path.Combine(folder, "LOG", "OffCat")).FullName,
    LogDir = Path.Combine(folder, "LOG"),
    WinSatPathFile = Path.Combine(folder, "WinSatFile"),
    LogFileName = "example.log",
    TempPath = Path.GetTempPath(),
};
// LOG needs no call of its own, because creating LOG\OffCat above also creates it.
var created = KCZIPDataArchive.CreateZipErrorLogs(out var zipName, config, new GalrolixAssistantInfoWindows());
Console.WriteLine("Error-log archive:   " + (created ? zipName : "not created"));
