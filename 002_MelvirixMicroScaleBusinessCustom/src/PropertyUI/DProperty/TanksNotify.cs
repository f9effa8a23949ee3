/*
 * Holds live bucket data in plain classes. TankNotify fixes one bucket's number at construction
 * and holds settable channel, speed, angle, inching and timing values. TanksNotify builds exactly
 * 24 of them, numbered 1 to 24, plus machine-wide order percent and speed. Neither class raises
 * change notifications, so a WPF binding to these properties does not pick up later changes on its
 * own.
 */
namespace Melvirix.MicroScale.Business.PropertyUI.DProperty
{
    /// <summary>
    /// 料斗实时数据
    /// </summary>
    public class TankNotify
    {
        /// <summary>
        /// bucketNo is stored as given, with no range check. The console example builds a separate
        /// TankNotify(3) outside any TanksNotify.
        /// </summary>
        public TankNotify(int bucketNo)
        {
            BucketNo = bucketNo;
        }

        /// <summary>
        /// The private setter means the number cannot change after construction, so each slot's
        /// number stays tied to the slot it was built for.
        /// </summary>
        public int BucketNo { get; private set; }
        public int ChannelNo { get; set; }
        /// <summary>
        /// Every value property defaults to 0. Using decimal keeps values such as 12.345 exact,
        /// unlike double.
        /// </summary>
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

    /// <summary>
    /// 整机 24 个料斗的实时数据
    /// </summary>
    public class TanksNotify
    {
        /// <summary>
        /// Getter-only auto-properties create each slot once with its TanksNotify and never replace
        /// it; only the slot's values change. The two-digit suffix matches BucketNo, for example
        /// TankNotify_NO_07 holds BucketNo 7.
        /// </summary>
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
        /// <summary>
        /// Machine-wide values stay 0 until set.
        /// </summary>
        public decimal WorkOrderPercent { get; set; }
        public decimal MachineSpeed { get; set; }
    }
}
