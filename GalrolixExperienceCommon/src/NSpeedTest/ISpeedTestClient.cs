/*
 * Speed-test client contract: read settings, then measure latency, download and upload speed
 * against a server.
 */
namespace NSpeedTest
{
  public interface ISpeedTestClient
  {
    Models.Settings GetSettings();
    int TestServerLatency(Models.Server server, int retryCount = 3);
    double TestDownloadSpeed(Models.Server server, int simultaniousDownloads = 2, int retryCount = 1);
    double TestUploadSpeed(Models.Server server, int simultaniousUploads = 2, int retryCount = 1);
  }
}
