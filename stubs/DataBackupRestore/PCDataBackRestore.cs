// Stand-in for the separate data backup and restore tool: its window, plain.
using System.Windows;

namespace DataBackupRestore
{
    public class PCDataBackRestore : Window
    {
        public PCDataBackRestore(string language)
        {
            Title = "Data backup and restore";
            Width = 400;
            Height = 300;
        }
    }
}
