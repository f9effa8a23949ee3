/*
 * Log type enum whose Description attribute carries the text to display.
 */
using System.ComponentModel;

namespace Melvirix.MicroScale.Business.Common.SystemManage
{
    public class SystemEnum
    {
        public enum LogTypeEnum
        {
            [Description("手动计量")]
            ManualMeasuring
        }
    }
}
