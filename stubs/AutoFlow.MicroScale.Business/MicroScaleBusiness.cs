// Stand-in for the business libraries of the two other PLC makes, AutoFlow.MicroScale.Business
// and (built with OPC defined) OPC.MicroScale.Business: only the alarm list and tank types that
// AutoScale reads.
using System.Collections.ObjectModel;

#if OPC
namespace OPC.MicroScale.Business.PropertyUI
#else
namespace AutoFlow.MicroScale.Business.PropertyUI
#endif
{
    public class ErrorListNotify
    {
        public int NO { get; set; }
        public string ErrorInfo { get; set; }
    }
}

#if OPC
namespace OPC.MicroScale.Business.PropertyUI.DProperty
#else
namespace AutoFlow.MicroScale.Business.PropertyUI.DProperty
#endif
{
    public class TankNotify
    {
        public TankNotify(int bucketNo)
        {
            BucketNo = bucketNo;
        }

        public int BucketNo { get; private set; }
        public int ChannelNo { get; set; }
        public decimal Speed2 { get; set; }
        public decimal FirstSpeed { get; set; }
        public decimal SecondSpeed { get; set; }
        public decimal ThirdSpeed { get; set; }
        public decimal InchingSpeed { get; set; }
        public decimal RTSpeed2 { get; set; }
        public decimal RTSpeed3 { get; set; }
        public decimal RTInch { get; set; }
        public decimal Drop { get; set; }
        public decimal PrevFirstSpeed { get; set; }
        public decimal PrevSecondSpeed { get; set; }
        public decimal PrevThirdSpeed { get; set; }
        public decimal PrevInchingSpeed { get; set; }
        public decimal FirstAngle { get; set; }
        public decimal SecondAngle { get; set; }
        public decimal ThirdAngle { get; set; }
        public decimal InchOn { get; set; }
        public decimal InchOff { get; set; }
        public decimal SecondTime { get; set; }
        public decimal ThirdTime { get; set; }
        public decimal InchingTime { get; set; }
    }

    public class TanksNotify
    {
        public TankNotify TankNotify_NO_01 { get; } = new TankNotify(1);
        public TankNotify TankNotify_NO_02 { get; } = new TankNotify(2);
        public TankNotify TankNotify_NO_03 { get; } = new TankNotify(3);
        public TankNotify TankNotify_NO_04 { get; } = new TankNotify(4);
        public TankNotify TankNotify_NO_05 { get; } = new TankNotify(5);
        public TankNotify TankNotify_NO_06 { get; } = new TankNotify(6);
        public TankNotify TankNotify_NO_07 { get; } = new TankNotify(7);
        public TankNotify TankNotify_NO_08 { get; } = new TankNotify(8);
        public TankNotify TankNotify_NO_09 { get; } = new TankNotify(9);
        public TankNotify TankNotify_NO_10 { get; } = new TankNotify(10);
        public TankNotify TankNotify_NO_11 { get; } = new TankNotify(11);
        public TankNotify TankNotify_NO_12 { get; } = new TankNotify(12);
        public TankNotify TankNotify_NO_13 { get; } = new TankNotify(13);
        public TankNotify TankNotify_NO_14 { get; } = new TankNotify(14);
        public TankNotify TankNotify_NO_15 { get; } = new TankNotify(15);
        public TankNotify TankNotify_NO_16 { get; } = new TankNotify(16);
        public TankNotify TankNotify_NO_17 { get; } = new TankNotify(17);
        public TankNotify TankNotify_NO_18 { get; } = new TankNotify(18);
        public TankNotify TankNotify_NO_19 { get; } = new TankNotify(19);
        public TankNotify TankNotify_NO_20 { get; } = new TankNotify(20);
        public TankNotify TankNotify_NO_21 { get; } = new TankNotify(21);
        public TankNotify TankNotify_NO_22 { get; } = new TankNotify(22);
        public TankNotify TankNotify_NO_23 { get; } = new TankNotify(23);
        public TankNotify TankNotify_NO_24 { get; } = new TankNotify(24);
        public decimal WorkOrderPercent { get; set; }
        public decimal MachineSpeed { get; set; }
    }
}

#if OPC
namespace OPC.MicroScale.Business.Common.SystemManage
#else
namespace AutoFlow.MicroScale.Business.Common.SystemManage
#endif
{
    using PropertyUI;
    using PropertyUI.DProperty;

    public static class RealTimeValue
    {
        public static ObservableCollection<ErrorListNotify> AlarmLists = new ObservableCollection<ErrorListNotify>();
        public static TanksNotify TanksRealTime = new TanksNotify();
    }
}
