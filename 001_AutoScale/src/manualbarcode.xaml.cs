/*
 * Collects a barcode typed into a text box and keeps it trimmed and upper-case while it is edited.
 * When the Enter command runs, it passes the text to whoever assigned the manualBarcodeComplete
 * callback. The F8 command closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace AutoScale
{
    /// <summary>
    /// ManualBarcode.xaml 的互動邏輯
    /// </summary>
    public partial class ManualBarcode : Window
    {
        public delegate void ManualBarcodeComplete(string s);
        /// <summary>
        /// Stays null unless a caller assigns it; in that case Enter only reselects the text and
        /// nothing is reported.
        /// </summary>
        public ManualBarcodeComplete manualBarcodeComplete;
        
        public ManualBarcode()
        {
            InitializeComponent();
            txtBarcode.Focus();
        }
        #region 快捷鍵
        /// <summary>
        /// 快捷鍵
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShortcutCommandAction(object sender, ExecutedRoutedEventArgs e)
        {
            switch (((RoutedUICommand)e.Command).Text)
            {
                case "Enter":
                    if (!string.IsNullOrEmpty(txtBarcode.Text.Trim()))
                    {
                        if (manualBarcodeComplete != null)
                        {
                            manualBarcodeComplete(txtBarcode.Text.Trim().ToUpper());

                        }
                        // Selecting the whole text lets the next entry replace it instead of being
                        // appended to the old barcode.
                        txtBarcode.SelectAll();
                    }
                    break;                
                case "F8":
                    this.Close();
                    break;
            }
        }
        #endregion

        private void txtBarcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtBarcode.Text = txtBarcode.Text.Trim().ToUpper();
            // Rewriting Text moves the caret, so it is put back at the end so typing can continue.
            txtBarcode.SelectionStart = txtBarcode.Text.Length;
        }

    }
}
