/*
 * Drives PLC exchanges for a scale through the driver service: manual measuring signals,
 * empty-bucket calibration with a station-number read, and automatic scale calibration. Each write
 * or read runs on a Task and is guarded by a boolean that the public method clears and the
 * matching driver callback sets back, so a request made while the flag is false is logged and
 * dropped. The two Init methods create the driver groups, handshakes and countdown timers on a
 * BackgroundWorker and wire their events to the handlers here. A calibration handshake runs from
 * the PLC request to a PC ReceiveON, then a 2-count countdown, then an outward On event. For
 * empty-bucket calibration the Off half starts when a caller invokes
 * MGetPLCRepuestHandshakeCheckScaleRequestOFF, and results leave through the EPC events.
 */
using Common;
using DriverServiceEx;
using DriverServiceEx.Device;
using DriverServiceEx.Handshake;
using DriverServiceEx.ReadWrite;
using DriverServiceEx.ReceiveEvent;
using Melvirix.MicroScale.Business.Common.SystemManage;
using Melvirix.MicroScale.Business.PropertyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Melvirix.MicroScale.Business.CustomScale
{
    partial class Scale
    {
        #region 手动工序

        /// <summary>
        /// 手动计量,写入[Flow]
        /// </summary>
        /// <param name="dicValue">Key-托盤上限傾斜指令:1,  Key-回迴指令:2,  Key-回迴停止指令:3, Key-回迴停止解除指令:4, Key－秤密閉:5, Key-微幅計量:6, Key-中速計量:7, Key-全幅計量:8, 
        /// Key-整備復旧指令:9, Key－秤開放:10, Key-ゼロ点復帰:11， Key-連続計量:12
        /// Value-0-信号OFF, 1-信号ON</param>
        public void MManualMeasuringWrite(Dictionary<int, int> dicValue, PropertyUI.DProperty.TankNotify tank)
        {
            // Builds an item array from dicValue by matching each key to a ClientHandle in the
            // manual measuring group, then writes it in one AsyncWrite on a Task. The caller
            // returns before the write happens and learns of the result only through
            // ISubGroupManualMeasuringFlow_AsyncWriteComplete.
            try
            {
                // A false flag means a previous write has not yet called back, so this request is
                // logged and returned from without writing anything.
                if(!isManualMeasuringFlow)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获写入手动Flow信号过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                    return ;
                }
                // The busy flag is cleared here, before the task runs, so that a second call made
                // at once is dropped. Only the write callback or an exception sets it back, so
                // calls made in between are logged and dropped, not queued.
                isManualMeasuringFlow = false;
                // The item array is built inside the Task, so dicValue and tank are read after
                // this method has returned; a caller that changes them in the meantime changes
                // what is written.
                Task task = new Task(() =>
                {
                    try
                    {
                        // Three shapes of array are built below. In each one, slot i holds the
                        // item for the i-th key in dictionary enumeration order, and
                        // Values.ElementAt(i) pairs with Keys.ElementAt(i) because a Dictionary
                        // enumerates its keys and values in the same order.
                        Item[] itemGroup;
                        if (dicValue.ContainsKey(4))
                        {
                            // The two tank setpoint items are appended only when key 4 is present
                            // and the first key in enumeration order is 1. With key 4 and another
                            // first key, or without key 4, only the passed keys are written.
                            if (dicValue.Keys.ElementAt(0) == 1)
                            {
                                // The two extra slots at indexes dicValue.Count and dicValue.Count
                                // + 1 hold the tank On and Off values, and the loop bound
                                // subtracts them so it walks only the dictionary entries. For
                                // three keys the array has five slots: 0 to 2 come from the
                                // dictionary, and 3 and 4 come from the tank.
                                itemGroup = new Item[dicValue.Count + 2];
                                for (int i = 0; i < itemGroup.Count() - 2; i++)
                                {
                                    // A linear search through the group's items: the first item
                                    // whose ClientHandle equals the key is copied, and the break
                                    // ends the search. A key with no matching item leaves that
                                    // slot null.
                                    foreach (var item in ISubGroupManualMeasuringFlow.DeviceGroup.ListItems)
                                    {
                                        if (dicValue.Keys.ElementAt(i) == item.ClientHandle)
                                        {
                                            itemGroup[i] = new Item();
                                            itemGroup[i].ClientHandle = item.ClientHandle;
                                            itemGroup[i].Value = dicValue.Values.ElementAt(i);
                                            break;
                                        }
                                    }
                                }
                                // The On item is found by handle 600 plus the tank's bucket
                                // number, so bucket 3 looks up handle 603. The Off item below uses
                                // 700 plus the number, giving 703.
                                Item manualTankOn = ISubGroupManualMeasuringFlow.DeviceGroup.ListItems.Where(v => v.ClientHandle == 600 + tank.BucketNo).FirstOrDefault();
                                itemGroup[dicValue.Count] = new Item();
                                itemGroup[dicValue.Count].ClientHandle = manualTankOn.ClientHandle;
                                // The tank's On value is multiplied by 10 to the item's decimal
                                // digits and floored to an integer. For example, InchOn 12.345
                                // with DecimalDigit 2 gives 1234.5, which is floored to 1234.
                                // Math.Pow returns a double, which is cast to decimal before the
                                // multiply.
                                itemGroup[dicValue.Count].Value = int.Parse(Math.Floor(tank.InchOn * (decimal)Math.Pow(10, manualTankOn.DecimalDigit)).ToString());

                                Item manualTankOff = ISubGroupManualMeasuringFlow.DeviceGroup.ListItems.Where(v => v.ClientHandle == 700 + tank.BucketNo).FirstOrDefault();
                                itemGroup[dicValue.Count + 1] = new Item();
                                itemGroup[dicValue.Count + 1].ClientHandle = manualTankOff.ClientHandle;
                                // The same conversion is applied to InchOff, using the Off item's
                                // own digit count: 8.7 with one digit gives 87.
                                itemGroup[dicValue.Count + 1].Value = int.Parse(Math.Floor(tank.InchOff * (decimal)Math.Pow(10, manualTankOff.DecimalDigit)).ToString());
                            }
                            else
                            {
                                // Key 4 is present but the first key is not 1, so only the passed
                                // entries are written, one slot per key.
                                itemGroup = new Item[dicValue.Count];
                                for (int i = 0; i < itemGroup.Count(); i++)
                                {
                                    foreach (var item in ISubGroupManualMeasuringFlow.DeviceGroup.ListItems)
                                    {
                                        if (dicValue.Keys.ElementAt(i) == item.ClientHandle)
                                        {
                                            itemGroup[i] = new Item();
                                            itemGroup[i].ClientHandle = item.ClientHandle;
                                            itemGroup[i].Value = dicValue.Values.ElementAt(i);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without key 4 the array is sized by the key count and filled the
                            // same way, with no tank items.
                            itemGroup = new Item[dicValue.Keys.Count];
                            for (int i = 0; i < dicValue.Keys.Count; i++)
                            {
                                foreach (var item in ISubGroupManualMeasuringFlow.DeviceGroup.ListItems)
                                {
                                    if (dicValue.Keys.ElementAt(i) == item.ClientHandle)
                                    {
                                        itemGroup[i] = new Item();
                                        itemGroup[i].ClientHandle = item.ClientHandle;
                                        itemGroup[i].Value = dicValue.Values.ElementAt(i);
                                        break;
                                    }
                                }
                            }
                        }
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入手动Flow信号{0}", ""));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                      // The transaction ID passed here comes back as requestHandle in
                      // ISubGroupManualMeasuringFlow_AsyncWriteComplete. The log line after it
                      // shows only that the call returned, not that the PLC accepted the write.
                      this.ISubGroupManualMeasuringFlow.AsyncWrite(itemGroup, this.ISubGroupManualMeasuringFlow.DeviceGroup.TransactionID);
                         arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入手动Flow信号{0}结束", ""));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                    }
                    catch (Exception e)
                    {
                        // Any exception while building or sending the items sets the flag back, so
                        // later calls are accepted again.
                        isManualMeasuringFlow = true;
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ERROR);
                    }
                });
                // task.Start queues the work and returns at once, so the outer catch sees only
                // exceptions raised before the Task starts.
                task.Start();
            }
            catch (Exception e)
            {
                // Covers failures in creating or starting the Task, which would otherwise leave
                // the flag false with no write pending.
                isManualMeasuringFlow = true;
                Log.GetIns().WriteErrorLog(e, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 手动计量,写入[Flow] 回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void ISubGroupManualMeasuringFlow_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            // Runs when the driver finishes the manual measuring write. The flag is set true
            // first, so a new write is accepted whatever the result was; success is only logged.
            try
            {
                isManualMeasuringFlow = true;
                //交易码
                int iTransactionID = 0;
                // Parses the request handle back into the transaction number that
                // MManualMeasuringWrite passed; TryParse leaves 0 when the handle text is not an
                // integer.
                int.TryParse(requestHandle.ToString(), out iTransactionID);
                // Success means the callback returned items and none of them has ResultID false;
                // an empty array also counts, because no item fails. On failure nothing is logged
                // here.
                if ((ItemValues != null) && (ItemValues.Where(v => v.ResultID == false).Count() == 0))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("PC 写入手动Flow信号 成功"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        #endregion 

        #region 空桶校准-工位号

        /// <summary>
        /// 初始化空桶校准信息
        /// </summary>
        private void InitLoadEmptyBucketCheckScale()
        {
            // Sets up the empty-bucket calibration handshake, its 2-count timer, the
            // station-number read group and its 90-count timeout timer. The work runs on a
            // BackgroundWorker, so these fields are assigned some time after this method returns.
            try
            {
                // RunWorkerAsync returns at once, so the using block disposes the worker while
                // DoWork may still be running; disposing a BackgroundWorker does not stop its
                // DoWork handler. RunWorkerCompleted disposes it again after the work ends.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            //空桶校准交握
                            IPLCRepuestHandshakeEmptyBucketCheckScale = this.ISubServer.CreatePLCRepuestHandshake(IDeviceChannel, "EmptyBucketCheckScaleDataUpload");
                            // DeviceActionComplete starts the exchange, and ReceiveONComplete,
                            // RequestOFFComplete and ReceiveOFFComplete follow in the handler
                            // chain below. The StartOFFComplete handler has an empty body.
                            IPLCRepuestHandshakeEmptyBucketCheckScale.DeviceActionComplete += IPLCRepuestHandshakeEmptyBucketCheckScale_DeviceActionComplete;
                            IPLCRepuestHandshakeEmptyBucketCheckScale.ReceiveONComplete += IPLCRepuestHandshakeEmptyBucketCheckScale_ReceiveONComplete;
                            IPLCRepuestHandshakeEmptyBucketCheckScale.RequestOFFComplete += IPLCRepuestHandshakeEmptyBucketCheckScale_RequestOFFComplete;
                            IPLCRepuestHandshakeEmptyBucketCheckScale.ReceiveOFFComplete += IPLCRepuestHandshakeEmptyBucketCheckScale_ReceiveOFFComplete;
                            IPLCRepuestHandshakeEmptyBucketCheckScale.StartOFFComplete += IPLCRepuestHandshakeEmptyBucketCheckScale_StartOFFComplete;
                            // This timer is started once the PC ON write succeeds. The ON log
                            // reports its 2 as seconds, and when it elapses the handshake On event
                            // is raised.
                            CountdownEmptyBucketCheckScale = new Countdown(2);
                            CountdownEmptyBucketCheckScale.TimeElapsedComplete += CountdownEmptyBucketCheckScale_TimeElapsedComplete;

                            ///----------工位号-----------
                            //工位号
                            ISubGroupEmptyBucketScaleNo = this.ISubServer.CreateGroup(IDeviceChannel, "EmptyBucketCheckScale");
                            // The station number comes back through this read callback; no write
                            // callback is attached to this group.
                            ISubGroupEmptyBucketScaleNo.AsyncReadComplete += ISubGroupEmptyBucketScaleNo_AsyncReadComplete;

                            // Timeout for the station-number read. If no read callback stops it
                            // first, its handler sets the flag back and starts another read.
                            CountdownEmptyBucketCheckScaleNo = new Countdown(90);
                            CountdownEmptyBucketCheckScaleNo.TimeElapsedComplete += CountdownEmptyBucketCheckScaleNo_TimeElapsedComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                        }
                    };

                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        backgroundWorker.Dispose();
                    };

                    backgroundWorker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 空桶校准交握时订阅
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeEmptyBucketCheckScale_DeviceActionComplete(object ActionEventArgs)
        {
            // The PLC has raised its calibration request. The PC answers by calling ReceiveON on
            // the same handshake, and the exchange continues in ReceiveONComplete.
            try
            {
                arrLog = new ArrayList();
                //PLC 手动校秤点位ON
                arrLog.Add(string.Format("PLC 空桶校准点位同时ON"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                arrLog = new ArrayList();
                arrLog.Add(string.Format("开始写入PC 空桶校准点位交握 TRUE"));//空桶-自动校秤
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                if (IPLCRepuestHandshakeEmptyBucketCheckScale != null)
                {
                    IPLCRepuestHandshakeEmptyBucketCheckScale.ReceiveON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 请求ON 完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeEmptyBucketCheckScale_ReceiveONComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //PC 手动校秤点位信号开始写入 True 成功
                arrLog.Add(string.Format("PC 空桶校准点位信号开始写入 True 成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                arrLog = new ArrayList();
                //倒计时
                arrLog.Add(string.Format("空桶校准点位 倒计时 {0}s", 2));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                // After the PC ON write succeeds, the 2-count countdown is started. The On event
                // is raised from the countdown's elapse handler, not here.
                if (CountdownEmptyBucketCheckScale != null)
                {
                    CountdownEmptyBucketCheckScale.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 空桶校准 交握倒计时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void CountdownEmptyBucketCheckScale_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //手动校秤点 时间到
                arrLog.Add(string.Format("空桶校准点位 时间到"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                //倒计时 完成
                if (EPCCheckScaleHandShakeOnComplete != null)
                {
                    // The outward On event is raised only after the 2-count wait, with no
                    // arguments. The Off half then waits for a caller to invoke
                    // MGetPLCRepuestHandshakeCheckScaleRequestOFF.
                    EPCCheckScaleHandShakeOnComplete.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 获取PLC 空桶校准点位 Requst OFF Complete ,开始写入PC 交握OFF
        /// </summary>
        public void MGetPLCRepuestHandshakeCheckScaleRequestOFF()
        {
            // This is the only method in the document that calls GetRequestOFF. The Off chain
            // continues in RequestOFFComplete, which calls ReceiveOFF.
            try
            {
                arrLog = new ArrayList();
                //获取PLC 空桶校准点位 Requst OFF Complete,开始写入PC 交握OFF
                arrLog.Add(string.Format("获取PLC 空桶校准点位 Requst OFF Complete,开始写入PC 交握OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                if (IPLCRepuestHandshakeEmptyBucketCheckScale != null)
                {
                    this.IPLCRepuestHandshakeEmptyBucketCheckScale.GetRequestOFF();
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
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeEmptyBucketCheckScale_RequestOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //获取PLC 空桶校准点位 Requst OFF Complete,开始写入PC 交握OFF
                arrLog.Add(string.Format("获取PLC 空桶校准点位 Requst OFF Complete,开始写入PC 交握OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                if (IPLCRepuestHandshakeEmptyBucketCheckScale != null)
                {
                    // The exchange ends in ReceiveOFFComplete, which raises the outward Off event.
                    IPLCRepuestHandshakeEmptyBucketCheckScale.ReceiveOFF();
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
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeEmptyBucketCheckScale_ReceiveOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //PC 手动校秤点位信号开始写入 False 成功
                arrLog.Add(string.Format("PC 空桶校准点位信号开始写入 False 成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                //请求完成
                if (EPCCheckScaleHandShakeOffComplete != null)
                {
                    // Raised after the PC OFF write completes. Together with the On event, it
                    // brackets one empty-bucket calibration handshake.
                    EPCCheckScaleHandShakeOffComplete.Invoke();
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
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeEmptyBucketCheckScale_StartOFFComplete(object ActionEventArgs)
        {
        }
        /// <summary>
        /// 获取空桶校准工位号
        /// </summary>
        public void MGetCheckScaleNo()
        {
            // Starts an asynchronous read of the station number, timed by the 90-count countdown.
            // The read callback and the timeout handler both set isCheckScaleNo back to true and
            // may call this method again, so each failed or timed-out read starts a new one.
            try
            {
                // A false flag means a read started earlier is still pending, so this request is
                // logged and dropped.
                if (!isCheckScaleNo)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取空桶校准工位号中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                    return;
                }
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始获取校准工位号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                        isCheckScaleNo = false;
                        // The timeout starts before the read, so a callback that arrives at once
                        // can still stop it. If nothing stops it, its elapse handler retries.
                        CountdownEmptyBucketCheckScaleNo.Start();
                        // A null item list is passed, and the group's transaction ID goes out as
                        // the request handle. The result arrives in
                        // ISubGroupEmptyBucketScaleNo_AsyncReadComplete.
                        this.ISubGroupEmptyBucketScaleNo.AsyncRead(null, this.ISubGroupEmptyBucketScaleNo.DeviceGroup.TransactionID);

                        arrLog = new ArrayList();
                        arrLog.Add("校准工位号结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                    }
                    catch (Exception e)
                    {
                        // The flag is set back so later calls are accepted. If the countdown was
                        // already started before the exception, its elapse still triggers a retry.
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
        /// 获得空桶校准工话号
        /// </summary>
        private void ISubGroupEmptyBucketScaleNo_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The timeout is stopped first, whatever the result, so its elapse handler does
                // not start a second read alongside the retry made below.
                CountdownEmptyBucketCheckScaleNo.Stop();
                isCheckScaleNo = true;
                if ((ItemValues != null) && (ItemValues.Where(v => v.ResultID == false).Count() == 0))
                {
                    // The first item's DecimalValue is divided by 10 to its decimal digits, and
                    // the int cast drops any fraction. For example, DecimalValue 125 with
                    // DecimalDigit 1 gives 12.5, then 12. Only the first returned item is used.
                    int iNo = (int)(ItemValues.FirstOrDefault().DecimalValue / (Math.Pow(10, ItemValues.FirstOrDefault().DecimalDigit)));

                    // The scale value passed with the event is always 0 here; only the station
                    // number comes from the read.
                    double dScaleValue = 0;
                    //OK
                    if (EPCCheckScaleComplete != null)
                    {
                        EPCCheckScaleComplete.Invoke(iNo, dScaleValue);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取校准工位号失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                    // A failed read retries at once. The flag was set true above, so this call is
                    // not dropped.
                    this.MGetCheckScaleNo();//重新读取空桶校准工位号
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 获取校准工位号指令倒计时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void CountdownEmptyBucketCheckScaleNo_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The flag must be true before the retry below; otherwise MGetCheckScaleNo would
                // treat the timed-out read as still pending and return without reading.
                isCheckScaleNo = true;
                arrLog = new ArrayList();
                arrLog.Add("获取校准工位号,超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                this.MGetCheckScaleNo();//重新读取空桶校准工位号
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        #endregion

        #region 自动校秤

        /// <summary>
        /// 初始化自动校秤信息
        /// </summary>
        private void InitLoadCalibrationScale()
        {
            // Follows the same setup pattern as InitLoadEmptyBucketCheckScale, for automatic
            // calibration. It creates a read/write group for the parameters, a handshake with five
            // wired events, a 2-count handshake timer and a 90-count timer.
            try
            {
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            //自动校秤参数
                            ISubGroupAutoCheckScale = this.ISubServer.CreateGroup(IDeviceChannel, "AutoCheckScale");
                            // Writes made by MManualCalibrationWrite report back through this
                            // callback; a read callback is wired as well.
                            ISubGroupAutoCheckScale.AsyncWriteComplete += ISubGroupAutoCheckScale_AsyncWriteComplete;
                            ISubGroupAutoCheckScale.AsyncReadComplete += ISubGroupAutoCheckScale_AsyncReadComplete;
                            //自动校秤交握
                            IPLCRepuestHandshakeAutoCheckScale = this.ISubServer.CreatePLCRepuestHandshake(IDeviceChannel, "AutoCheckScaleDataUpload");
                            IPLCRepuestHandshakeAutoCheckScale.DeviceActionComplete += IPLCRepuestHandshakeAutoCheckScale_DeviceActionComplete;
                            IPLCRepuestHandshakeAutoCheckScale.ReceiveONComplete += IPLCRepuestHandshakeAutoCheckScale_ReceiveONComplete;
                            IPLCRepuestHandshakeAutoCheckScale.RequestOFFComplete += IPLCRepuestHandshakeAutoCheckScale_RequestOFFComplete;
                            IPLCRepuestHandshakeAutoCheckScale.ReceiveOFFComplete += IPLCRepuestHandshakeAutoCheckScale_ReceiveOFFComplete;
                            IPLCRepuestHandshakeAutoCheckScale.StartOFFComplete += IPLCRepuestHandshakeAutoCheckScale_StartOFFComplete;
                            CountdownAutoCheckScale = new Countdown(2);
                            CountdownAutoCheckScale.TimeElapsedComplete += CountdownAutoCheckScale_TimeElapsedComplete;

                            CountdownAutoCheckScaleNo = new Countdown(90);
                            CountdownAutoCheckScaleNo.TimeElapsedComplete += CountdownAutoCheckScaleNo_TimeElapsedComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                        }
                    };

                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        backgroundWorker.Dispose();
                    };

                    backgroundWorker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 自动校秤更新参数
        /// </summary>
        /// <param name="dicValue">0-校秤指令1，1-校准指令2</param>
        public void MManualCalibrationWrite(Dictionary<int, double> dicValue)
        {
            // Converts each dicValue entry to a scaled integer and writes them all to the
            // automatic calibration group in one AsyncWrite on a Task. Completion comes through
            // ISubGroupAutoCheckScale_AsyncWriteComplete, which also reopens the busy flag.
            try
            {
                // A false flag means a previous parameter write has not called back yet, so this
                // one is logged and dropped.
                if (!isManualCalibration)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入自动校秤参数过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                    return;
                }
                // Set before the task runs, so that a second call made at once is dropped. The
                // flag stays false until the write callback or an exception sets it true again.
                isManualCalibration = false;
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 开始写入自动校秤参数开始");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                        // One slot per dictionary key, filled in key enumeration order; each value
                        // pairs with its key by the same index.
                        Item[] itemSet = new Item[dicValue.Count];
                        for (int i = 0; i < dicValue.Keys.Count; i++)
                        {
                            // Only items whose Type is "SET" are candidates, so a key that matches
                            // a handle of another type is not written and leaves its slot null.
                            foreach (var item in ISubGroupAutoCheckScale.DeviceGroup.ListItems.Where(w => w.Type == "SET"))
                            {
                                if (dicValue.Keys.ElementAt(i) == item.ClientHandle)
                                {
                                    itemSet[i] = new Item();
                                    itemSet[i].ClientHandle = item.ClientHandle;
                                    // The value is scaled by 10 to the power of the item's decimal
                                    // digits as a decimal, so 0.29 gives 29 and not 28, and floored
                                    // before the integer is written. 1.259 with 2 digits gives 125.
                                    itemSet[i].Value = int.Parse(Math.Floor((decimal)dicValue.Values.ElementAt(i) * (decimal)Math.Pow(10, item.DecimalDigit)).ToString());
                                    break;
                                }
                            }
                        }
                        // Sent with the group's transaction ID, which returns as requestHandle in
                        // the write callback.
                        ISubGroupAutoCheckScale.AsyncWrite(itemSet, ISubGroupAutoCheckScale.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入自动校秤参数结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                    }
                    catch (Exception e)
                    {
                        // Reopens the flag when building or sending the items throws, so later
                        // calls are accepted.
                        isManualCalibration = true;
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ERROR);
                    }
                });
                task.Start();
            }
            catch (Exception e)
            {
                isManualCalibration = true;
                Log.GetIns().WriteErrorLog(e, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 写入回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void ISubGroupAutoCheckScale_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Set first, so a new parameter write is accepted whatever this result was.
                isManualCalibration = true;
                //交易码
                int iTransactionID = 0;
                int.TryParse(requestHandle.ToString(), out iTransactionID);
                // On success (items present and none with ResultID false), this logs and raises
                // EPCCalibrationRunComplete with both arguments 0. A failed write raises nothing.
                if ((ItemValues != null) && (ItemValues.Where(v => v.ResultID == false).Count() == 0))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("PC 写入自动校秤信号成功"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, TypeHelper.GetIns().GetDescription<SystemEnum.LogTypeEnum>(SystemEnum.LogTypeEnum.ManualMeasuring));
                    //OK
                    if (EPCCalibrationRunComplete != null)
                    {
                        EPCCalibrationRunComplete.Invoke(0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                isManualCalibration = true;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 自动校秤交握时订阅
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeAutoCheckScale_DeviceActionComplete(object ActionEventArgs)
        {
            // The PLC has raised its automatic calibration request. The PC answers with ReceiveON
            // on the same handshake, and the exchange continues in ReceiveONComplete.
            try
            {
                arrLog = new ArrayList();
                //PLC 自动校秤点位ON
                arrLog.Add(string.Format("PLC 自动校秤点位同时ON"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                arrLog = new ArrayList();
                arrLog.Add(string.Format("开始写入PC 自动校秤点位交握 TRUE"));//空桶-自动校秤
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                if (IPLCRepuestHandshakeAutoCheckScale != null)
                {
                    this.IPLCRepuestHandshakeAutoCheckScale.ReceiveON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 请求ON 完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeAutoCheckScale_ReceiveONComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //PC 手动校秤点位信号开始写入 True 成功
                arrLog.Add(string.Format("PC 自动校秤点位信号开始写入 True 成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                arrLog = new ArrayList();
                //倒计时
                arrLog.Add(string.Format("自动校秤点位 倒计时 {0}s", 2));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);
                // After the PC ON write succeeds, the 2-count countdown runs before the outward On
                // event is raised from its elapse handler.
                if (CountdownAutoCheckScale != null)
                {
                    CountdownAutoCheckScale.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 自动校秤 交握倒计时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void CountdownAutoCheckScale_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                //手动校秤点 时间到
                arrLog.Add(string.Format("自动校秤点 时间到"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CURRENCY, this.LogTypeName);

                //倒计时 完成
                if (EPCCalibrationScaleHandShakeOnComplete != null)
                {
                    // Raised once the 2-count wait ends, with no arguments. It mirrors the
                    // empty-bucket On event but belongs to the automatic calibration handshake.
                    EPCCalibrationScaleHandShakeOnComplete.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        #endregion
    }
}
