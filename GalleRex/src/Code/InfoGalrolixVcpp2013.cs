using System;

namespace GalleRex.Code
{
    /// <summary>
    /// Visual C++ 2013 runtime versions found per registry view, with the version Galrolix needs.
    /// ClientVersion64Bit is read only on a 64-bit system.
    /// </summary>
    public class InfoGalrolixVcpp2013
    {
        public bool Is64BitOperatingSystem { get; set; }

        public Version TargetVersion { get; set; }

        public Version ClientVersion32Bit { get; set; }

        public Version ClientVersion64Bit { get; set; }
    }
}
