/*
 * Deletes auto-flow records whose CreateTime sorts as text before B_MainForm.Now(-24), and returns
 * the number of rows deleted.
 */
using AutoScale.DAL;
using Microsoft.Data.Sqlite;

namespace AutoScale.BLL.Forms
{
    public class B_Flow
    {
        /// <summary>
        /// 删除 24 小时前的工单自动流程记录
        /// </summary>
        public int DeleteWorkOrderAutoFlowModels()
        {
            return SQLiteHelper.ExecuteNonQuery("DELETE FROM WorkOrderAutoFlow WHERE CreateTime < @Time", new SqliteParameter("@Time", B_MainForm.Now(-24)));
        }
    }
}
