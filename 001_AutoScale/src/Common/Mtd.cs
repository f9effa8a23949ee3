/*
 * Exposes App.config switches as static fields and runs shell commands through a hidden cmd.exe.
 * The config fields are parsed once, when Mtd is first used, so a missing key or bad value throws
 * then, and later edits to the config need a restart. Language is the one field that MainWindow
 * also reassigns at run time.
 */
using System.Configuration;
using System.Diagnostics;

namespace AutoScale.Common
{
    /// <summary>
    /// 系统设置(App.config)及系统命令
    /// </summary>
    public class Mtd
    {
        public enum CommunicationType
        {
            COM = 0,
            TCP = 1
        }

        public static int FunctionType = int.Parse(ConfigurationManager.AppSettings["FunctionType"]);
        public static int MachineType = int.Parse(ConfigurationManager.AppSettings["MachineType"]);
        /// <summary>
        /// 0 AutoFlow, 1 OPC, 2 Melvirix
        /// </summary>
        public static int CommType = int.Parse(ConfigurationManager.AppSettings["CommType"]);
        public static string Language = ConfigurationManager.AppSettings["Language"];
        /// <summary>
        /// bool.Parse accepts only "True" or "False" in any letter case; anything else, including
        /// an absent key, throws.
        /// </summary>
        public static bool FoolProofing = bool.Parse(ConfigurationManager.AppSettings["FoolProofing"]);
        public static bool SysSecurityMode = bool.Parse(ConfigurationManager.AppSettings["SysSecurityMode"]);
        public static bool IsUseFinger = bool.Parse(ConfigurationManager.AppSettings["IsUseFinger"]);

        /// <summary>
        /// These are cmd.exe command lines for CmdExecute. ShutDown uses -s with a zero-second
        /// delay, so it powers the machine off at once.
        /// </summary>
        public const string CloseExplorer = "taskkill /f /im explorer.exe";
        public const string OpenExplorer = "start explorer.exe";
        public const string OpenFile = "start explorer.exe .";
        public const string NetConnections = "start ncpa.cpl";
        public const string ShutDown = "shutdown -s -t 0";

        /// <summary>
        /// 通过 cmd 隐藏执行命令
        /// </summary>
        public void CmdExecute(string command)
        {
            // cmd parses the whole command text after /c, so operators such as & chain further
            // commands. Process.Start returns without waiting for the command to finish.
            ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", "/c " + command);
            // UseShellExecute has to be false for CreateNoWindow to take effect.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(psi);
        }

        public bool IsExistProcess(string name)
        {
            // GetProcessesByName expects the process name without the .exe extension, and an empty
            // result means no match.
            return Process.GetProcessesByName(name).Length > 0;
        }
    }
}
