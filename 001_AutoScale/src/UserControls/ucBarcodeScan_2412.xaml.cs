/*
 * Runs a WPF panel that links a serial barcode scanner to a Fatek-protocol controller. On load, it
 * opens the scanner port from a comma-separated setting and starts a background loop that reads
 * the bucket-open points about once a second. Each poll reply updates the per-bucket locking flags
 * in RealTimeValue_2412 and publishes an open-bucket count and number under a lock. Each scanned
 * string is logged and passed to QueryBarcode, which compares the barcode's bucket with that
 * published state, writes a result code and a scan-complete flag to the controller, stores
 * accepted barcodes and shows a dialog. A write reply of "0" starts a wait of about eight seconds,
 * after which the flag and code are written back to zero unless a newer result has been written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Model;
using DeviceService;
using System.ComponentModel;
using UserAuthority.Common;
using System.Threading.Tasks;
using System.Threading;
using Common;
using System.IO.Ports;
using AutoScale.BLL;

namespace AutoScale.UserControls
{
    /// <summary>
    /// ucBarcodeScan.xaml 的交互逻辑
    /// </summary>
    public partial class ucBarcodeScan_2412 : UserControl
    {
        public ucBarcodeScan_2412()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Device group holding the BarcodeScanComplete and BucketOpenNo points, which
        /// WriteScanData and the timed reset look up by title; it is filled in UserControl_Loaded.
        /// </summary>
        private Group grpBucketsAndBarcode;
        /// <summary>
        /// Device group whose points' IO addresses, in list order, make up the address list that
        /// the loop in scan polls each second.
        /// </summary>
        private Group grpIsBucketOpen;
        /// <summary>
        /// Client used only for the poll reads; its reply is handled by
        /// fpBarcodeRead_ReadMixedDataComplete.
        /// </summary>
        private DeviceService.FatekProtocol fpBarcodeRead;
        /// <summary>
        /// Client for the result writes from WriteScanData; its write reply drives the timed reset
        /// in fpBarcodeWrite1_WriteMixedDataComplete.
        /// </summary>
        private DeviceService.FatekProtocol fpBarcodeWrite1;
        /// <summary>
        /// Client used only for the reset write. No completion handler is attached to it, so its
        /// reply does not start another wait-and-reset cycle.
        /// </summary>
        private DeviceService.FatekProtocol fpBarcodeWrite2;
        /// <summary>
        /// Scanner serial port. It stays null when the setting has fewer than five parts or parsing
        /// fails before it is built, which is why UserControl_Unloaded checks it.
        /// </summary>
        private DeviceService.NetRs232 nrs;

        /// <summary>
        /// Picked by name from the loaded device list when the control is constructed.
        /// FirstOrDefault gives null if no entry matches, and UserControl_Loaded then throws on
        /// ds.listGroups. Its IP, Port and StationNo address every read and write, and Port is
        /// parsed again on each call.
        /// </summary>
        private AutoScale.Business.Common.SystemClass.DeviceService ds = LoadDeviceXml.listDeviceServices.Where(g => g.Name == "MMicroScale2412").FirstOrDefault();
        /// <summary>
	    /// 等待扫码
	    /// </summary>
        private bool WaitingScan = true;
        /// <summary>
        /// Both are written by the poll reply handler and read by QueryBarcode when a scan arrives.
        /// They show the controller state from the last completed poll, which can be about a second
        /// old. Both are set and read together under lockOpenedBucket.
        /// </summary>
        private int OpenedBucketNo = 0;
        private int OpenedBucketQty = 0;
        private readonly object lockOpenedBucket = new object();
        /// <summary>
        /// Keeps the poll loop running while true. It is set in UserControl_Loaded before scan
        /// starts the loop, and cleared in UserControl_Unloaded.
        /// </summary>
        private bool ReadBucketState = false;
        /// <summary>
        /// Must finish its setup before any scan or poll reply is handled. It resolves both device
        /// groups and creates the three protocol clients with their reply handlers attached, and
        /// only then calls scan, which opens the port and starts the poll that depends on them.
        /// ReadBucketState is set first so that the loop started in scan actually runs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ReadBucketState = true;
            // FirstOrDefault gives null when a group name is missing. A null grpIsBucketOpen makes
            // scan throw after opening the port, so scans still arrive but no poll runs. A null
            // grpBucketsAndBarcode makes every WriteScanData fail and log.
            grpBucketsAndBarcode = ds.listGroups.Where(d => d.Name == "BucketsAndBarcode").FirstOrDefault();
            grpIsBucketOpen = ds.listGroups.Where(d => d.Name == "BucketsAndBarcodeIsBucketOpen").FirstOrDefault();
            // Three separate clients keep poll replies, result-write replies and reset-write
            // replies apart, because each reply event belongs to the client that sent the request.
            fpBarcodeRead = new FatekProtocol();
            ((FatekProtocolYH)fpBarcodeRead).ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpBarcodeRead_ReadMixedDataComplete);
            fpBarcodeWrite1 = new FatekProtocol();
            ((FatekProtocolYH)fpBarcodeWrite1).WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpBarcodeWrite1_WriteMixedDataComplete);
            fpBarcodeWrite2 = new FatekProtocol();
            scan();
        }

        /// <summary>
        /// Sets up both input paths: the scanner port, whose text goes to nrs_DataReceived, and a
        /// background poll of the bucket-open points, whose replies go to
        /// fpBarcodeRead_ReadMixedDataComplete. Any exception is logged and ends setup at the point
        /// it occurred, so a failure while building the port also leaves the poll unstarted.
        /// </summary>
        private void scan()
        {
            try
            {
                List<string> list = new List<string>();
                // The setting holds port name, baud rate, parity, data bits and stop bits,
                // comma-separated. For example, "COM3,9600,0,8,1" gives COM3 at 9600 baud,
                // Parity.None, 8 data bits and StopBits.One, since the casts use the numeric
                // values of the Parity and StopBits enums.
                String[] setting = AutoScale.Business.Common.SystemClass.SystemSetting.ScanBarcodeCOM.Split(',');
                // With fewer than five parts, the method returns before creating the port or
                // starting the poll, so no scan is received and bucket state is never read. Parts
                // beyond the fifth are ignored.
                if (setting.Count() < 5) return;
                nrs = new NetRs232(setting[0], int.Parse(setting[1]), (Parity)int.Parse(setting[2]), int.Parse(setting[3]), (StopBits)int.Parse(setting[4]));
                nrs.DataReceived += new DeviceService.NetWork.ReceiveEvent.StringDataReceivedHandler(nrs_DataReceived);
                // The open result is only logged; a false result does not stop the poll from being
                // started below.
                bool flag = nrs.Open();
                list.Add("条码扫描RS232端口开启结果:" + flag.ToString().ToUpper());
                Log.GetIns().WriteReadmeLog(list, Log.LogType.条码扫描);

                #region 定时采集真空吸料机当前打开的料斗编号
                // The address array is built once here and captured by the loop, so later changes
                // to the group's device list do not reach the poll.
                string[] _strIOAddressIsBucketOpen = new string[grpIsBucketOpen.listDevices.Count];
                int i = 0;
                foreach (Device item in grpIsBucketOpen.listDevices)
                {
                    _strIOAddressIsBucketOpen[i] = item.IO_Address;
                    i++;
                }
                // The worker is held only in this local and its closures, so the control can stop
                // the loop only by clearing ReadBucketState.
                BackgroundWorker bworker = new System.ComponentModel.BackgroundWorker();
                bworker.DoWork += new DoWorkEventHandler(
                delegate(object send, DoWorkEventArgs args)
                {
                    // Each pass sends one read request and then sleeps a second; the reply is
                    // processed by fpBarcodeRead_ReadMixedDataComplete, not here. ReadBucketState
                    // is checked only between passes, so a stop takes effect within about a
                    // second. An exception in this loop ends it and reaches RunWorkerCompleted as
                    // args.Error.
                    while (ReadBucketState)
                    {
                        ((FatekProtocolYH)fpBarcodeRead).ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.读Bool, _strIOAddressIsBucketOpen);
                        Thread.Sleep(1000);
                    }
                });
                bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    // Disposes the worker once the loop has ended, whether ReadBucketState turned
                    // false or an exception ended it.
                    bworker.Dispose();
                });
                bworker.RunWorkerAsync();
                #endregion
            }
            catch (System.Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.条码扫描);
            }
        }

        /// <summary>
        /// Handles each string from the scanner: it logs the raw text, then runs QueryBarcode.
        /// Exceptions that QueryBarcode rethrows land here, where they are shown in a message box
        /// and logged, and the next scan is handled normally.
        /// </summary>
        private void nrs_DataReceived(object sender, string data)
        {
            try
            {
                List<string> list = new List<string>();
                list.Add(data);
                Log.GetIns().WriteReadmeLog(list, Log.LogType.条码扫描);
                QueryBarcode(data);
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
                Log.GetIns().WriteErrorLog(err, Log.LogType.条码扫描);
            }
        }

        /// <summary>
        /// Turns one poll reply into bucket state. Keys are point addresses: M1111 to M1130 map to
        /// buckets 1 to 20, and M1146 to M1149 to buckets 21 to 24. Each recognised point sets its
        /// bucket's BucketLocking flag in RealTimeValue_2412 at once, but the open count and number
        /// are published only after the loop. Other keys are ignored, and a bucket absent from the
        /// reply keeps its previous flag.
        /// </summary>
        private void fpBarcodeRead_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> list = new List<string>();
                // The count is rebuilt from zero on each reply, in locals of the same names that
                // are published together at the end, so a scan never sees a half-built count.
                // OpenedBucketNo keeps the last open bucket met in the reply's order, so it names
                // the open bucket only when the count ends at 1. For example, M1113 = "1" alone
                // gives Qty 1 and No 3.
                int OpenedBucketQty = 0, OpenedBucketNo = 0;
                foreach (KeyValuePair<string, string> item in pointValue)
                {
                    switch (item.Key)
                    {
                        case "M1111":
                            // Only the exact value "1" counts as open; any other value marks the
                            // bucket as locked and leaves the count unchanged.
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO1 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 1;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO1 = true;
                            }
                            break;
                        case "M1112":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO2 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 2;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO2 = true;
                            }
                            break;
                        case "M1113":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO3 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 3;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO3 = true;
                            }
                            break;
                        case "M1114":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO4 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 4;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO4 = true;
                            }
                            break;
                        case "M1115":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO5 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 5;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO5 = true;
                            }
                            break;
                        case "M1116":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO6 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 6;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO6 = true;
                            }
                            break;
                        case "M1117":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO7 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 7;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO7 = true;
                            }
                            break;
                        case "M1118":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO8 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 8;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO8 = true;
                            }
                            break;
                        case "M1119":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO9 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 9;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO9 = true;
                            }
                            break;
                        case "M1120":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO10 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 10;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO10 = true;
                            }
                            break;
                        case "M1121":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO11 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 11;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO11 = true;
                            }
                            break;
                        case "M1122":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO12 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 12;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO12 = true;
                            }
                            break;
                        case "M1123":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO13 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 13;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO13 = true;
                            }
                            break;
                        case "M1124":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO14 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 14;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO14 = true;
                            }
                            break;
                        case "M1125":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO15 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 15;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO15 = true;
                            }
                            break;
                        case "M1126":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO16 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 16;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO16 = true;
                            }
                            break;
                        case "M1127":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO17 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 17;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO17 = true;
                            }
                            break;
                        case "M1128":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO18 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 18;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO18 = true;
                            }
                            break;
                        case "M1129":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO19 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 19;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO19 = true;
                            }
                            break;
                        case "M1130":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO20 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 20;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO20 = true;
                            }
                            break;
                        // Bucket 21 continues at M1146, not M1131, so buckets 21 to 24 are seen
                        // only when the reply carries these keys.
                        case "M1146":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO21 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 21;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO21 = true;
                            }
                            break;
                        case "M1147":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO22 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 22;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO22 = true;
                            }
                            break;
                        case "M1148":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO23 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 23;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO23 = true;
                            }
                            break;
                        case "M1149":
                            if (item.Value == "1")
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO24 = false;
                                OpenedBucketQty++;
                                OpenedBucketNo = 24;
                            }
                            else
                            {
                                RealTimeValue_2412.RealTimeWeighing.BucketLocking_NO24 = true;
                            }
                            break;
                    }
                }
                if (OpenedBucketQty == 0) OpenedBucketNo = 0;
                // Both values are published inside one lock, so QueryBarcode cannot pair a count
                // from one reply with a number from another.
                lock (lockOpenedBucket)
                {
                    this.OpenedBucketQty = OpenedBucketQty;
                    this.OpenedBucketNo = OpenedBucketNo;
                }
            }
            catch (System.Exception err)
            {
                // If an exception stops the loop partway, the locking flags already set stay
                // changed, but the published count and number keep their values from the previous
                // reply.
                Log.GetIns().WriteErrorLog(err, Log.LogType.条码扫描);
            }
        }

        /// <summary>
        /// Handles a barcode without reading the polled open-bucket state: whatever IsValidBarcode
        /// returns is written to the controller. The barcode is then stored with the current user,
        /// AfterFeedinTanks is raised and the confirmation dialog is shown, in that order.
        /// </summary>
        public void QueryBarcodeYSZ(string data)
        {
            AlarmModel am = new AlarmModel();
            am.AlarmNote = data;
            am.AlarmGroup = "E3";
            try
            {
                BLL.B_MainForm _bll = new BLL.B_MainForm();
                int bucketNo = _bll.IsValidBarcode(data);
                WriteScanData(bucketNo);
                AutoScale.Model.MaterialBarcodeModel m = new AutoScale.Model.MaterialBarcodeModel();
                m.Barcode = data;
                m.op1 = Veltevex.UserName;
                _bll.AddBarcodeToBucket(m);
                if (AfterFeedinTanks != null) AfterFeedinTanks();
                // Dispatcher.Invoke runs the dialog on the UI thread and waits for it, and
                // ShowDialog waits for the operator. The calling thread is therefore held until
                // the dialog is closed.
                Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox(Application.Current.FindResource("A0047").ToString(), data).ShowDialog(); }));
                if (!string.IsNullOrEmpty(am.AlarmCode))
                    _bll.AddAlarmLog(am);
            }
            catch
            {
                // Rethrows with the original stack, so the caller decides how the failure is
                // reported.
                throw;
            }
        }


        /// <summary>
        /// Raised on the thread running QueryBarcode, not through the dispatcher, right after a
        /// barcode has been stored against its bucket. Handlers run before the confirmation dialog
        /// appears.
        /// </summary>
        public event FeedinTanks AfterFeedinTanks;
        public delegate void FeedinTanks();
        /// <summary>
        /// Decides what to write to the controller for one scan. IsValidBarcode gives either one of
        /// the codes 91 to 94, each written back as is with its own alarm, or a bucket number,
        /// which is then checked against the open-bucket snapshot. The barcode is stored only when
        /// exactly one bucket is open and it matches. For example, bucketNo 5 with openedQty 1 and
        /// openedNo 5 stores it, while openedNo 3 writes 95 instead.
        /// </summary>
        public void QueryBarcode(string data)
        {
            // Alarm fields are filled in as the branches run; only the branches that set AlarmCode
            // cause an alarm log entry at the end.
            AlarmModel am = new AlarmModel();
            am.AlarmNote = data;
            am.AlarmGroup = "E3";

            try
            {
                BLL.B_MainForm _bll = new BLL.B_MainForm();
                int bucketNo = _bll.IsValidBarcode(data);
                int openedQty, openedNo;
                // The snapshot is taken once, so the branches below use one consistent pair even
                // if a poll reply is published meanwhile. The pair can still be about a second
                // old.
                lock (lockOpenedBucket)
                {
                    openedQty = OpenedBucketQty;
                    openedNo = OpenedBucketNo;
                }
                switch (bucketNo)
                {
                    case 91:
                        WriteScanData(bucketNo);
                        // The code is written to the controller before the dialog opens. The
                        // dialog holds this thread until the operator closes it, so the alarm log
                        // entry below is added only after that.
                        Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "91: " + Application.Current.FindResource("A0011").ToString(), true).ShowDialog(); }));
                        am.AlarmCode = "91";
                        am.AlarmMsg = "A0011";
                        break;
                    case 92:
                        WriteScanData(bucketNo);
                        Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "92: " + Application.Current.FindResource("A0012").ToString(), true).ShowDialog(); }));
                        am.AlarmCode = "92";
                        am.AlarmMsg = "A0012";
                        break;
                    case 93:
                        WriteScanData(bucketNo);
                        Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "93: " + Application.Current.FindResource("A0013").ToString(), true).ShowDialog(); }));
                        am.AlarmCode = "93";
                        am.AlarmMsg = "A0013";
                        break;
                    case 94:
                        WriteScanData(bucketNo);
                        Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "94: " + Application.Current.FindResource("A0014").ToString(), true).ShowDialog(); }));
                        am.AlarmCode = "94";
                        am.AlarmMsg = "A0014";
                        break;
                    default:
                        // With more than one bucket open, code 96 is sent in place of the bucket
                        // number, and the barcode is not stored.
                        if (openedQty > 1)//多个料斗打开了
                        {
                            WriteScanData(96);
                            Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "96:" + Application.Current.FindResource("A0016").ToString(), true).ShowDialog(); }));
                        }
                        else if (openedQty == 1)//真空上料机有1个料斗打开了
                        {
                            // Here openedNo is the only open bucket, so a plain comparison tells
                            // whether the scan belongs to it; for example, bucketNo 7 against
                            // openedNo 7 passes, and 7 against 2 writes 95.
                            if (bucketNo != openedNo)//打开的料斗与所扫条码对应的料斗不一致
                            {
                                WriteScanData(95);
                                Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox("ALARM", "95: " + Application.Current.FindResource("A0015").ToString(), true).ShowDialog(); }));
                                am.AlarmCode = "95";
                                am.AlarmMsg = "A0015";
                            }
                            else
                            {
                                // The controller gets the bucket number first. Then the barcode is
                                // stored with the logged-in user, listeners are notified, and the
                                // confirmation dialog is shown last.
                                WriteScanData(bucketNo);
                                AutoScale.Model.MaterialBarcodeModel m = new AutoScale.Model.MaterialBarcodeModel();
                                m.Barcode = data;
                                m.op1 = Veltevex.UserName;
                                _bll.AddBarcodeToBucket(m);
                                //给数据库里加一条记录
                                if (AfterFeedinTanks != null) AfterFeedinTanks();
                                Application.Current.Dispatcher.Invoke(new Action(delegate { new WMsgBox(Application.Current.FindResource("A0047").ToString(), data).ShowDialog(); }));
                            }
                        }
                        else//真空上料机没有打开料斗
                        {
                            // With no open bucket, the bucket number is still written, but the
                            // barcode is not stored and no dialog or alarm follows.
                            WriteScanData(bucketNo);
                        }
                        break;
                }
                if (!string.IsNullOrEmpty(am.AlarmCode))
                    _bll.AddAlarmLog(am);
            }
            catch
            {
                // Rethrows unchanged; from nrs_DataReceived this ends in a message box and an
                // error log entry.
                throw;
            }
        }

        /// <summary>
        /// 写入扫描的数据
        /// </summary>
        /// <param name="i"></param>
        private void WriteScanData(int i)
        {
            // Sends the scan-complete flag as "1" together with the result in one mixed write on
            // fpBarcodeWrite1. Here i is a bucket number or one of the codes 91 to 96, formatted
            // by Convert10To16 with width 4. The reply comes back through
            // fpBarcodeWrite1_WriteMixedDataComplete.
            try
            {
                // Both points are found by title. If either is missing, building the array throws,
                // the error is logged, nothing is written and WaitingScan is left unchanged.
                Device barcodeScanComplete_B = grpBucketsAndBarcode.listDevices.Where(p => p.Title == "BarcodeScanComplete").FirstOrDefault();
                Device bucketOpenNo_I = grpBucketsAndBarcode.listDevices.Where(p => p.Title == "BucketOpenNo").FirstOrDefault();

                string[,] arrIoValue = new string[,]{
				{barcodeScanComplete_B.IO_Address,"1"},
				{bucketOpenNo_I.IO_Address,new global::Common.Function().Convert10To16(i,4)}
			    };
                ((FatekProtocolYH)fpBarcodeWrite1).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.写Bool, arrIoValue);
                // Cleared only after the write call returns without throwing. A wait already
                // running in the write-complete handler sees this and ends early, skipping its
                // reset.
                WaitingScan = false;
            }
            catch (System.Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.条码扫描);
            }
        }

        /// <summary>
        /// Resets the controller's flag and code if no newer result is written within about eight
        /// seconds of a write reply whose first value is "0". The task is started and waited on at
        /// once, so the wait blocks the thread that raised this event for its whole length.
        /// </summary>
        private void fpBarcodeWrite1_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Only the first entry of the reply is checked. Keys.First() throws on an empty
                // reply, which is caught and logged without any reset.
                if (pointValue[pointValue.Keys.First()] == "0")//上位机写0成功
                {
                    // Set true to arm the wait; a WriteScanData call for a later scan sets it
                    // false again, which ends the loop below.
                    WaitingScan = true;
                    using (Task t = new Task(() =>
                    {
                        int count = 0;
                        // The loop runs at most eight one-second sleeps. For example, a new result
                        // written 3.5 seconds in is seen at the check after the fourth sleep; the
                        // loop ends there and no reset is sent.
                        while (count < 8 && WaitingScan)
                        {
                            Thread.Sleep(1000);
                            count++;
                        }
                    }))
                    {
                        t.Start();
                        t.Wait();
                    }
                    if (WaitingScan)//8秒后仍未收到PLC的回馈
                    {
                        // Resets the same two points that WriteScanData set, the flag to "0" and
                        // the code to 0. It goes through fpBarcodeWrite2 so that this write's
                        // reply does not re-enter this handler.
                        Device barcodeScanComplete_B = grpBucketsAndBarcode.listDevices.Where(p => p.Title == "BarcodeScanComplete").FirstOrDefault();
                        Device bucketOpenNo_I = grpBucketsAndBarcode.listDevices.Where(p => p.Title == "BucketOpenNo").FirstOrDefault();

                        string[,] arrIoValue = new string[,]{
				        {barcodeScanComplete_B.IO_Address, "0"},
				        {bucketOpenNo_I.IO_Address,new global::Common.Function().Convert10To16(0,4)}
			            };
                        ((FatekProtocolYH)fpBarcodeWrite2).WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.写Bool, arrIoValue);
                    }
                }
            }
            catch (System.Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.条码扫描);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the bucket poll loop at its next check, and releases the scanner port so that
            // UserControl_Loaded can open it again.
            ReadBucketState = false;
            // nrs is null when scan returned early or failed before building the port. The handler
            // is detached before Close, so no later scan reaches QueryBarcode through this
            // control.
            if (nrs != null)
            {
                nrs.DataReceived -= nrs_DataReceived;
                nrs.Close();
            }
        }
    }
}
