using Microsoft.Win32;
using System;

namespace GalleRex.Code
{
    /// <summary>
    /// Visual C++ 2015 redistributable registered under VisualStudio\14.0\VC\Runtimes.
    /// </summary>
    public static class Vcpp2015Version
    {
        /// <summary>
        /// Version of the x86 runtime for RegistryView.Registry32 and of the x64 runtime for
        /// RegistryView.Registry64; null when it is not installed or the key cannot be read.
        /// </summary>
        public static Version GetClientVersion(RegistryView view)
        {
            return Vcpp2013Version.GetRuntimeVersion(view, "14.0");
        }
    }
}
