/*
 * Message window built in code. It shows the text, in red when alarm is true, and an OK button
 * that closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoScale
{
    /// <summary>
    /// 模态消息窗口,alarm 时以报警显示
    /// </summary>
    public class WMsgBox : Window
    {
        public WMsgBox(string title, string message) : this(title, message, false)
        {
        }

        public WMsgBox(string title, string message, bool alarm)
        {
            Title = title;
            // The window sizes to its content, and the text's MaxWidth of 600 with wrapping stops
            // long messages from widening it further.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = message, FontSize = 18, MaxWidth = 600, TextWrapping = TextWrapping.Wrap, Foreground = alarm ? Brushes.Red : Brushes.Black });
            // IsDefault and IsCancel together let both Enter and Escape click the button, so
            // either key closes the window through the Click handler.
            Button ok = new Button { IsDefault = true, IsCancel = true, MinWidth = 80, Margin = new Thickness(0, 20, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            // The caption follows the OK resource, so it changes when the language dictionary is
            // swapped.
            ok.SetResourceReference(ContentProperty, "OK");
            ok.Click += (s, e) => Close();
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
