using Microsoft.Win32;
using System;

namespace GalleRex.Code
{
    /// <summary>
    /// Visual C++ 2013 redistributable registered under VisualStudio\12.0\VC\Runtimes.
    /// </summary>
    public static class Vcpp2013Version
    {
        /// <summary>
        /// Version of the x86 runtime for RegistryView.Registry32 and of the x64 runtime for
        /// RegistryView.Registry64; null when it is not installed or the key cannot be read.
        /// </summary>
        public static Version GetClientVersion(RegistryView view)
        {
            return GetRuntimeVersion(view, "12.0");
        }

        /// <summary>
        /// Version of the runtime registered under VisualStudio\&lt;visualStudioVersion&gt;\VC\Runtimes.
        /// </summary>
        internal static Version GetRuntimeVersion(RegistryView view, string visualStudioVersion)
        {
            try
            {
                var runtime = view == RegistryView.Registry64 ? "x64" : "x86";
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + visualStudioVersion + @"\VC\Runtimes\" + runtime))
                {
                    if (key != null && Convert.ToInt32(key.GetValue("Installed", 0)) == 1)
                    {
                        return new Version(Convert.ToInt32(key.GetValue("Major", 0)), Convert.ToInt32(key.GetValue("Minor", 0)),
                            Convert.ToInt32(key.GetValue("Bld", 0)), Convert.ToInt32(key.GetValue("Rbld", 0)));
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return null;
        }
    }
}
