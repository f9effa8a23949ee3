/*
 * Shows a read-only snapshot of machine alarms in a grid and closes when the image is clicked.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AutoScale
{
    public partial class MachineAlarmList : Window
    {

        /// <summary>
        /// Copies the alarms of the active driver (CommType 0 AutoFlow, 2 Melvirix, 1 OPC) into
        /// the shared AutoScale list and binds it. Any other CommType leaves the grid unbound. The
        /// copy is a snapshot taken at construction.
        /// </summary>
        public MachineAlarmList()
        {
            InitializeComponent();
            if (Common.Mtd.CommType == 0)
            {
                // Invoke runs the copy on the dispatcher thread and waits for it, so the list is
                // complete before it is bound a few lines below.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The target list is shared static state, so clearing it drops entries left
                    // from an earlier opening or another driver.
                    AutoScale.Business.Common.SystemClass.RealTimeValue.AlarmLists.Clear();
                    foreach (AutoFlow.MicroScale.Business.PropertyUI.ErrorListNotify item in AutoFlow.MicroScale.Business.Common.SystemManage.RealTimeValue.AlarmLists)
                    {
                        AutoScale.Business.PropertyUI.ErrorListNotify obj = new AutoScale.Business.PropertyUI.ErrorListNotify();
                        obj.NO = item.NO;
                        obj.ErrorInfo = item.ErrorInfo;
                        Business.Common.SystemClass.RealTimeValue.AlarmLists.Add(obj);
                    }
                }));
                // Binds the shared list object itself. Alarms that reach the driver's list after
                // this point are not copied into it.
                dgAlarmList.AlarmList = Business.Common.SystemClass.RealTimeValue.AlarmLists;
            }
            else if (Common.Mtd.CommType == 2)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    AutoScale.Business.Common.SystemClass.RealTimeValue.AlarmLists.Clear();
                    foreach (Melvirix.MicroScale.Business.PropertyUI.ErrorListNotify item in Melvirix.MicroScale.Business.Common.SystemManage.RealTimeValue.AlarmLists)
                    {
                        AutoScale.Business.PropertyUI.ErrorListNotify obj = new AutoScale.Business.PropertyUI.ErrorListNotify();
                        obj.NO = item.NO;
                        obj.ErrorInfo = item.ErrorInfo;
                        Business.Common.SystemClass.RealTimeValue.AlarmLists.Add(obj);
                    }
                }));
                dgAlarmList.AlarmList = Business.Common.SystemClass.RealTimeValue.AlarmLists;

            }
            else if (Common.Mtd.CommType == 1)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    AutoScale.Business.Common.SystemClass.RealTimeValue.AlarmLists.Clear();
                    foreach (OPC.MicroScale.Business.PropertyUI.ErrorListNotify item in OPC.MicroScale.Business.Common.SystemManage.RealTimeValue.AlarmLists)
                    {
                        AutoScale.Business.PropertyUI.ErrorListNotify obj = new AutoScale.Business.PropertyUI.ErrorListNotify();
                        obj.NO = item.NO;
                        obj.ErrorInfo = item.ErrorInfo;
                        Business.Common.SystemClass.RealTimeValue.AlarmLists.Add(obj);
                    }
                }));
                dgAlarmList.AlarmList = Business.Common.SystemClass.RealTimeValue.AlarmLists;

            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the image is how this window closes.
            Close();
        }
    }
}
