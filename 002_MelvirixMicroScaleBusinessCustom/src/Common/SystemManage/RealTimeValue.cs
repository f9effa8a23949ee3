/*
 * Static live state shared by the Melvirix scale code and AutoScale's tank flow window: the alarm
 * list and one TanksNotify holding the machine's 24 buckets.
 */
using System.Collections.ObjectModel;
using Melvirix.MicroScale.Business.PropertyUI;
using Melvirix.MicroScale.Business.PropertyUI.DProperty;

namespace Melvirix.MicroScale.Business.Common.SystemManage
{
    /// <summary>
    /// 实时数据
    /// </summary>
    public static class RealTimeValue
    {
        public static ObservableCollection<ErrorListNotify> AlarmLists = new ObservableCollection<ErrorListNotify>();
        public static TanksNotify TanksRealTime = new TanksNotify();
    }
}
