/*
 * Applies the main screen's barcode feeding rules against SQLite. A scanned barcode is checked for
 * existence, prior feeding and expiry, then mapped to a bucket that holds its material. Feeding is
 * recorded with the same bucket lookup, and alarms are logged with null fields stored as NULL.
 * Every time written or compared here comes from Now, whose zero-padded text sorts in time order
 * when compared as a string.
 */
using System;
using AutoScale.DAL;
using AutoScale.Model;
using Microsoft.Data.Sqlite;

namespace AutoScale.BLL
{
    public class B_MainForm
    {
        /// <summary>
        /// 校验条码:91 条码不存在,92 已投入料斗,93 已过期,94 无料斗存放其原料,否则为存放其原料的料斗编号
        /// </summary>
        public int IsValidBarcode(string barcode)
        {
            // The query returns one row holding 1 or 0 for a known barcode, so a null scalar means
            // no row at all. A row whose ExpiryDate is NULL yields 0, which counts as not expired.
            object expired = SQLiteHelper.ExecuteScalar("SELECT ExpiryDate IS NOT NULL AND ExpiryDate < @Now FROM MaterialBarcode WHERE Barcode = @Barcode",
                new SqliteParameter("@Barcode", barcode), new SqliteParameter("@Now", Now(0)));
            if (expired == null) return 91;
            // The already-fed check runs before the expiry check, so an expired barcode that is
            // already in a bucket reports 92, not 93.
            if (SQLiteHelper.ExecuteScalar("SELECT 1 FROM BarcodeToBucket WHERE Barcode = @Barcode", new SqliteParameter("@Barcode", barcode)) != null) return 92;
            if (Convert.ToInt32(expired) == 1) return 93;
            // If the material sits in buckets 5 and 2, the ORDER BY and LIMIT pick 2. The codes 91
            // to 94 stay distinguishable from a bucket number only while bucket numbers stay below
            // 91.
            object bucketNo = SQLiteHelper.ExecuteScalar(BucketOfBarcode, new SqliteParameter("@Barcode", barcode));
            if (bucketNo == null) return 94;
            return Convert.ToInt32(bucketNo);
        }

        /// <summary>
        /// 记录条码投入其原料所在的料斗
        /// </summary>
        public void AddBarcodeToBucket(MaterialBarcodeModel model)
        {
            // The bucket comes from the same BucketOfBarcode subquery that IsValidBarcode used, so
            // the stored bucket matches the one the check returned as long as the Bucket table is
            // unchanged in between. A null op1 is stored as NULL.
            SQLiteHelper.ExecuteNonQuery("INSERT INTO BarcodeToBucket (Barcode, BucketNo, op1, FeedTime) VALUES (@Barcode, (" + BucketOfBarcode + "), @op1, @FeedTime)",
                new SqliteParameter("@Barcode", model.Barcode),
                new SqliteParameter("@op1", (object)model.op1 ?? DBNull.Value),
                new SqliteParameter("@FeedTime", Now(0)));
        }

        public void AddAlarmLog(AlarmModel model)
        {
            SQLiteHelper.ExecuteNonQuery("INSERT INTO AlarmLog (AlarmCode, AlarmMsg, AlarmNote, AlarmGroup, AlarmTime) VALUES (@AlarmCode, @AlarmMsg, @AlarmNote, @AlarmGroup, @AlarmTime)",
                new SqliteParameter("@AlarmCode", (object)model.AlarmCode ?? DBNull.Value),
                new SqliteParameter("@AlarmMsg", (object)model.AlarmMsg ?? DBNull.Value),
                new SqliteParameter("@AlarmNote", (object)model.AlarmNote ?? DBNull.Value),
                new SqliteParameter("@AlarmGroup", (object)model.AlarmGroup ?? DBNull.Value),
                new SqliteParameter("@AlarmTime", Now(0)));
        }

        private const string BucketOfBarcode = "SELECT b.BucketNo FROM MaterialBarcode m JOIN Bucket b ON b.MaterialCode = m.MaterialCode WHERE m.Barcode = @Barcode ORDER BY b.BucketNo LIMIT 1";

        /// <summary>
        /// 数据库中的时间格式,hours 为与现在相差的小时数
        /// </summary>
        internal static string Now(int hours)
        {
            // The hours argument shifts from local time, so Now(-24) is the same clock time one
            // day earlier. The fixed 24-hour, zero-padded format makes text comparison in SQL
            // agree with time order.
            return DateTime.Now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
