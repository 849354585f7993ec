/*
 * Checks three Comm helpers directly, without a host. ModelConvertHelper turns a DataTable into
 * typed rows, ExcelHelper reads an in-memory workbook into a DataTable, and Log and FileHelper are
 * exercised on the file the log writes. Each test builds its own input, and the log test removes
 * only the copy it makes.
 */
using System;
using System.Data;
using Xunit;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// J22: Comm's helpers as their callers use them.
    /// </summary>
    public class CommTests
    {
        /// <summary>
        /// CreateDate is a string, so a DateTime column has to be converted into it. Count is an
        /// int, matched to an int column.
        /// </summary>
        public class Row
        {
            public string CreateDate { get; set; }
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void ConvertToModel_DateColumnsBecomeStrings_DbNullIsSkipped_NullTableGivesNull()
        {
            Assert.Null(ModelConvertHelper<Row>.ConvertToModel(null));
            var table = new DataTable();
            table.Columns.Add("CreateDate", typeof(DateTime));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            var date = new DateTime(2020, 5, 1, 8, 30, 0);
            table.Rows.Add(date, "a", 3);
            table.Rows.Add(DBNull.Value, DBNull.Value, 4);
            var rows = ModelConvertHelper<Row>.ConvertToModel(table);
            // The DateTime value arrives as its ToString text in the current culture, so the
            // expected value is built the same way.
            Assert.Equal(date.ToString(), rows[0].CreateDate);
            Assert.Equal(("a", 3), (rows[0].Name, rows[0].Count));
            // DBNull cells are skipped, so these properties keep their default null.
            Assert.Null(rows[1].CreateDate);
            Assert.Null(rows[1].Name);
        }

        [Fact]
        public void ExcelToDataTable_ValuesLandUnderTheirHeaders()
        {
            // Headers in B and D with C empty; the first row also fills E, the second starts at D.
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var sheet = book.CreateSheet("s");
            var head = sheet.CreateRow(0);
            head.CreateCell(1).SetCellValue("ID");
            head.CreateCell(3).SetCellValue("Name");
            var first = sheet.CreateRow(1);
            first.CreateCell(1).SetCellValue(1);
            first.CreateCell(3).SetCellValue("a");
            first.CreateCell(4).SetCellValue("extra");
            sheet.CreateRow(2).CreateCell(3).SetCellValue("b");
            var file = new System.IO.MemoryStream();
            // true leaves the stream open, so it can be rewound and read.
            book.Write(file, true);
            file.Position = 0;
            var table = ExcelHelper.ExcelToDataTable(file, null);
            // Only two headers are named, yet the table has three columns; values are still read
            // by header name.
            Assert.Equal(3, table.Columns.Count);
            Assert.Equal(("1", "a"), (table.Rows[0]["ID"].ToString(), table.Rows[0]["Name"].ToString()));
            Assert.Equal("b", table.Rows[1]["Name"]);
        }

        [Fact]
        public void Log_AppendsToTheDaysErrorFile_FileHelper_CopiesAndChecks()
        {
            var marker = Guid.NewGuid().ToString("N");
            Log.WriteLogByError(marker, new InvalidOperationException("boom"));
            var folder = AppDomain.CurrentDomain.BaseDirectory + "Log/" + DateTime.Now.ToString("yyyyMMdd");
            // The folder name is zero-padded yyyyMMdd, but the file name joins year, month and day
            // as plain numbers, so single-digit months and days have no leading zero.
            var file = folder + "/Error" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + ".txt";
            Assert.Contains(marker, System.IO.File.ReadAllText(file));
            Assert.Contains("boom", System.IO.File.ReadAllText(file));

            var copy = file + ".copy";
            Assert.True(FileHelper.CopyFile(file, copy));
            Assert.True(FileHelper.IsFileExists(copy));
            // Copying from a missing source returns false rather than throwing.
            Assert.False(FileHelper.CopyFile(file + ".missing", copy));
            Assert.False(FileHelper.IsFileExists(""));
            Assert.True(FileHelper.IsDirectoryExists(folder));
            System.IO.File.Delete(copy);
        }
    }
}
