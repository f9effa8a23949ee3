/*
 * Appends timestamped text to a daily file under Log, in a folder named after the log type, inside
 * the application base directory. The folder is created on first use. Both public writers build
 * their text and then go through Write. Write holds one static lock, so writers in this process do
 * not interleave their appends.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// 日志:按类型和日期追加到程序目录下的 Log 文件夹
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Each member name is used as a folder name, so renaming a member moves where its logs go.
        /// </summary>
        public enum LogType
        {
            CURRENCY,
            ERROR,
            加密狗相关,
            条码扫描,
            教师秤流程超时重置记录
        }

        private static readonly Log ins = new Log();
        private static readonly object locker = new object();

        public static Log GetIns()
        {
            return ins;
        }

        public void WriteReadmeLog(IEnumerable list, LogType logType, string fileName = null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object line in list)
            {
                // Each item in the list gets its own line and its own timestamp.
                sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line);
            }
            Write(logType, fileName, sb.ToString());
        }

        public void WriteErrorLog(Exception ex, LogType logType)
        {
            Write(logType, null, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + ex + Environment.NewLine);
        }

        private void Write(LogType logType, string fileName, string text)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", logType.ToString());
            // Gives yyyyMMdd_name.txt, or yyyyMMdd.txt when fileName is null or empty.
            string file = DateTime.Now.ToString("yyyyMMdd") + (string.IsNullOrEmpty(fileName) ? "" : "_" + fileName) + ".txt";
            lock (locker)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, file), text);
            }
        }
    }
}
