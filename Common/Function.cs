/*
 * Gives uppercase hex, zero-padded on the left: 255 with width 4 gives 00FF.
 */
namespace Common
{
    public class Function
    {
        /// <summary>
        /// 十进制转十六进制(大写),左补零到指定位数
        /// </summary>
        public string Convert10To16(int value, int width)
        {
            return value.ToString("X").PadLeft(width, '0');
        }
    }
}
