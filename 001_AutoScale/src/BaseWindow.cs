/*
 * Runs the application's menu actions. OnMenuClickEvent maps a menu code to a modal dialog, a
 * language switch, login or logout, or a shell command, and OnMenuInitLoad shows or hides menu
 * items from configuration flags. Subclasses get results through OnMenuAfterMenuClick (a tag such
 * as "SystemConfig" or "BucketStock"), OnChangeLanguage and frm_MachineVATParameters_SaveParams,
 * which are all empty here. The constructor runs the dongle check unless FunctionType is 3 and
 * MachineType is 99, then calls TaskDeleteWorkOrderAutoFlowModels. A static flag makes that call
 * start the cleanup loop once per process. Exceptions in these paths are shown in a message box
 * and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutoScale.Forms;

using AutoScale.Model;
using DataBackupRestore;
using AutoScaleEncryptDogMtd;
using AutoScale.BLL.Forms;
using System.Threading;
using System.Threading.Tasks;
using UserAuthority.Common;
using Common;

namespace AutoScale
{
    /// <summary>
    /// Base for windows hosting the permission-driven menu. Subclasses react through the virtual
    /// hooks. Each construction runs the dongle check; the first also starts the hourly cleanup loop.
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Used from the cleanup loop on its own thread, not from the UI thread.
        /// </summary>
        B_Flow BFlow = new B_Flow();
        /// <summary>
        /// Static, so every instance of every subclass shares it. It is set before the task starts
        /// and never reset, so later windows return early and start no second loop.
        /// </summary>
        static bool isTaskDeleteStarted = false;

        public BaseWindow()
        {
            try
            {
                // The check is skipped only when both conditions hold. For example, FunctionType 3
                // with MachineType 1 still runs it, and so does FunctionType 2 with MachineType
                // 99.
                if (Common.Mtd.FunctionType != 3 || !(Common.Mtd.MachineType == 99))
                {
                    // Setting isInitLoad before the check makes a failed dongle login during this
                    // call fatal. The fail handler in EncryptDogMtd then shows a message and exits
                    // the process instead of showing its later, non-fatal dialog.
                    AutoScale.Business.Common.SystemClass.RealTimeSoftDogValue.RealTimeSoftDogNotify.isInitLoad = true;
                    EncryptDogMtd encrypt = new EncryptDogMtd();
                    encrypt.AppEncryptDogCheck();
                }
                // Called on every construction, even when the dongle check was skipped. Only the
                // first call does any work.
                TaskDeleteWorkOrderAutoFlowModels();
            }
            catch (Exception ex)
            {
                // Only the message is shown. The window is still constructed after a failure here.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Hook that receives a fixed tag. It is raised from dialog callbacks (M003, M008, M041)
        /// and directly by codes M029, M030, M067 and M068.
        /// </summary>
        protected virtual void OnMenuAfterMenuClick(string MenuCode) { }
        /// <summary>
        /// Raised after UserAuthority.Common.Mtd.Language has already been set to the same code, so
        /// an override can read either one.
        /// </summary>
        protected virtual void OnChangeLanguage(string LanguageCode) { }

        /// <summary>
        /// Most codes open a dialog with ShowDialog, which blocks until that dialog closes, so any
        /// doDelegCommon callback runs inside that wait. Codes with an empty case, and codes not
        /// listed, do nothing. pListAuth is passed only to the material/bucket and work-order
        /// dialogs.
        /// </summary>
        protected virtual void OnMenuClickEvent(string pMenuNo, System.Collections.Generic.List<UserAuthority.Model.AuthModel> pListAuth)
        {
            try
            {
                // A new API object is made on every click, but only the logout (M031) and login
                // (M032) cases use it.
                UserAuthority.BLL.B_Api B_Api = new UserAuthority.BLL.B_Api();
                switch (pMenuNo)
                {
                    case "M001":
                        break;
                    case "M003":
                        frm_MaterialAndBucket frm_MB = new frm_MaterialAndBucket();
                        frm_MB.listAuthModel = pListAuth;
                        // The dialog's string arguments are ignored. Only the fixed tag is
                        // forwarded to the hook.
                        frm_MB.doDelegCommon += (string[] p) => { OnMenuAfterMenuClick("MaterialAndBucket"); };
                        frm_MB.ShowDialog();
                        break;
                    case "M004":
                        frm_Formula frmFormula = new frm_Formula();
                        frmFormula.ShowDialog();
                        break;
                    case "M005":
                        // Closes Application.Current.MainWindow, which need not be this window.
                        Application.Current.MainWindow.Close();
                        break;
                    case "M006":
                        break;
                    case "M007":
                        frm_MaterialBarcode frmMB = new frm_MaterialBarcode();
                        frmMB.ShowDialog();
                        break;
                    case "M008":
                        frm_BucketStockAdjust frm_BSA = new frm_BucketStockAdjust();
                        // M041 forwards the same "BucketStock" tag, so one branch in an override
                        // handles both stock dialogs.
                        frm_BSA.doDelegCommon += (string[] p) => { OnMenuAfterMenuClick("BucketStock"); };
                        frm_BSA.ShowDialog();
                        break;
                    case "M009":
                        

                        break;
                    case "M010":
                        frm_WorkOrder frmWO = new frm_WorkOrder();
                        frmWO.listAuthModel = pListAuth;
                        frmWO.ShowDialog();
                        break;
                    case "M011":
                        frm_FinishWorkOrder frmFWO = new frm_FinishWorkOrder();
                        frmFWO.ShowDialog();
                        break;
                    case "M012":
                        break;
                    case "M013":
                        AutoScale.Forms.frm_Rpt_WeighingRecord frmRecord = new AutoScale.Forms.frm_Rpt_WeighingRecord();
                        frmRecord.ShowDialog();
                        break;
                    case "M014":
                        frm_WeighingBarcode frmWB = new frm_WeighingBarcode();
                        frmWB.ShowDialog();
                        break;
                    case "M015":
                        frm_Rpt_ErrorLog frmErr = new frm_Rpt_ErrorLog();
                        frmErr.ShowDialog();
                        break;
                    case "M016":
                        frm_Rpt_BucketStockAdjust frmBucket = new frm_Rpt_BucketStockAdjust();
                        frmBucket.ShowDialog();
                        break;
                    case "M017":
                        frm_Rpt_WorkOrderCostAnalysis frm_Cost = new frm_Rpt_WorkOrderCostAnalysis();
                        frm_Cost.ShowDialog();
                        break;
                    case "M018":
                        frm_Rpt_BucketStockInRecord frmBucketStockin = new frm_Rpt_BucketStockInRecord();
                        frmBucketStockin.ShowDialog();
                        break;
                    case "M019":
                        frm_Rpt_MaterialConsumption frmMaterial = new frm_Rpt_MaterialConsumption();
                        frmMaterial.ShowDialog();
                        break;
                    case "M020":
                        frm_Rpt_ManualWeighingInquiry frm_MWI = new frm_Rpt_ManualWeighingInquiry();
                        frm_MWI.ShowDialog();
                        break;
                    case "M071":
                        frm_Rpt_ProductionStatistics frmProductionStatistics = new frm_Rpt_ProductionStatistics();
                        frmProductionStatistics.ShowDialog();
                        break;
                    case "M072":
                        frm_Rpt_OperationLog operationLog = new frm_Rpt_OperationLog();
                        operationLog.ShowDialog();
                        break;
                    case "M021":
                        break;
                    case "M022":
                        UserAuthority.FormsStyle2.frm_UserChangePassword frmPassword = new UserAuthority.FormsStyle2.frm_UserChangePassword();
                        frmPassword.ShowDialog();
                        break;
                    //语言菜单
                    case "M023":
                        break;
                    case "M024":
                        // In every language case the shared language is stored before the hook
                        // runs, so handlers already see the new value.
                        UserAuthority.Common.Mtd.Language = "zh-CN";
                        OnChangeLanguage("zh-CN");
                        break;
                    case "M025":
                        UserAuthority.Common.Mtd.Language = "zh-TW";
                        OnChangeLanguage("zh-TW");
                        break;
                    case "M026":
                        UserAuthority.Common.Mtd.Language = "en-US";
                        OnChangeLanguage("en-US");
                        break;
                    case "M027":
                        UserAuthority.Common.Mtd.Language = "id-ID";
                        OnChangeLanguage("id-ID");
                        break;
                    case "M028":
                        UserAuthority.Common.Mtd.Language = "vi-VN";
                        OnChangeLanguage("vi-VN");
                        break;
                    case "M053":
                        UserAuthority.Common.Mtd.Language = "th-TH";
                        OnChangeLanguage("th-TH");
                        break;
                    case "M061":
                        UserAuthority.Common.Mtd.Language = "ko-KR";
                        OnChangeLanguage("ko-KR");
                        break;
                    case "M062":
                        UserAuthority.Common.Mtd.Language = "es-ES";
                        OnChangeLanguage("es-ES");
                        break;
                    //系统配置
                    case "M029":
                        // CommType 0, 1 and 2 all forward the same tag. Any other CommType
                        // forwards nothing, and the menu item then has no effect.
                        if (Common.Mtd.CommType == 0) OnMenuAfterMenuClick("SystemConfig");
                        else if (Common.Mtd.CommType == 1) OnMenuAfterMenuClick("SystemConfig");
                        else if (Common.Mtd.CommType == 2) OnMenuAfterMenuClick("SystemConfig");
                        break;
                    //工厂配置
                    case "M030":
                        // Same pattern as M029: CommType 0, 1 or 2 forwards "FactoryParaConf", and
                        // any other value does nothing.
                        if (Common.Mtd.CommType == 0) OnMenuAfterMenuClick("FactoryParaConf");
                        else if (Common.Mtd.CommType == 1) OnMenuAfterMenuClick("FactoryParaConf");
                        else if (Common.Mtd.CommType == 2) OnMenuAfterMenuClick("FactoryParaConf");
                        break;
                    //退出菜单
                    case "M031":
                        // In security mode the shell-closing command runs before logout.
                        if (Common.Mtd.SysSecurityMode) new Common.Mtd().CmdExecute(Common.Mtd.CloseExplorer);
                        B_Api.Logout();
                        break;
                    //用户登陆
                    case "M032":
                        B_Api.Login();
                        break;
                    //用户管理
                    case "M033":
                        break;
                    //角色配置
                    case "M034":
                        UserAuthority.FormsStyle2.frm_UserGroup formBase_Group = new UserAuthority.FormsStyle2.frm_UserGroup();
                        formBase_Group.ShowDialog();
                        break;
                    //用户分权设置
                    case "M035":
                        UserAuthority.FormsStyle2.frm_GroupAuthUserWinform frm_g2u = new UserAuthority.FormsStyle2.frm_GroupAuthUserWinform();
                        frm_g2u.ShowDialog();
                        break;
                    //画面权限设置
                    case "M036":
                        break;
                    //按钮权限设置
                    case "M037":
                        break;
                    //用户配置
                    case "M038":
                        UserAuthority.FormsStyle2.frm_User frmUser = new UserAuthority.FormsStyle2.frm_User();
                        frmUser.ShowDialog();
                        break;
                    //用户分配
                    case "M039":
                        UserAuthority.FormsStyle2.frm_UserGroupMapping frmUser2 = new UserAuthority.FormsStyle2.frm_UserGroupMapping();
                        frmUser2.ShowDialog();
                        break;
                    //批次统计
                    case "M040":
                        frm_Rpt_BatchReport frm_Rpt_BR = new frm_Rpt_BatchReport();
                        frm_Rpt_BR.ShowDialog();
                        break;
                    //原料入库(仓位计入)
                    case "M041":
                        frm_TankStorageAdd frmTS_Add = new frm_TankStorageAdd();
                        frmTS_Add.doDelegCommon += (string[] p) => { OnMenuAfterMenuClick("BucketStock"); };
                        frmTS_Add.ShowDialog();
                        break;
                    //系统初始化
                    case "M042":
                        UserAuthority.FormsStyle2.frm_Init frm_Init = new UserAuthority.FormsStyle2.frm_Init();
                        frm_Init.ShowDialog();
                        break;
                    //配方分组
                    case "M043":
                        frm_FormulaGroup frmFG = new frm_FormulaGroup();
                        frmFG.ShowDialog();
                        break;
                    //MFG接口日志
                    case "M044":
                        frm_MFG_InterfaceLog frm_ML = new frm_MFG_InterfaceLog();
                        frm_ML.ShowDialog();
                        break;
                    //数据备份还原
                    case "M045":
                        // Receives AutoScale.Common.Mtd.Language, which is a different setting
                        // from the UserAuthority language that the language cases change.
                        DataBackupRestore.PCDataBackRestore pcDBR = new PCDataBackRestore(AutoScale.Common.Mtd.Language);
                        pcDBR.ShowDialog();
                        break;
                    //物料信息
                    case "M046":
                        frm_Material frmMaterialInfo = new frm_Material();
                        frmMaterialInfo.ShowDialog();
                        break;
                    //数据分析
                    case "M047":
                        AutoScale.Forms.ReportsForms.frm_Rpt_DataAnalyse frmDataAnalyse = new AutoScale.Forms.ReportsForms.frm_Rpt_DataAnalyse();
                        frmDataAnalyse.ShowDialog();
                        break;
                    //数据清理
                    case "M050":
                        DBDataClear.DBDataClear pcDBC = new DBDataClear.DBDataClear(AutoScale.Common.Mtd.Language);
                        pcDBC.ShowDialog();
                        break;
                    //班组设定
                    case "M051":
                        AutoScale.Forms.frm_Groups frmGroups = new AutoScale.Forms.frm_Groups();
                        frmGroups.ShowDialog();
                        break;
                    //时段设定
                    case "M052":
                        AutoScale.Forms.frm_Shifts frmShifts = new AutoScale.Forms.frm_Shifts();
                        frmShifts.ShowDialog();
                        break;
                    //空桶校验报表
                    case "M054":
                        frm_Rpt_EmptyBucketCheckScaleRecord frm_ECR = new frm_Rpt_EmptyBucketCheckScaleRecord();
                        frm_ECR.ShowDialog();
                        break;
                    //自动校秤报表
                    case "M058":
                        frm_Rpt_AutoCheckScaleRecord frmACSR = new frm_Rpt_AutoCheckScaleRecord();
                        frmACSR.ShowDialog();
                        break;
                    case "M055":
                        frm_ReportView frm_RV = new frm_ReportView();
                        frm_RV.ShowDialog();
                        break;
                    case "M056":
                        frm_PrintBarcode frm_PBC = new frm_PrintBarcode();
                        frm_PBC.ShowDialog();
                        break;
                    case "M060":
                        frm_MachineVATParameters frmmachine = new frm_MachineVATParameters();
                        // Saved parameters are routed to the virtual handler below, so each
                        // subclass decides what to do with them.
                        frmmachine.SaveParams += new frm_MachineVATParameters.SaveParamsEventArgs(frm_MachineVATParameters_SaveParams);
                        frmmachine.ShowDialog();
                        break;
                    case "M063":
                        // The path is built from the application's base directory. If the file is
                        // missing, Process.Start throws and the catch at the end of this method
                        // shows the error.
                        System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\TeamViewerPY.exe");
                        break;
                    case "M064":
                        new Common.Mtd().CmdExecute(Common.Mtd.OpenFile);
                        break;
                    case "M065":
                        new Common.Mtd().CmdExecute(Common.Mtd.NetConnections);
                        break;
                    case "M066":
                        // Outside security mode this case does nothing.
                        if (Common.Mtd.SysSecurityMode)
                        {
                            // If no explorer process is running, the shell is started. Otherwise
                            // the left Windows key is pressed and released on the running shell.
                            bool isExplorerProcess = new Common.Mtd().IsExistProcess("explorer");
                            if (!isExplorerProcess) new Common.Mtd().CmdExecute(Common.Mtd.OpenExplorer);
                            else
                            {
                                AutoScale.Forms.Classes.KeyboardSimulator.KeyboardSend.KeyDown(System.Windows.Forms.Keys.LWin);
                                AutoScale.Forms.Classes.KeyboardSimulator.KeyboardSend.KeyUp(System.Windows.Forms.Keys.LWin);
                            }

                        }
                        break;
                    case "M067":
                        OnMenuAfterMenuClick("WindowsShutDown");
                        break;
                    case "M068":
                        OnMenuAfterMenuClick("Monitorflow");
                        break;
                    case "M069":
                        UserAuthority.FormsStyle2.frm_UserFingerManage frmUserFinger = new UserAuthority.FormsStyle2.frm_UserFingerManage();
                        frmUserFinger.ShowDialog();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, including the stack trace, unlike the
                // constructor, which shows only the message.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Empty by default. It is reached only through the SaveParams subscription in case M060.
        /// </summary>
        protected virtual void frm_MachineVATParameters_SaveParams(MachineVATParametersModel MachineVATParameter)
        {

        }

        /// <summary>
        /// GetMenu results that are null are skipped, so a missing item is ignored rather than
        /// raising an error. FoolProofing toggles M007 and M041 in opposite directions.
        /// SysSecurityMode hides M005 and shows M063 to M067. IsUseFinger controls M069. Any item
        /// not named here keeps its visibility.
        /// </summary>
        protected void OnMenuInitLoad()
        {
            try
            {
                UserAuthority.BLL.B_Api B_Api = new UserAuthority.BLL.B_Api();
                var mi = B_Api.GetMenu("M007");
                if (mi != null)
                {
                    // M041 below is driven by the same flag in reverse, so when both items exist
                    // exactly one of them is visible.
                    mi.Visibility = AutoScale.Common.Mtd.FoolProofing ? Visibility.Visible : Visibility.Collapsed;
                }
                mi = B_Api.GetMenu("M041");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.FoolProofing ? Visibility.Collapsed : Visibility.Visible;

                mi = B_Api.GetMenu("M005");
                // Security mode hides the plain exit item, and the items set below become visible
                // in its place.
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Collapsed : Visibility.Visible;
                mi = B_Api.GetMenu("M063");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Visible : Visibility.Collapsed;
                mi = B_Api.GetMenu("M064");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Visible : Visibility.Collapsed;
                mi = B_Api.GetMenu("M065");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Visible : Visibility.Collapsed;
                mi = B_Api.GetMenu("M066");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Visible : Visibility.Collapsed;
                mi = B_Api.GetMenu("M067");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.SysSecurityMode ? Visibility.Visible : Visibility.Collapsed;

                mi = B_Api.GetMenu("M069");
                if (mi != null) mi.Visibility = AutoScale.Common.Mtd.IsUseFinger ? Visibility.Visible : Visibility.Collapsed;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Deletes old auto-flow records on a long-running task. The loop has no exit and runs until
        /// the process ends, so only the first call starts it.
        /// </summary>
        public void TaskDeleteWorkOrderAutoFlowModels()
        {
            if (isTaskDeleteStarted) return;
            isTaskDeleteStarted = true;
            // LongRunning asks the scheduler for a dedicated thread, which suits a loop that never
            // returns and sleeps for long stretches.
            Task task = new Task(() =>
            {
                while (true)
                {
                    try
                    {
                        // The first deletion runs as soon as the task starts. Later deletions
                        // follow, one per sleep period.
                        BFlow.DeleteWorkOrderAutoFlowModels();
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the loop continues, so one failed cleanup
                        // does not stop the ones after it.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.教师秤流程超时重置记录);
                    }
                    // 3,600,000 ms = 60 × 60 × 1000, one hour. This blocks the task's own thread for
                    // the whole wait.
                    Thread.Sleep(3600000);
                }
            }, TaskCreationOptions.LongRunning);
            task.Start();
        }
    }
}
