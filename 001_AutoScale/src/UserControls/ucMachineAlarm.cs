/*
 * Read-only alarm grid built in code, with two columns bound to ErrorListNotify's NO and ErrorInfo
 * and headed by language resources. AlarmList reads and replaces the grid's ItemsSource.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AutoScale.Business.PropertyUI;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 设备报警列表
    /// </summary>
    public class ucMachineAlarm : UserControl
    {
        private readonly DataGrid dgAlarm = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true };

        public ucMachineAlarm()
        {
            // TryFindResource reads each header once. The header stays in the language active at
            // construction and is null when the key is missing.
            dgAlarm.Columns.Add(new DataGridTextColumn { Header = Application.Current.TryFindResource("AlarmNo"), Binding = new Binding("NO") });
            dgAlarm.Columns.Add(new DataGridTextColumn { Header = Application.Current.TryFindResource("AlarmInfo"), Binding = new Binding("ErrorInfo") });
            Content = dgAlarm;
        }

        public ObservableCollection<ErrorListNotify> AlarmList
        {
            // The getter returns null before any assignment. The cast throws if ItemsSource was
            // set elsewhere to a different collection type.
            get { return (ObservableCollection<ErrorListNotify>)dgAlarm.ItemsSource; }
            set { dgAlarm.ItemsSource = value; }
        }
    }
}
