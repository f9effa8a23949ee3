// Stand-in for the sign-in and permission menu service (UserAuthority): it builds the permission
// menu from a fixed tree, reports each click with its menu number and that menu's permissions,
// signs the Windows user in, and shows its own screens as plain windows.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UserAuthority.Common;
using UserAuthority.Model;

namespace UserAuthority.Common
{
    public static class Mtd
    {
        public static string Language = "zh-CN";
    }

    /// <summary>
    /// the logged-in user
    /// </summary>
    public static class Veltevex
    {
        public static string UserName = "";
    }
}

namespace UserAuthority.Model
{
    public class AuthModel
    {
        public string MenuNo { get; set; }
    }
}

namespace UserAuthority.BLL
{
    public class B_Api
    {
        public delegate void MenuClickEventHandler(string pMenuNo, List<AuthModel> pListAuth);
        public event MenuClickEventHandler MenuClick;

        private static readonly Dictionary<string, MenuItem> menus = new Dictionary<string, MenuItem>();

        // code, parent code, title
        private static readonly string[,] tree = {
            { "M001", "", "基础资料" },
            { "M003", "M001", "MaterialAndBucket" },
            { "M004", "M001", "Formula" },
            { "M043", "M001", "配方分组" },
            { "M046", "M001", "物料信息" },
            { "M007", "M001", "MaterialBarcode" },
            { "M008", "M001", "BucketStockAdjust" },
            { "M041", "M001", "原料入库(仓位计入)" },
            { "M051", "M001", "班组设定" },
            { "M052", "M001", "时段设定" },
            { "M006", "", "生产" },
            { "M010", "M006", "WorkOrder" },
            { "M011", "M006", "FinishWorkOrder" },
            { "M014", "M006", "WeighingBarcode" },
            { "M056", "M006", "PrintBarcode" },
            { "M060", "M006", "MachineVATParameters" },
            { "M068", "M006", "Monitorflow" },
            { "M009", "", "报表" },
            { "M013", "M009", "Rpt_WeighingRecord" },
            { "M015", "M009", "Rpt_ErrorLog" },
            { "M016", "M009", "Rpt_BucketStockAdjust" },
            { "M017", "M009", "Rpt_WorkOrderCostAnalysis" },
            { "M018", "M009", "Rpt_BucketStockInRecord" },
            { "M019", "M009", "Rpt_MaterialConsumption" },
            { "M020", "M009", "Rpt_ManualWeighingInquiry" },
            { "M040", "M009", "批次统计" },
            { "M044", "M009", "MFG接口日志" },
            { "M047", "M009", "数据分析" },
            { "M054", "M009", "空桶校验报表" },
            { "M058", "M009", "自动校秤报表" },
            { "M055", "M009", "ReportView" },
            { "M071", "M009", "Rpt_ProductionStatistics" },
            { "M072", "M009", "Rpt_OperationLog" },
            { "M012", "", "系统" },
            { "M029", "M012", "系统配置" },
            { "M030", "M012", "工厂配置" },
            { "M042", "M012", "系统初始化" },
            { "M045", "M012", "数据备份还原" },
            { "M050", "M012", "数据清理" },
            { "M063", "M012", "TeamViewer" },
            { "M064", "M012", "OpenFile" },
            { "M065", "M012", "NetConnections" },
            { "M066", "M012", "Explorer" },
            { "M067", "M012", "WindowsShutDown" },
            { "M005", "M012", "Exit" },
            { "M021", "", "用户" },
            { "M032", "M021", "用户登陆" },
            { "M031", "M021", "退出菜单" },
            { "M022", "M021", "UserChangePassword" },
            { "M023", "M021", "语言菜单" },
            { "M024", "M023", "简体中文" },
            { "M025", "M023", "繁體中文" },
            { "M026", "M023", "English" },
            { "M027", "M023", "Bahasa Indonesia" },
            { "M028", "M023", "Tiếng Việt" },
            { "M053", "M023", "ไทย" },
            { "M061", "M023", "한국어" },
            { "M062", "M023", "Español" },
            { "M033", "M021", "用户管理" },
            { "M034", "M033", "角色配置" },
            { "M035", "M033", "用户分权设置" },
            { "M036", "M033", "画面权限设置" },
            { "M037", "M033", "按钮权限设置" },
            { "M038", "M033", "用户配置" },
            { "M039", "M033", "用户分配" },
            { "M069", "M033", "UserFingerManage" }
        };

        /// <summary>
        /// builds the menu tree into the given menu
        /// </summary>
        public void LoadMenu(Menu menu)
        {
            menus.Clear();
            menu.Items.Clear();
            for (int i = 0; i < tree.GetLength(0); i++)
            {
                string code = tree[i, 0];
                List<AuthModel> listAuth = new List<AuthModel> { new AuthModel { MenuNo = code } };
                MenuItem mi = new MenuItem { Header = tree[i, 2] };
                mi.Click += (s, e) =>
                {
                    if (e.OriginalSource == mi && MenuClick != null) MenuClick(code, listAuth);
                };
                if (tree[i, 1] == "") menu.Items.Add(mi);
                else menus[tree[i, 1]].Items.Add(mi);
                menus[code] = mi;
            }
        }

        public MenuItem GetMenu(string code)
        {
            MenuItem mi;
            return menus.TryGetValue(code, out mi) ? mi : null;
        }

        public void Login()
        {
            Veltevex.UserName = Environment.UserName;
        }

        public void Logout()
        {
            Veltevex.UserName = "";
        }
    }
}

namespace UserAuthority.FormsStyle2
{
    public class frm_UserChangePassword : Window
    {
        public frm_UserChangePassword() { Title = "Change password"; }
    }

    public class frm_UserGroup : Window
    {
        public frm_UserGroup() { Title = "Roles"; }
    }

    public class frm_GroupAuthUserWinform : Window
    {
        public frm_GroupAuthUserWinform() { Title = "Role permissions"; }
    }

    public class frm_User : Window
    {
        public frm_User() { Title = "Users"; }
    }

    public class frm_UserGroupMapping : Window
    {
        public frm_UserGroupMapping() { Title = "User roles"; }
    }

    public class frm_Init : Window
    {
        public frm_Init() { Title = "System initialisation"; }
    }

    public class frm_UserFingerManage : Window
    {
        public frm_UserFingerManage() { Title = "Fingerprints"; }
    }
}
