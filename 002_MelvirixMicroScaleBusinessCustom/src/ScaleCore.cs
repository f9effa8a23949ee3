/*
 * Core of the Melvirix scale class. The constructor creates the manual measuring group and leaves
 * the rest of the setup to two init methods. For the auto check-scale OFF handshake, the
 * RequestOFFComplete handler answers with ReceiveOFF, and the ReceiveOFFComplete handler raises
 * EPCCalibrationScaleHandShakeOffComplete. For the station number and scale value,
 * MGetAutoCheckScaleNo clears isCheckScaleNo, starts a countdown and reads on a new task. The
 * read-complete handler or the timeout handler sets the flag back, and a failed read or a timeout
 * requests the read again.
 */
using Common;
using DriverServiceEx;
using DriverServiceEx.Device;
using DriverServiceEx.Handshake;
using DriverServiceEx.ReadWrite;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace Melvirix.MicroScale.Business.CustomScale
{
    /// <summary>
    /// Melvirix 秤:字段、事件、构造及自动校秤的 OFF 与工位号读取
    /// </summary>
    public partial class Scale
    {
        public delegate void PCHandShakeComplete();
        public delegate void PCScaleComplete(int iNo, double dScaleValue);

        public event PCHandShakeComplete EPCCheckScaleHandShakeOnComplete;
        public event PCHandShakeComplete EPCCheckScaleHandShakeOffComplete;
        public event PCHandShakeComplete EPCCalibrationScaleHandShakeOnComplete;
        public event PCHandShakeComplete EPCCalibrationScaleHandShakeOffComplete;
        public event PCScaleComplete EPCCheckScaleComplete;
        public event PCScaleComplete EPCCalibrationRunComplete;

        /// <summary>
        /// A new list is assigned before every log write, so each write carries only its own
        /// message.
        /// </summary>
        ArrayList arrLog = new ArrayList();
        string LogTypeName = "MelvirixScale";
        //true:空闲
        bool isManualMeasuringFlow = true;
        /// <summary>
        /// Cleared while an auto check-scale read is pending and set again on completion, timeout
        /// or exception. A call made while it is false only logs and returns.
        /// </summary>
        bool isCheckScaleNo = true;
        bool isManualCalibration = true;

        SubServer ISubServer;
        DeviceChannel IDeviceChannel;
        SubGroup ISubGroupManualMeasuringFlow;
        SubGroup ISubGroupEmptyBucketScaleNo;
        /// <summary>
        /// MGetAutoCheckScaleNo dereferences this group and CountdownAutoCheckScaleNo. If either is
        /// null, the task's catch logs the error and resets isCheckScaleNo.
        /// </summary>
        SubGroup ISubGroupAutoCheckScale;
        PLCRepuestHandshake IPLCRepuestHandshakeEmptyBucketCheckScale;
        PLCRepuestHandshake IPLCRepuestHandshakeAutoCheckScale;
        Countdown CountdownEmptyBucketCheckScale;
        Countdown CountdownEmptyBucketCheckScaleNo;
        Countdown CountdownAutoCheckScale;
        Countdown CountdownAutoCheckScaleNo;

        /// <summary>
        /// subServer must not be null, because CreateGroup is called on it at once.
        /// </summary>
        public Scale(SubServer subServer, DeviceChannel deviceChannel)
        {
            ISubServer = subServer;
            IDeviceChannel = deviceChannel;
            ISubGroupManualMeasuringFlow = ISubServer.CreateGroup(IDeviceChannel, "ManualMeasuringFlow");
            // The completion handler is attached right after the group is created, before this
            // instance can issue any write.
            ISubGroupManualMeasuringFlow.AsyncWriteComplete += ISubGroupManualMeasuringFlow_AsyncWriteComplete;
            InitLoadEmptyBucketCheckScale();
            InitLoadCalibrationScale();
        }

        /// <summary>
        /// 获取PLC 自动校秤点位 Requst OFF Complete ,开始写入PC 交握OFF
        /// </summary>
        public void MGetPLCRepuestHandshakeAutoCheckScaleRequestOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("获取PLC 自动校秤点位 Requst OFF Complete,开始写入PC 交握OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                // The null check lets this run before the handshake object exists; in that case
                // only the log line is written.
                if (IPLCRepuestHandshakeAutoCheckScale != null)
                {
                    this.IPLCRepuestHandshakeAutoCheckScale.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 请求OFF 完成
        /// </summary>
        private void IPLCRepuestHandshakeAutoCheckScale_RequestOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("获取PLC 自动校秤点位 Requst OFF Complete,开始写入PC 交握OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                if (IPLCRepuestHandshakeAutoCheckScale != null)
                {
                    IPLCRepuestHandshakeAutoCheckScale.ReceiveOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// PC OFF成功
        /// </summary>
        private void IPLCRepuestHandshakeAutoCheckScale_ReceiveOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("PC 自动校秤点位信号开始写入 False 成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                // This handshake raises the calibration OFF event, not
                // EPCCheckScaleHandShakeOffComplete, so anyone waiting for it must subscribe
                // there.
                if (EPCCalibrationScaleHandShakeOffComplete != null)
                {
                    EPCCalibrationScaleHandShakeOffComplete.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 开始 OFF
        /// </summary>
        private void IPLCRepuestHandshakeAutoCheckScale_StartOFFComplete(object ActionEventArgs)
        {
        }

        /// <summary>
        /// 获取自动校秤工位号及秤值
        /// </summary>
        public void MGetAutoCheckScaleNo()
        {
            try
            {
                // Guards against overlapping reads. While a read is pending, the call gets no
                // result of its own; the pending read reports through the completion handler.
                if (!isCheckScaleNo)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取自动校秤工位号中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                    return;
                }
                // The read is issued on a new task, so the method returns at once. Results come
                // back later through ISubGroupAutoCheckScale_AsyncReadComplete and
                // EPCCheckScaleComplete.
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始获取自动校秤工位号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                        isCheckScaleNo = false;
                        // The countdown starts before the read is issued, so the timeout covers
                        // the whole request.
                        CountdownAutoCheckScaleNo.Start();
                        // Items whose Type is SET are left out. The completion handler filters the
                        // same way and uses the first two remaining items as station number and
                        // scale value, in the group's list order.
                        this.ISubGroupAutoCheckScale.AsyncRead(ISubGroupAutoCheckScale.DeviceGroup.ListItems.Where(w => w.Type != "SET").ToArray(), this.ISubGroupAutoCheckScale.DeviceGroup.TransactionID);
                    }
                    catch (Exception e)
                    {
                        // Resetting the flag here lets the next call try again instead of staying
                        // blocked.
                        isCheckScaleNo = true;
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ERROR);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                isCheckScaleNo = true;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 获得自动校秤工位号及秤值
        /// </summary>
        private void ISubGroupAutoCheckScale_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown is stopped before the result is checked, so a timeout does not
                // also retry a read that has already answered.
                CountdownAutoCheckScaleNo.Stop();
                isCheckScaleNo = true;
                // A read counts as good only when an array arrived and no item has ResultID false.
                // Otherwise the failure is logged and the read is requested again at once, with no
                // retry limit.
                if ((ItemValues != null) && (ItemValues.Where(v => v.ResultID == false).Count() == 0))
                {
                    //工位号,秤值
                    Item[] itemValue = ItemValues.Where(v => v.Type != "SET").ToArray();
                    // Raw values are divided by 10 to the power DecimalDigit. A station item of
                    // 125 with one digit gives 12.5, which the int cast truncates to 12. A scale
                    // item of 1259 with three digits gives 1.259.
                    int iNo = (int)(itemValue[0].DecimalValue / Math.Pow(10, itemValue[0].DecimalDigit));
                    double dScaleValue = itemValue[1].DecimalValue / Math.Pow(10, itemValue[1].DecimalDigit);
                    if (EPCCheckScaleComplete != null)
                    {
                        EPCCheckScaleComplete.Invoke(iNo, dScaleValue);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取自动校秤工位号失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                    this.MGetAutoCheckScaleNo();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 获取自动校秤工位号指令倒计时
        /// </summary>
        private void CountdownAutoCheckScaleNo_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The flag is reset first, because otherwise the retry below would see a pending
                // read and only log.
                isCheckScaleNo = true;
                arrLog = new ArrayList();
                arrLog.Add("获取自动校秤工位号,超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                this.MGetAutoCheckScaleNo();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
    }
}
