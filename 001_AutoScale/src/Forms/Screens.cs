/*
 * Declares the windows that menu entries open, all derived from ScreenWindow. ScreenWindow fixes
 * an 800 by 600 size and ties the title to a language resource named after the concrete class.
 * Several screens expose doDelegCommon or SaveParams events to hand results back to the code that
 * opened them, and two carry a listAuthModel field. The screens' content is not built here.
 */
using System.Collections.Generic;
using System.Windows;
using AutoScale.Model;
using UserAuthority.Model;

namespace AutoScale.Forms
{
    /// <summary>
    /// The callback carries a string array, so the raising screen and its subscribers must agree on
    /// what each position holds.
    /// </summary>
    public delegate void DelegCommon(string[] p);

    /// <summary>
    /// 菜单打开的画面,标题取自语言字典中与类名同名的键;画面内容不在此代码中
    /// </summary>
    public class ScreenWindow : Window
    {
        public ScreenWindow()
        {
            // SetResourceReference keeps the title live, so App.LoadLanguage swapping the
            // dictionary also retitles open windows. GetType() returns the runtime subclass, so
            // frm_Formula looks up the key "frm_Formula". A subclass whose key is absent from the
            // language file keeps the default empty title.
            SetResourceReference(TitleProperty, GetType().Name);
            Width = 800;
            Height = 600;
        }
    }

    public class frm_MaterialAndBucket : ScreenWindow
    {
        public List<AuthModel> listAuthModel;
        public event DelegCommon doDelegCommon;
    }

    public class frm_BucketStockAdjust : ScreenWindow
    {
        public event DelegCommon doDelegCommon;
    }

    public class frm_TankStorageAdd : ScreenWindow
    {
        public event DelegCommon doDelegCommon;
    }

    public class frm_WorkOrder : ScreenWindow
    {
        public List<AuthModel> listAuthModel;
    }

    public class frm_MachineVATParameters : ScreenWindow
    {
        /// <summary>
        /// The delegate is nested in the class, so subscribers name it
        /// frm_MachineVATParameters.SaveParamsEventArgs; it receives the parameter model being
        /// saved.
        /// </summary>
        public delegate void SaveParamsEventArgs(MachineVATParametersModel MachineVATParameter);
        public event SaveParamsEventArgs SaveParams;
    }

    public class frm_Formula : ScreenWindow
    {
    }

    public class frm_MaterialBarcode : ScreenWindow
    {
    }

    public class frm_FinishWorkOrder : ScreenWindow
    {
    }

    public class frm_Rpt_WeighingRecord : ScreenWindow
    {
    }

    public class frm_WeighingBarcode : ScreenWindow
    {
    }

    public class frm_Rpt_ErrorLog : ScreenWindow
    {
    }

    public class frm_Rpt_BucketStockAdjust : ScreenWindow
    {
    }

    public class frm_Rpt_WorkOrderCostAnalysis : ScreenWindow
    {
    }

    public class frm_Rpt_BucketStockInRecord : ScreenWindow
    {
    }

    public class frm_Rpt_MaterialConsumption : ScreenWindow
    {
    }

    public class frm_Rpt_ManualWeighingInquiry : ScreenWindow
    {
    }

    public class frm_Rpt_ProductionStatistics : ScreenWindow
    {
    }

    public class frm_Rpt_OperationLog : ScreenWindow
    {
    }

    public class frm_Rpt_BatchReport : ScreenWindow
    {
    }

    public class frm_FormulaGroup : ScreenWindow
    {
    }

    public class frm_MFG_InterfaceLog : ScreenWindow
    {
    }

    public class frm_Material : ScreenWindow
    {
    }

    public class frm_Groups : ScreenWindow
    {
    }

    public class frm_Shifts : ScreenWindow
    {
    }

    public class frm_Rpt_EmptyBucketCheckScaleRecord : ScreenWindow
    {
    }

    public class frm_Rpt_AutoCheckScaleRecord : ScreenWindow
    {
    }

    public class frm_ReportView : ScreenWindow
    {
    }

    public class frm_PrintBarcode : ScreenWindow
    {
    }

    public class frm_SystemConfig : ScreenWindow
    {
    }

    public class frm_FactoryParaConf : ScreenWindow
    {
    }
}

namespace AutoScale.Forms.ReportsForms
{
    /// <summary>
    /// This screen sits in another namespace, but GetType().Name leaves out the namespace, so its
    /// title key is still just frm_Rpt_DataAnalyse.
    /// </summary>
    public class frm_Rpt_DataAnalyse : ScreenWindow
    {
    }
}
