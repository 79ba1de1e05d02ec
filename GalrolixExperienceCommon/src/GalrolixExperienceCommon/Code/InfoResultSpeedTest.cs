namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// The result of one speed test in Mbps. The minimums may be set after the speeds, because the
    /// two flags are computed when read.
    /// </summary>
    public class InfoResultSpeedTest
    {
        public InfoResultSpeedTest(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public double DownloadSpeed { get; set; }

        public double UploadSpeed { get; set; }

        public int MIN_DOWNLOAD { get; set; }

        public int MIN_UPLOAD { get; set; }

        public bool IsSpeedDownloadOk
        {
            get { return DownloadSpeed >= MIN_DOWNLOAD; }
        }

        public bool IsSpeedUploadOk
        {
            get { return UploadSpeed >= MIN_UPLOAD; }
        }
    }
}
