/*
 * Starts the WPF application. It loads the device list from XML, applies the database schema and
 * merges the configured language dictionary. The main window opens only if all three succeed; any
 * failure is logged, shown in a message box, and ends the application through Shutdown and the
 * early return.
 */
using System;
using System.Windows;
using AutoScale.Business.Common.SystemClass;
using AutoScale.DAL;
using Common;

namespace AutoScale
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                LoadDeviceXml.Load();
                SQLiteHelper.ApplySchema();
                LoadLanguage(AutoScale.Common.Mtd.Language);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                MessageBox.Show(ex.Message);
                Shutdown();
                return;
            }
            new MainWindow().Show();
        }

        /// <summary>
        /// 合并该语言的字符串字典
        /// </summary>
        public static void LoadLanguage(string language)
        {
            // Clearing first leaves only the chosen language's dictionary, so a language switch
            // replaces the string keys instead of layering one dictionary over another.
            Current.Resources.MergedDictionaries.Clear();
            Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Languages/" + language + ".xaml", UriKind.Relative) });
        }
    }
}
