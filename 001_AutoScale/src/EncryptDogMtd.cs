/*
 * Wraps an AutoScaleEncrypt dongle checker and turns its events into the EncryptDogState flag, log
 * entries and user messages. AppEncryptDogCheck calls the checker with true and
 * WORunEncryptDogCheck with false, and both return early when this machine's UUID is in NBCodes.
 * The checker's timer event calls AppEncryptDogCheck again, so periodic checks follow the same
 * path. The shared static RealTimeSoftDogNotify.isInitLoad decides whether a failed login ends the
 * process or shows a dialog once. Every handler and public method catches its own exceptions and
 * shows them in a message box.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO.Ports;
using AutoScale.Common;
using Common;
using AutoFlow.MicroScale.Business.Common.SystemManage;
using AutoScale.Forms;
using System.Collections;
using AutoScaleEncryptDogMtd;
using AutoScale.Business.Common.SystemClass.RealTimeSoftDogValue;
using System.Windows;
using AutoScale.Forms.ucControls;
using System.Windows.Markup;
using System.Xaml;
using System.Windows.Controls;
using System.Linq.Expressions;
namespace AutoScale
{
    public class EncryptDogMtd
    {
        /// <summary>
        /// A matching UUID skips the dongle check. WORunEncryptDogCheck also sets EncryptDogState
        /// to true in that case, while AppEncryptDogCheck leaves the state unchanged.
        /// </summary>
        public static string[] NBCodes = new string[]{
            "<MACHINE_UUID_1>",
            "<MACHINE_UUID_2>",
            "<MACHINE_UUID_3>",
            "<MACHINE_UUID_4>",
            "<MACHINE_UUID_5>",
            "<MACHINE_UUID_6>",
            "<MACHINE_UUID_7>",
            "<MACHINE_UUID_8>",
            "<MACHINE_UUID_9>"
        };
        AutoScaleEncrypt autoScaleEncrypt;
        /// <summary>
        /// Reused buffer. Each log write clears it and adds one line, so a write contains only the
        /// current message.
        /// </summary>
        ArrayList arrLog = new ArrayList();
        string logFileName = "EncryptDogLog";

        public EncryptDogMtd()
        {
            autoScaleEncrypt = new AutoScaleEncrypt(30);
            // The handlers are attached before any check runs, because results reach this class
            // only through these events.
            autoScaleEncrypt.DogLoginFailEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_DogLoginFailEvent);
            autoScaleEncrypt.FactoryTestEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_FactoryTestEvent);
            autoScaleEncrypt.ExpDateCheckFailEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_ExpDateCheckFailEvent);
            autoScaleEncrypt.ExpDataPastEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_ExpDataPastEvent);
            autoScaleEncrypt.DogCheckPassEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_DogCheckPassEvent);
            autoScaleEncrypt.DoTimerDogCheckEvent += new AutoScaleEncrypt.AutoScaleEncryptEvents(AutoScaleEncrypt_DoTimerDogCheckEvent);
        }

        /// <summary>
        /// 加密狗连接失败事件
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_DogLoginFailEvent(object obj)
        {
            try
            {
                // The state is cleared first, so it shows the failure even if the message code
                // below throws.
                this.EncryptDogState = false;
                // At start-up a failure shows a message, logs it and calls Environment.Exit(0).
                // Later failures log and show a dialog only while DogLoginFail is false. This
                // class sets that flag but never resets it, so the dialog appears once.
                if (RealTimeSoftDogNotify.isInitLoad)
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.FindResource("A0030").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    arrLog.Clear();
                    arrLog.Add("加密狗登录验证失败,错误状态：" + obj.ToString());
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.加密狗相关, logFileName);
                    Environment.Exit(0);
                }
                else
                {
                    if (!RealTimeSoftDogNotify.DogLoginFail)
                    {
                        RealTimeSoftDogNotify.DogLoginFail = true;
                        arrLog.Clear();
                        arrLog.Add("加密狗登录验证失败,错误状态：" + obj.ToString());
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.加密狗相关, logFileName);
                        // Runs the dialog on the dispatcher thread whichever thread raised the
                        // event. Invoke blocks the raising thread until the modal dialog closes.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new WMsgBoxDogFail("", System.Windows.Application.Current.FindResource("A0030").ToString()).ShowDialog();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 工厂试机
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_FactoryTestEvent(object obj)
        {
            try
            {
                // Factory test counts as a pass whether obj is true or false.
                this.EncryptDogState = true;
                // True means factory test is active. At start-up a message box shows and
                // isInitLoad is cleared, so from then on a failed login no longer exits the
                // process. False clears both display flags, so the next activation shows the
                // dialog again.
                if (Convert.ToBoolean(obj))
                {
                    RealTimeSoftDogNotify.isSoftDogPicShow = true;
                    if (RealTimeSoftDogNotify.isInitLoad)
                    {
                        MessageBox.Show("厂内试机中", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        RealTimeSoftDogNotify.isInitLoad = false;
                    }
                    else
                    {
                        // The task posts the dialog and finishes, so this handler returns without
                        // waiting. Only the task's thread blocks on Invoke.
                        Task task = new Task(() =>
                        {
                            // isMsgShow stays true until a false factory-test event, so repeated
                            // true events show the dialog only once.
                            if (!RealTimeSoftDogNotify.isMsgShow)
                            {
                                RealTimeSoftDogNotify.isMsgShow = true;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    new WMsgBoxDog("系统状态", "厂内试机中").ShowDialog();

                                }));
                            }
                        });
                        task.Start();
                    }
                }
                else
                {
                    RealTimeSoftDogNotify.isSoftDogPicShow = false;
                    RealTimeSoftDogNotify.isMsgShow = false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 软件锁有效期验证失败
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_ExpDateCheckFailEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,错误状态：" + obj.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.加密狗相关, logFileName);
                // Expiry failures only log and clear the state, with no message and no exit.
                // Callers must read EncryptDogState to react.
                this.EncryptDogState = false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 加密狗已过期
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_ExpDataPastEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,已过期");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.加密狗相关, logFileName);
                // Same handling as a failed expiry check: the line is logged, the state is cleared
                // and nothing is shown.
                this.EncryptDogState = false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 加密狗校验通过
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_DogCheckPassEvent(object obj)
        {
            try
            {
                this.EncryptDogState = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 触发定时加密狗校验连接事件
        /// </summary>
        /// <param name="obj"></param>
        public void AutoScaleEncrypt_DoTimerDogCheckEvent(object obj)
        {
            try
            {
                // Each timer tick repeats the full application check, including the NBCodes early
                // return.
                this.AppEncryptDogCheck();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// 系统加密狗校验状态(true:校验通过 false:校验失败)
        /// </summary>
        public bool EncryptDogState { get; set; }
        /// <summary>
        /// 应用加密狗校验
        /// </summary>
        public void AppEncryptDogCheck()
        {
            try
            {
                // The early return leaves EncryptDogState unchanged, so on a new instance it stays
                // false.
                if (NBCodes.Contains(Common.FingerPrint.GetUUID())) return;
                autoScaleEncrypt.AutoScaleEncryptDogCheck(true);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 工单运行加密狗校验
        /// </summary>
        public void WORunEncryptDogCheck()
        {
            try
            {
                if (NBCodes.Contains(Common.FingerPrint.GetUUID()))
                {
                    this.EncryptDogState = true;
                    return;
                }
                // The state is read right after this call, so the log line reflects whatever the
                // handlers have set by the time the call returns.
                autoScaleEncrypt.AutoScaleEncryptDogCheck(false);
                if (!this.EncryptDogState)
                {
                    arrLog.Clear();
                    arrLog.Add("工单启动失败,加密狗已过期");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.加密狗相关, logFileName);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 获取加密狗有效日期
        /// </summary>
        /// <returns></returns>
        public string GetExpiryDate()
        {
            // An empty string is returned if the checker throws.
            string str = string.Empty;
            try
            {
                str = autoScaleEncrypt.GetExpiryDate();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return str;
        }

        /// <summary>
        /// 获取工厂试机状态
        /// </summary>
        /// <returns></returns>
        public bool GetFactoryTest()
        {
            // False is returned if the checker throws.
            bool state = false;
            try
            {
                state = autoScaleEncrypt.CheckFactoryTest();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return state;
        }
    }
}
