/*
 * Alarm row whose NO and ErrorInfo properties feed ucMachineAlarm's two columns.
 */
namespace AutoScale.Business.PropertyUI
{
    /// <summary>
    /// 报警信息
    /// </summary>
    public class ErrorListNotify
    {
        public int NO { get; set; }
        public string ErrorInfo { get; set; }
    }
}
