/*
 * Reads the machine UUID through the WMI Win32_ComputerSystemProduct class. It returns the first
 * instance's UUID, or an empty string when the query yields no instances.
 */
using System.Management;

namespace AutoScale.Common
{
    public static class FingerPrint
    {
        /// <summary>
        /// 本机 UUID
        /// </summary>
        public static string GetUUID()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
            {
                foreach (ManagementObject mo in searcher.Get())
                {
                    return mo["UUID"].ToString();
                }
            }
            return string.Empty;
        }
    }
}
