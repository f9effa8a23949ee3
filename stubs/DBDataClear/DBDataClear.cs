// Stand-in for the separate database clean-up tool: its window, plain.
using System.Windows;

namespace DBDataClear
{
    public class DBDataClear : Window
    {
        public DBDataClear(string language)
        {
            Title = "Data clean-up";
            Width = 400;
            Height = 300;
        }
    }
}
