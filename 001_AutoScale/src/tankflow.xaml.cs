/*
 * Shows the speed, angle, time and drop values of one bucket chosen from a combo box, bound live
 * to a realtime tanks object from one of three communication back ends. Each constructor stores
 * its tanks object in the matching field and makes it the DataContext, so the bindings made in
 * SetBind resolve against it. On load the combo box is filled with bucket numbers and its first
 * item is selected, which raises SelectionChanged and runs SetBind for bucket 1. Choosing another
 * bucket rebinds every cell to that bucket's TankNotify_NO_xx property. OnS_GetTankRealTime reads
 * the same property by reflection from whichever field matches Common.Mtd.CommType.
 */
using AutoFlow.MicroScale.Business.PropertyUI.DProperty;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace AutoScale
{
    /// <summary>
    /// TankFlow.xaml 的互動邏輯
    /// </summary>
    public partial class TankFlow : Window
    {
        /// <summary>
        /// Only one of these three fields is set, by the constructor that was called; the other two
        /// stay null.
        /// </summary>
        TanksNotify TanksRealTime = null;
        Melvirix.MicroScale.Business.PropertyUI.DProperty.TanksNotify MTanksRealTime = null;
        OPC.MicroScale.Business.PropertyUI.DProperty.TanksNotify OTanksRealTime = null;

        /// <summary>
        /// Maps each bucket number to its display label, for example 3 to "NO.03"; it is filled in
        /// Window_Loaded.
        /// </summary>
        Dictionary<int, string> dicBucket = new Dictionary<int, string>();

        /// <summary>
        /// No DataContext is set here, so the paths bound by SetBind have no source object, and
        /// OnS_GetTankRealTime finds every tanks field null.
        /// </summary>
        public TankFlow()
        {
            InitializeComponent();
        }

        public TankFlow(TanksNotify tanksRealTime)
        {
            InitializeComponent();
            TanksRealTime = tanksRealTime;
            DataContext = tanksRealTime;
        }

        public TankFlow(Melvirix.MicroScale.Business.PropertyUI.DProperty.TanksNotify tanksRealTime)
        {
            InitializeComponent();
            MTanksRealTime = tanksRealTime;
            DataContext = tanksRealTime;
        }

        public TankFlow(OPC.MicroScale.Business.PropertyUI.DProperty.TanksNotify tanksRealTime)
        {
            InitializeComponent();
            OTanksRealTime = tanksRealTime;
            DataContext = tanksRealTime;
        }

        /// <summary>
        /// Rebinds every cell to the property paths of one bucket, relative to the DataContext; for
        /// TankNo 7 each path starts with "TankNotify_NO_07." because {0:00} pads to two digits.
        /// The switch first fetches that bucket's object through OnS_GetTankRealTime and casts it
        /// to the TankNotify type of the active back end.
        /// </summary>
        public void SetBind(int TankNo)
        {
            switch (Common.Mtd.CommType)
            {
                case (int)Common.Mtd.CommunicationType.COM:
                    TankNotify Tank = (TankNotify)OnS_GetTankRealTime(TankNo);
                    decimal? Countspeed = Tank?.Speed2;
                    break;
                case 2:
                    Melvirix.MicroScale.Business.PropertyUI.DProperty.TankNotify MTank = (Melvirix.MicroScale.Business.PropertyUI.DProperty.TankNotify)OnS_GetTankRealTime(TankNo);
                    decimal? MCountspeed = MTank?.Speed2;
                    break;
                case (int)Common.Mtd.CommunicationType.TCP:
                    OPC.MicroScale.Business.PropertyUI.DProperty.TankNotify oTank = (OPC.MicroScale.Business.PropertyUI.DProperty.TankNotify)OnS_GetTankRealTime(TankNo);
                    decimal? OCountspeed = oTank?.Speed2;
                    break;
            }

            // Only this cell uses the string-path overload, so the channel number is shown without
            // a StringFormat.
            scTankNo.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, string.Format("TankNotify_NO_{0:00}.ChannelNo", TankNo));            
            // Speed values display with two decimals (N2); the angles and times further down use
            // four (N4).
            scFirstSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.FirstSpeed", TankNo)), StringFormat = "{0:N2}" });
            scSecondSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.SecondSpeed", TankNo)), StringFormat = "{0:N2}" });
            scThirdSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.ThirdSpeed", TankNo)), StringFormat = "{0:N2}" });
            scInchingSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.InchingSpeed", TankNo)), StringFormat = "{0:N2}" });

            scSpeed2.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.RTSpeed2", TankNo)), StringFormat = "{0:N2}" });
            scSpeed3.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.RTSpeed3", TankNo)), StringFormat = "{0:N2}" });
            scInch.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.RTInch", TankNo)), StringFormat = "{0:N2}" });
            scDrop.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.Drop", TankNo)), StringFormat = "{0:N2}" });

            scPrevFirstSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.PrevFirstSpeed", TankNo)), StringFormat = "{0:N2}" });
            scPrevSecondSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.PrevSecondSpeed", TankNo)), StringFormat = "{0:N2}" });
            scPrevThirdSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.PrevThirdSpeed", TankNo)), StringFormat = "{0:N2}" });
            scPrevInchingSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.PrevInchingSpeed", TankNo)), StringFormat = "{0:N2}" });
            scFirstAngle.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.FirstAngle", TankNo)), StringFormat = "{0:N4}" });
            scSecondAngle.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.SecondAngle", TankNo)), StringFormat = "{0:N4}" });
            scThirdAngle.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.ThirdAngle", TankNo)), StringFormat = "{0:N4}" });

            scInchOn.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.InchOn", TankNo)), StringFormat = "{0:N2}" });
            scSecondTime.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.SecondTime", TankNo)), StringFormat = "{0:N4}" });
            scThirdTime.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.ThirdTime", TankNo)), StringFormat = "{0:N4}" });
            scInchingTime.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath(string.Format("TankNotify_NO_{0:00}.InchingTime", TankNo)), StringFormat = "{0:N4}" });

            // These two paths have no bucket prefix, so they bind to properties on the tanks
            // object itself and do not change when another bucket is selected.
            MachinePercent.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath("WorkOrderPercent"), StringFormat = "{0:N2}" });
            MachineSpeed.SetBinding(CustomControl.ccSingleCell.ContentNoProperty, new Binding() { Path = new PropertyPath("MachineSpeed"), StringFormat = "{0:N2}" });
        }

        /// <summary>
        /// SelectedValue is the dictionary Key because Window_Loaded set SelectedValuePath to
        /// "Key". If nothing is selected or the value does not parse, the exception text is shown
        /// in a message box and no rebinding happens.
        /// </summary>
        private void cbBucket_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int KeyValue = int.Parse(cbBucket.SelectedValue.ToString());
                SetBind(KeyValue);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds one entry per bucket across all scales; with ScaleNum 2 and EachScaleBucketNum 4,
        /// the keys run 1 to 8 and are labelled "NO.01" to "NO.08". A product of zero leaves the
        /// list empty. Any exception raised here is caught and ignored.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 1; i <= SystemClass.SystemSetting.ScaleNum * SystemClass.SystemSetting.EachScaleBucketNum; i++)
                {
                    dicBucket.Add(i, string.Format("NO.{0:00}", i));
                }
                
                cbBucket.ItemsSource = dicBucket;
                cbBucket.DisplayMemberPath = "Value";
                cbBucket.SelectedValuePath = "Key";

                // Selecting index 0 raises cbBucket_SelectionChanged, which performs the first
                // SetBind, for bucket 1, when the list is not empty.
                cbBucket.SelectedIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 取得電子秤實時資料
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        protected object OnS_GetTankRealTime(int Index)
        {
            // Returns the TankNotify_NO_xx property value for Index from the field that matches
            // the communication type. It returns null when Index is above 48, the property is
            // missing, its type is not named TankNotify, CommType matches no case, or any
            // exception occurs, for example when the matching field is null.
            object objValue = null;

            try
            {
                // Indexes above 48 skip the lookup and leave the result null.
                if (Index <= 48)
                {
                    switch (Common.Mtd.CommType)
                    {
                        case (int)Common.Mtd.CommunicationType.COM:
                            {
                                System.Type t = TanksRealTime.GetType();
                                // Matching is by exact property name; for example, Index 5 looks
                                // for "TankNotify_NO_05".
                                System.Reflection.PropertyInfo pi = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_NO_{0:00}", Index));
                                if (pi != null)
                                {
                                    // The check compares the simple type Name, not the full type,
                                    // so a TankNotify from any of the three namespaces is
                                    // accepted.
                                    if (pi.PropertyType.Name == "TankNotify")
                                    {
                                        objValue = pi.GetValue(TanksRealTime, null);
                                    }
                                }
                            }
                            break;
                        case (int)Common.Mtd.CommunicationType.TCP:
                            {
                                System.Type t = OTanksRealTime.GetType();
                                System.Reflection.PropertyInfo pi = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_NO_{0:00}", Index));
                                if (pi != null)
                                {
                                    if (pi.PropertyType.Name == "TankNotify")
                                    {
                                        objValue = pi.GetValue(OTanksRealTime, null);
                                    }
                                }
                            }
                            break;
                        // The case labelled 2 reads from the Melvirix-typed field, the same
                        // pairing as the case 2 branch in SetBind.
                        case 2:
                            {
                                System.Type t = MTanksRealTime.GetType();
                                System.Reflection.PropertyInfo pi = t.GetProperties().FirstOrDefault(x => x.Name == string.Format("TankNotify_NO_{0:00}", Index));
                                if (pi != null)
                                {
                                    if (pi.PropertyType.Name == "TankNotify")
                                    {
                                        objValue = pi.GetValue(MTanksRealTime, null);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return objValue;
        }
    }
}
