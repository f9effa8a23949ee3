/*
 * Main window that loads the menu through the user-authority B_Api and routes menu codes to
 * screens or system commands. It also switches the language and opens the manual barcode and
 * machine alarm dialogs. Menu codes are handled in OnMenuAfterMenuClick, an override of
 * BaseWindow. A failure while building the menu is shown in a message box, and the window is still
 * created.
 */
using System;
using System.Windows;
using AutoScale.Forms;

namespace AutoScale
{
    public partial class MainWindow : BaseWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            try
            {
                UserAuthority.BLL.B_Api B_Api = new UserAuthority.BLL.B_Api();
                B_Api.MenuClick += OnMenuClickEvent;
                B_Api.LoadMenu(mainMenu);
                OnMenuInitLoad();
            }
            catch (Exception ex)
            {
                // ex.ToString() shows the exception type and stack trace, not only the message
                // that App shows at startup.
                MessageBox.Show(ex.ToString());
            }
        }

        protected override void OnMenuAfterMenuClick(string MenuCode)
        {
            // Menu codes not listed here fall through with no action.
            switch (MenuCode)
            {
                case "Monitorflow":
                    TankFlow tankFlow = null;
                    // Each CommType value takes the live tank data from its own driver library.
                    // Any value outside 0 to 2 leaves tankFlow null, so nothing opens.
                    if (Common.Mtd.CommType == 0) tankFlow = new TankFlow(AutoFlow.MicroScale.Business.Common.SystemManage.RealTimeValue.TanksRealTime);
                    else if (Common.Mtd.CommType == 1) tankFlow = new TankFlow(OPC.MicroScale.Business.Common.SystemManage.RealTimeValue.TanksRealTime);
                    else if (Common.Mtd.CommType == 2) tankFlow = new TankFlow(Melvirix.MicroScale.Business.Common.SystemManage.RealTimeValue.TanksRealTime);
                    if (tankFlow != null) tankFlow.ShowDialog();
                    break;
                case "WindowsShutDown":
                    // Runs shutdown with no delay and no confirmation, so the PC powers off as
                    // soon as this menu item is clicked.
                    new Common.Mtd().CmdExecute(Common.Mtd.ShutDown);
                    break;
                case "SystemConfig":
                    new frm_SystemConfig().ShowDialog();
                    break;
                case "FactoryParaConf":
                    new frm_FactoryParaConf().ShowDialog();
                    break;
            }
        }

        protected override void OnChangeLanguage(string LanguageCode)
        {
            // Mtd.Language is set before reloading, so later reads of Mtd.Language see the new
            // code.
            AutoScale.Common.Mtd.Language = LanguageCode;
            App.LoadLanguage(LanguageCode);
        }

        private void btnManualBarcode_Click(object sender, RoutedEventArgs e)
        {
            ManualBarcode manualBarcode = new ManualBarcode();
            // Text entered by hand is passed to the scanner control's QueryBarcode, the same
            // method that handles scanned barcodes.
            manualBarcode.manualBarcodeComplete = ucBarcodeScan.QueryBarcode;
            manualBarcode.ShowDialog();
        }

        private void btnMachineAlarmList_Click(object sender, RoutedEventArgs e)
        {
            new MachineAlarmList().ShowDialog();
        }
    }
}
