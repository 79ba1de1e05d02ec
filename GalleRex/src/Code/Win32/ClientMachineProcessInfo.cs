using GalleRex;
using System;
using System.Collections.Generic;
using System.Management;

namespace Win32
{
    public static class ClientMachineProcessInfo
    {
        /// <summary>
        /// Running processes with their private working set, from the formatted process
        /// performance counters (WMI); the _Total and Idle rows are left out. Empty on failure.
        /// </summary>
        public static List<ProcessInfo> getWMIProcessMain()
        {
            var list = new List<ProcessInfo>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name, WorkingSetPrivate FROM Win32_PerfFormattedData_PerfProc_Process WHERE Name <> '_Total' AND Name <> 'Idle'"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        list.Add(new ProcessInfo
                        {
                            Name = Convert.ToString(mo["Name"]),
                            WorkingSetPrivate = Convert.ToUInt64(mo["WorkingSetPrivate"])
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }
    }
}
