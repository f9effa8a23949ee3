/*
 * Dongle message boxes: WMsgBoxDog shows normal black text, and WMsgBoxDogFail passes alarm as
 * true to get red text.
 */
namespace AutoScale.Forms.ucControls
{
    /// <summary>
    /// 加密狗状态消息
    /// </summary>
    public class WMsgBoxDog : WMsgBox
    {
        public WMsgBoxDog(string title, string message) : base(title, message)
        {
        }
    }

    /// <summary>
    /// 加密狗验证失败消息
    /// </summary>
    public class WMsgBoxDogFail : WMsgBox
    {
        public WMsgBoxDogFail(string title, string message) : base(title, message, true)
        {
        }
    }
}
