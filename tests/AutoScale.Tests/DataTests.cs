/*
 * Tests that run the barcode, alarm and cleanup logic against a throwaway SQLite file. Each test
 * instance points the static SQLiteHelper.DbFile at a new temp path, applies the schema, and seeds
 * two buckets and three barcodes. Dispose deletes that file afterwards.
 */
using System;
using System.IO;
using AutoScale.BLL;
using AutoScale.BLL.Forms;
using AutoScale.DAL;
using AutoScale.Model;
using Microsoft.Data.Sqlite;
using Xunit;

namespace AutoScale.Tests
{
    public class DataTests : IDisposable
    {
        public DataTests()
        {
            // A GUID file name gives each test its own database, even though DbFile is static
            // state shared by every caller.
            SQLiteHelper.DbFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            SQLiteHelper.ApplySchema();
            SQLiteHelper.ExecuteNonQuery("INSERT INTO Bucket VALUES (3, 'MAT-A'), (5, 'MAT-B')");
            SQLiteHelper.ExecuteNonQuery("INSERT INTO MaterialBarcode VALUES ('A1', 'MAT-A', '2999-01-01 00:00:00'), ('OLD', 'MAT-B', '2000-01-01 00:00:00'), ('C1', 'MAT-C', NULL)");
        }

        public void Dispose()
        {
            // Pooled connections can keep the file open, so the pools are cleared before the
            // delete.
            SqliteConnection.ClearAllPools();
            File.Delete(SQLiteHelper.DbFile);
        }

        [Fact]
        public void ScannedBarcodeIsCheckedAndFedIntoItsBucket()
        {
            B_MainForm bll = new B_MainForm();
            // A valid barcode yields its bucket number: A1 is MAT-A, which the Bucket table maps
            // to 3.
            Assert.Equal(3, bll.IsValidBarcode("A1"));
            bll.AddBarcodeToBucket(new MaterialBarcodeModel { Barcode = "A1", op1 = "operator" });

            // Once A1 has been fed into its bucket, the same barcode is rejected with 92.
            Assert.Equal(92, bll.IsValidBarcode("A1"));
            Assert.Equal("3 operator", SQLiteHelper.ExecuteScalar("SELECT BucketNo || ' ' || op1 FROM BarcodeToBucket WHERE Barcode = 'A1'"));
        }

        [Fact]
        public void RejectedBarcodesGetTheirReasonCode()
        {
            B_MainForm bll = new B_MainForm();
            Assert.Equal(91, bll.IsValidBarcode("UNKNOWN"));
            Assert.Equal(93, bll.IsValidBarcode("OLD"));
            // C1's material, MAT-C, has no Bucket row and C1 has a NULL date.
            Assert.Equal(94, bll.IsValidBarcode("C1"));
        }

        [Fact]
        public void AlarmIsLoggedWithItsTime()
        {
            new B_MainForm().AddAlarmLog(new AlarmModel { AlarmCode = "95", AlarmMsg = "A0015", AlarmNote = "A1", AlarmGroup = "E3" });
            Assert.Equal(1L, SQLiteHelper.ExecuteScalar("SELECT COUNT(*) FROM AlarmLog WHERE AlarmCode = '95' AND AlarmNote = 'A1' AND AlarmTime IS NOT NULL"));
        }

        [Fact]
        public void CleanUpDeletesOnlyFlowRecordsOlderThanADay()
        {
            // Rows stamped 25 and 23 hours ago fall on either side of the one-day cutoff, so
            // exactly one row is deleted.
            SQLiteHelper.ExecuteNonQuery("INSERT INTO WorkOrderAutoFlow (WorkOrderNo, CreateTime) VALUES ('OLD', @Old), ('NEW', @New)",
                new SqliteParameter("@Old", DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm:ss")),
                new SqliteParameter("@New", DateTime.Now.AddHours(-23).ToString("yyyy-MM-dd HH:mm:ss")));

            Assert.Equal(1, new B_Flow().DeleteWorkOrderAutoFlowModels());
            Assert.Equal("NEW", SQLiteHelper.ExecuteScalar("SELECT WorkOrderNo FROM WorkOrderAutoFlow"));
        }
    }
}
